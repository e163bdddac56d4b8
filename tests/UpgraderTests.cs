/*
 * Runs the built upgrader end to end. The constructor writes an old app.exe, a junk file, a start
 * script and two encrypted packages into a temporary folder. Each test then checks the message id
 * handed to the started program, the bytes of app.exe and any new SW_*.bkp files. xUnit builds a
 * new instance for each test, so every test gets its own folder. The backup folder under
 * fmMain.rootPth is shared, so tests compare its listing before and after.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FTPSerializeCL;
using Konfigurator_Upgrade;
using Xunit;

namespace Tests
{
    // Starts the upgrader as its caller does: mono with MONO_IOMAP=all and rooted backslash paths,
    // under the display that xvfb-run gives. The program it starts is a script that records its arguments.
    public class UpgraderTests
    {
        readonly string dir = PackageTests.NewDir();
        readonly string backupDir = Directory.CreateDirectory(fmMain.rootPth + fmMain.usrDtaFld).FullName;
        readonly byte[] oldSw = { 1, 1, 1 }, newSw = { 2, 2, 2, 2 };

        public UpgraderTests()
        {
            File.WriteAllBytes(Path.Combine(dir, "app.exe"), oldSw);
            File.WriteAllBytes(Path.Combine(dir, "new.exe"), newSw);
            File.WriteAllText(Path.Combine(dir, "junk.bin"), "not a package");
            // The script writes to args.tmp and then renames it, so args.txt appears only once it
            // is complete; Upgrade polls for that name.
            File.WriteAllText(Path.Combine(dir, "start.sh"), "#!/bin/sh\ncd " + dir + " && echo \"$@\" > args.tmp && mv args.tmp args.txt\n");
            // The script is started directly, so it needs the execute bit.
            Process.Start("chmod", "+x " + Path.Combine(dir, "start.sh")).WaitForExit();

            string msg = string.Empty;
            FTPSerialize fS = new FTPSerialize(PackageTests.Passphrase, PackageTests.CipherKey);
            fS.ReadFileToData(FTPSerialize.FileType.SW, Path.Combine(dir, "new.exe"));
            // pkg.bin holds only software. fw.bin, made by a fresh instance, holds only firmware.
            // Both carry the newSw bytes.
            fS.SaveToPkgFile(Path.Combine(dir, "pkg.bin"), FTPSerialize.SerializeMode.Bin, true, ref msg);
            fS = new FTPSerialize(PackageTests.Passphrase, PackageTests.CipherKey);
            fS.ReadFileToData(FTPSerialize.FileType.FW, Path.Combine(dir, "new.exe"));
            fS.SaveToPkgFile(Path.Combine(dir, "fw.bin"), FTPSerialize.SerializeMode.Bin, true, ref msg);
        }

        // Runs the upgrader with the /pid= of no running process, /apptostart= and the given switches, DIR standing for the test's folder;
        // answers the arguments that the started program got.
        string Upgrade(string switches)
        {
            string rooted = dir.Replace('/', '\\');
            // CodeBase is a file URI, and LocalPath turns it into the assembly path that mono
            // runs.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + new Uri(typeof(fmMain).Assembly.CodeBase).LocalPath + "\" /pid=-1 \"/apptostart="
                + rooted + "\\start.sh\" " + switches.Replace("DIR", rooted));
            psi.UseShellExecute = false;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi)) Assert.True(p.WaitForExit(60000));

            string args = Path.Combine(dir, "args.txt");
            // The script may still be running when the upgrader exits, so this waits up to 100 ×
            // 100 ms, that is 10 s. If the file is still missing, ReadAllText throws.
            for (int i = 0; i < 100 && !File.Exists(args); i++) Thread.Sleep(100);
            // Trim drops the newline that echo adds.
            return File.ReadAllText(args).Trim();
        }

        [Fact]
        public void UpgradeBacksUpReplacesAndRestarts()
        {
            // The language files are created in rootPth so the test can check that a successful
            // upgrade removes them.
            string[] langFiles = { fmMain.rootPth + "langUI.txt", fmMain.rootPth + "langMsg.txt" };
            foreach (string f in langFiles) File.WriteAllText(f, "lang");
            string[] before = Directory.GetFiles(backupDir, "SW_*.bkp");

            Assert.Equal("/upgMsgId=UpgErr_UpgHasBeenDonScsfly", Upgrade("\"/apptoupgrd=DIR\\app.exe\" \"/ftpbin=DIR\\pkg.bin\""));
            Assert.Equal(newSw, File.ReadAllBytes(Path.Combine(dir, "app.exe")));
            // Exactly one new backup must appear, holding the old bytes. It is deleted so that
            // later tests start from the same listing.
            string backup = Assert.Single(Directory.GetFiles(backupDir, "SW_*.bkp").Except(before));
            Assert.Equal(oldSw, File.ReadAllBytes(backup));
            File.Delete(backup);
            Assert.DoesNotContain(langFiles, File.Exists);
        }

        /// <summary>
        /// The cases are: no package, a file that is not a package, a target that does not exist,
        /// and a package with firmware only.
        /// </summary>
        [Theory]
        [InlineData("\"/apptoupgrd=DIR\\app.exe\"", "UpgErr_NoChgHasBeenDone")]
        [InlineData("\"/apptoupgrd=DIR\\app.exe\" \"/ftpbin=DIR\\junk.bin\"", "UpgErr_XtrctFromBinErr")]
        [InlineData("\"/apptoupgrd=DIR\\none.exe\" \"/ftpbin=DIR\\pkg.bin\"", "UpgErr_NoChgHasBeenDone")]
        [InlineData("\"/apptoupgrd=DIR\\app.exe\" \"/ftpbin=DIR\\fw.bin\"", "UpgErr_NoChgHasBeenDone")]
        public void FailedUpgradeChangesNothing(string switches, string msgId)
        {
            string[] before = Directory.GetFiles(backupDir, "SW_*.bkp");
            Assert.Equal("/upgMsgId=" + msgId, Upgrade(switches));
            Assert.Equal(oldSw, File.ReadAllBytes(Path.Combine(dir, "app.exe")));
            // The missing target must not be created from the package.
            Assert.False(File.Exists(Path.Combine(dir, "none.exe")));
            // a package without software fails after the backup: drop it, as its name may be the next upgrade's
            foreach (string f in Directory.GetFiles(backupDir, "SW_*.bkp").Except(before)) File.Delete(f);
        }
    }
}
