/*
 * Replaces an installed executable with one unpacked from a package file, with the whole run
 * driven from the constructor by the command line. Arguments are parsed into fields, the new
 * binary is read from the package, the current executable is copied to a timestamped backup, any
 * running instance is killed and the file overwritten, and the language text files are removed.
 * Every outcome ends by launching appToStart with a /upgMsgId argument naming the result and then
 * exiting, so the form is never displayed on that path. The buttons repeat the read-and-replace
 * steps without a backup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using FTPSerializeCL;

namespace Konfigurator_Upgrade
{
    public partial class fmMain : XtraForm
    {
        internal static string appStrDir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
        internal static string spcFld = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        internal static char dirSepChr = System.IO.Path.DirectorySeparatorChar;
        internal static string agcFld = "SolvoVia";
        internal static string zpdFld = "ZenitPRO Diesel";
        internal static string usrDtaFld = "UserData";
        /// <summary>
        /// Ends with a separator so file names can be appended directly; it is the common
        /// application data folder followed by two fixed subfolders.
        /// </summary>
        internal static string rootPth = spcFld + dirSepChr + agcFld + dirSepChr + zpdFld + dirSepChr;

        /// <summary>
        /// Set from the pid argument and left at -1 when that is absent or not an integer;
        /// AppReplace may overwrite it with the id of a process found by name.
        /// </summary>
        int pIdToClose = -1;
        string appToUpgrd = string.Empty;
        /// <summary>
        /// Only the apptostart argument sets this, and ArgsParse does not require it, so it stays
        /// empty when omitted.
        /// </summary>
        string appToStart = string.Empty;
        string ftpBin = string.Empty;
        string newLine = Environment.NewLine;
        string langUI_txt = "langUI.txt";
        string langMsg_txt = "langMsg.txt";
        string ZenitPRO_Diesel_exe = "ZenitPRO Diesel.exe";
        
        string sArgs;

        public fmMain(string[] args)
        {
            InitializeComponent();

            // Arguments are joined with no separator; ArgsParse depends on the leading '/' of each
            // argument to split them apart again.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Length; i++) { sb.Append(args[i]); }
            sArgs = sb.ToString();

            System.Diagnostics.Process proc = null;
            string msg = string.Empty;
            // Failures in parsing, extraction or backup all exit before the installed file is
            // touched.
            int ret = ArgsParse(sArgs);
            if (ret < 0)
            {
                msg = "Upgrade error" + newLine;
                msg += "No changes has been done.";

                proc = new System.Diagnostics.Process();
                proc.StartInfo.Arguments = " /upgMsgId=UpgErr_NoChgHasBeenDone";
                proc.StartInfo.FileName = appToStart;
                proc.Start();
                System.Environment.Exit(System.Environment.ExitCode);

            }

            byte[] swBin = null;
            ret = GetSW_FromBin(ref swBin, ref msg);
            if (ret < 0)
            {
                proc = new System.Diagnostics.Process();
                proc.StartInfo.Arguments = " /upgMsgId=UpgErr_XtrctFromBinErr";
                proc.StartInfo.FileName = appToStart;
                proc.Start();
                System.Environment.Exit(System.Environment.ExitCode);
            }

            // backup
            ret = SW_Backup(appToUpgrd, ref msg);
            if (ret < 0)
            {
                proc = new System.Diagnostics.Process();
                proc.StartInfo.Arguments = " /upgMsgId=UpgErr_NoChgHasBeenDone";
                proc.StartInfo.FileName = appToStart;
                proc.Start();
                System.Environment.Exit(System.Environment.ExitCode);
            }

            ret = SW_Upgrade(ref swBin, ref msg);

            // Runs whether or not the replacement succeeded, before the result is reported.
            DelLangFiles(appToUpgrd);

            if (ret < 0)
            {
                proc = new System.Diagnostics.Process();
                proc.StartInfo.Arguments = " /upgMsgId=UpgErr_NoChgHasBeenDone";
                proc.StartInfo.FileName = appToStart;
                proc.Start();
                System.Environment.Exit(System.Environment.ExitCode);
            }
            else
            {
                proc = new System.Diagnostics.Process();
                proc.StartInfo.Arguments = " /upgMsgId=UpgErr_UpgHasBeenDonScsfly";
                proc.StartInfo.FileName = appToStart;
                proc.Start();
                System.Environment.Exit(System.Environment.ExitCode);
            }
            

            System.Environment.Exit(System.Environment.ExitCode);
        }

        /// <summary>
        /// Deletes from the shared rootPth folder, not from the upgraded program's folder; a file
        /// that is already missing is simply skipped.
        /// </summary>
        private void DelLangFiles(string appToUpgrd)
        {
            string pth = rootPth; 
            if (File.Exists(pth + langUI_txt))
            {
                File.Delete(pth + langUI_txt);
            }
            if (File.Exists(pth + langMsg_txt))
            {
                File.Delete(pth + langMsg_txt);
            }
        }
        

        /// <summary>
        /// The copy is named from the current time, e.g. SW_ followed by year-month-day, a dash and
        /// hour-minute-second, then .bkp, under the UserData subfolder. Overwrite is true, so two
        /// backups made within the same second keep only the later one. Returns -1 when the source
        /// is missing or the copy throws, for example when UserData does not exist.
        /// </summary>
        private int SW_Backup(string appToUpgrd, ref string msg)
        {
            try
            {
                string appToUpgradBkp = string.Empty;

                if (File.Exists(appToUpgrd))
                {
                    string s = string.Format("SW_{0:yyyyMMdd-HHmmss}.bkp", System.DateTime.Now);
                    appToUpgradBkp = rootPth + usrDtaFld + dirSepChr + s;

                    System.IO.File.Copy(appToUpgrd, appToUpgradBkp, true);
                }
                else
                {
                    return -1;
                }
            }
            catch
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Reads and installs using whatever fields the constructor set, with no argument check and
        /// no backup.
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            string msg = string.Empty;

            byte[] swBin = null;
            int ret = GetSW_FromBin(ref swBin, ref msg);
            if (ret < 0)
            {
                return;
            }

            SW_Upgrade(ref swBin, ref msg);
        }

        private int ArgsParse(string sArgs)
        {
            StringBuilder sb = new StringBuilder();
            bool bpIdToClose = false;
            bool bAppToUpgrd = false;
            bool bFtpBin = false;

            string[] args = sArgs.Split('/');
            for (int i = 0; i < args.Length; i++)
            {
                string ss = args[i].Trim('/', ' ');
                if (!string.IsNullOrEmpty(ss))
                {
                    string[] pair = ss.Split('=');
                    if (pair.Length > 1)
                    {
                        switch (pair[0].Trim().ToLower())
                        {
                            case "pid":
                                sb.AppendFormat("{0} is {1}{2}", pair[0], pair[1], newLine);
                                // The pid only counts as given when TryParse succeeds; on failure
                                // TryParse sets pIdToClose to 0.
                                bpIdToClose = int.TryParse(pair[1].Trim(), out pIdToClose);
                                break;
                            case "apptoupgrd":
                                sb.AppendFormat("{0} is {1}{2}", pair[0], pair[1], newLine);
                                appToUpgrd = pair[1];
                                bAppToUpgrd = true;
                                break;
                            case "apptostart":
                                sb.AppendFormat("{0} is {1}{2}", pair[0], pair[1], newLine);
                                appToStart = pair[1];
                                break;
                            case "ftpbin":
                                sb.AppendFormat("{0} is {1}{2}", pair[0], pair[1], newLine);
                                ftpBin = pair[1];
                                bFtpBin = true;
                                break;
                            default:
                                break;
                        }

                    }
                }
            }

            if (bpIdToClose)
            {
                if (bAppToUpgrd)
                {
                    if (bFtpBin)
                    {
                        return 0;
                    }
                }
            }
            return -1;
        }


        /// <summary>
        /// Collapses AppReplace's result to 0 for success and -1 for anything else.
        /// </summary>
        private int SW_Upgrade(ref byte[] swBin, ref string msg)
        {
            int ret = AppReplace(ref swBin, ref msg);
            if (ret == 0)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Reads the package at ftpBin in binary mode; on a 0 return swBin receives the embedded
        /// executable bytes, otherwise null. Exceptions are turned into -1, with their text stored
        /// in msg.
        /// </summary>
        private int GetSW_FromBin(ref byte[] swBin, ref string msg)
        {
            try
            {
                FTPSerialize fS = new FTPSerialize("AlaMaKotaAlaMaKotaAlaMaKota", "PLACEHOLDER_PACKAGE_SALT");
                int ret = fS.ReadFromPkgFile(ftpBin, FTPSerializeCL.FTPSerialize.SerializeMode.Bin, true, ref msg);
                if (ret == 0)
                {
                    swBin = fS.data.swBin;
                }
                else
                {
                    swBin = null;
                }
                
                return ret;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// A null or empty binary returns -1 without touching the installed file. Any exception,
        /// including one from killing or writing, is shown in a message box and returns -1.
        /// </summary>
        private int AppReplace(ref byte[] swBin, ref string msg)
        {
            if (swBin != null && swBin.Length > 0)
            {
                try
                {
                    // If the process with the given id is no longer running, the first process
                    // whose name matches the target executable's name is used instead.
                    int ret = IsProcess(pIdToClose);
                    if (ret != 0)
                    {
                        ret = ProcessFind(ZenitPRO_Diesel_exe, out pIdToClose);
                    }
                    // When neither lookup finds a process, nothing is killed and the write is
                    // attempted anyway.
                    if (ret == 0)
                    {
                        ProcessKill(pIdToClose);
                    }

                    // The old file is deleted before writing; if the write then fails, the file is
                    // gone and only the backup remains.
                    if (File.Exists(appToUpgrd))
                    {
                        File.Delete(appToUpgrd);
                    }
                    System.IO.File.WriteAllBytes(appToUpgrd, swBin);

                    string appToUpgrdDir = System.IO.Path.GetDirectoryName(appToUpgrd);
                    // Leaves the working directory at the upgraded program's folder for whatever
                    // runs next.
                    System.IO.Directory.SetCurrentDirectory(appToUpgrdDir);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "ZPDUpgrade", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return -1;
                }
            }
            else
            {
                return -1;
            }

            return 0;
        }
        
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Linear scan over all processes; returns 0 when one has the given id, else -1.
        /// </summary>
        private int IsProcess(int pId)
        {
            System.Diagnostics.Process[] plist = Process.GetProcesses();
            for (int i = 0; i < plist.Length; i++)
            {
                if (plist[i].Id == pId)
                {
                    return 0;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Compares against the name without its extension, case-insensitively and trimmed, because
        /// Process.ProcessName holds no ".exe". Returns the first match only.
        /// </summary>
        private int ProcessFind(string pcsNme, out int pId)
        {
            string pcsnm = Path.GetFileNameWithoutExtension(pcsNme);

            System.Diagnostics.Process[] plist = Process.GetProcesses();
            for (int i = 0; i < plist.Length; i++)
            {
                if (plist[i].ProcessName.ToLower().Trim() == pcsnm.ToLower().Trim())
                {
                    pId = plist[i].Id;
                    return 0;
                }
            }
            pId = -1;
            return -1;
        }

        /// <summary>
        /// GetProcessById throws if the process has already exited; WaitForExit makes sure the file
        /// is no longer held by the process before it is deleted.
        /// </summary>
        private void ProcessKill(int pId)
        {
            Process process = Process.GetProcessById(pId);
            process.Kill();
            process.WaitForExit();
        }

    }
}
