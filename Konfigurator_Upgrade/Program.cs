/*
 * Runs fmMain on an STA thread, passing it the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace Konfigurator_Upgrade
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new fmMain(args));
        }
    }
}
