using System;
using FTPSerializeCL;

namespace PackageExample
{
    // Packs a software and a firmware file into an encrypted binary package, the way the upgrader reads it,
    // then reads the package back and prints what it holds.
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: PackageExample.exe SOFTWARE FIRMWARE PACKAGE");
                return 1;
            }

            string msg = string.Empty;
            FTPSerialize fS = new FTPSerialize("AlaMaKotaAlaMaKotaAlaMaKota", "PLACEHOLDER_PACKAGE_SALT");
            fS.ReadFileToData(FTPSerialize.FileType.SW, args[0]);
            fS.ReadFileToData(FTPSerialize.FileType.FW, args[1]);
            if (fS.SaveToPkgFile(args[2], FTPSerialize.SerializeMode.Bin, true, ref msg) < 0)
            {
                Console.WriteLine(msg);
                return 1;
            }

            FTPSerialize back = new FTPSerialize("AlaMaKotaAlaMaKotaAlaMaKota", "PLACEHOLDER_PACKAGE_SALT");
            if (back.ReadFromPkgFile(args[2], FTPSerialize.SerializeMode.Bin, true, ref msg) < 0)
            {
                Console.WriteLine(msg);
                return 1;
            }
            Console.WriteLine("software: {0}, {1} bytes", back.data.swName, back.data.SW_Size);
            Console.WriteLine("firmware: {0}, {1} bytes", back.data.fwName, back.data.FW_Size);
            return 0;
        }
    }
}
