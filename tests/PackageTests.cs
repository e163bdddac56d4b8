/*
 * Tests FTPSerialize package files with xUnit: a save-and-read round trip in encrypted binary and
 * plain XML modes, the calls made under a passphrase other than Passphrase, the refusal of three
 * kinds of bad package, and SaveBin_ToFile with nothing loaded. Each test works in its own fresh
 * temporary folder from NewDir, and a refused read is expected to answer -1 with a non-empty
 * message.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using FTPSerializeCL;
using Xunit;

namespace Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Every FTPSerialize here takes this first. UpgraderTests reuses both constants, so its
        /// packages open with the same pair.
        /// </summary>
        internal const string Passphrase = "AlaMaKotaAlaMaKotaAlaMaKota";
        internal const string CipherKey = "PLACEHOLDER_PACKAGE_SALT";

        internal static string NewDir()
        {
            // Makes a uniquely named folder under the temporary path and answers its full path;
            // nothing removes it afterwards.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        [Theory]
        [InlineData(FTPSerialize.SerializeMode.Bin, true)]
        [InlineData(FTPSerialize.SerializeMode.Xml, false)]
        public void PackageRoundTripKeepsNamesAndBytes(FTPSerialize.SerializeMode mode, bool encrypt)
        {
            string dir = NewDir();
            string sw = Path.Combine(dir, "app.exe"), fw = Path.Combine(dir, "dev.mhx"), pkg = Path.Combine(dir, "pkg.bin");
            // The software bytes include 0 and 255, so the round trip must keep both ends of the
            // byte range.
            File.WriteAllBytes(sw, new byte[] { 1, 2, 3, 0, 255 });
            File.WriteAllBytes(fw, new byte[] { 9, 8, 7 });
            string msg = string.Empty;

            FTPSerialize fS = new FTPSerialize(Passphrase, CipherKey);
            fS.ReadFileToData(FTPSerialize.FileType.SW, sw);
            fS.ReadFileToData(FTPSerialize.FileType.FW, fw);
            Assert.Equal(0, fS.SaveToPkgFile(pkg, mode, encrypt, ref msg));

            FTPSerialize back = new FTPSerialize(Passphrase, CipherKey);
            Assert.Equal(0, back.ReadFromPkgFile(pkg, mode, encrypt, ref msg));
            Assert.Equal("app.exe", back.data.swName);
            Assert.Equal("dev.mhx", back.data.fwName);
            Assert.Equal(File.ReadAllBytes(sw), back.data.swBin);
            Assert.Equal(File.ReadAllBytes(fw), back.data.fwBin);
        }

        [Fact]
        public void WrongPassphraseLeavesLibraryInert()
        {
            string pkg = Path.Combine(NewDir(), "pkg.bin");
            string msg = string.Empty;

            // Under a passphrase other than Passphrase, the test expects both calls to answer 0
            // while doing nothing: no file is written, and msg stays empty even though pkg does
            // not exist.
            FTPSerialize fS = new FTPSerialize("another passphrase", CipherKey);
            // pkg does not exist yet, so loading it must not throw.
            fS.ReadFileToData(FTPSerialize.FileType.SW, pkg);
            Assert.Equal(0, fS.SaveToPkgFile(pkg, FTPSerialize.SerializeMode.Bin, true, ref msg));
            Assert.False(File.Exists(pkg));
            Assert.Equal(0, fS.ReadFromPkgFile(pkg, FTPSerialize.SerializeMode.Bin, true, ref msg));
            Assert.Equal(string.Empty, msg);
        }

        /// <summary>
        /// An empty expected text matches any message, so for the wrong key and the DTD only the
        /// non-empty check applies, while the foreign type must be named.
        /// </summary>
        [Theory]
        [InlineData("wrong key", FTPSerialize.SerializeMode.Bin, true, "")]
        [InlineData("foreign type", FTPSerialize.SerializeMode.Bin, false, "Unexpected type in package file: System.Version")]
        [InlineData("DTD", FTPSerialize.SerializeMode.Xml, false, "")]
        public void BadPackageIsRefusedWithMessage(string kind, FTPSerialize.SerializeMode mode, bool encrypt, string expected)
        {
            string pkg = Path.Combine(NewDir(), "pkg.bin");
            string msg = string.Empty;
            if (kind == "wrong key")
            {
                FTPSerialize fS = new FTPSerialize(Passphrase, "another cipher key");
                // Nothing is loaded, so this saves empty data under a cipher key that the read
                // below, using CipherKey, must refuse. Its result is not checked.
                fS.SaveToPkgFile(pkg, mode, encrypt, ref msg);
            }
            else if (kind == "foreign type")
            {
                using (FileStream fs = File.Create(pkg)) new BinaryFormatter().Serialize(fs, new Version(1, 2));
            }
            else
            {
                // The inline DTD declares an entity that desc uses, and the Xml read must refuse
                // the file.
                File.WriteAllText(pkg, "<?xml version=\"1.0\"?><!DOCTYPE DataStore [<!ENTITY x \"y\">]><DataStore><desc>&x;</desc></DataStore>");
            }

            Assert.Equal(-1, new FTPSerialize(Passphrase, CipherKey).ReadFromPkgFile(pkg, mode, encrypt, ref msg));
            Assert.NotEmpty(msg);
            Assert.Contains(expected, msg);
        }

        [Theory]
        [InlineData(FTPSerialize.FileType.SW)]
        [InlineData(FTPSerialize.FileType.FW)]
        public void SaveBinWithNothingLoadedAnswersNoData(FTPSerialize.FileType type)
        {
            string msg = string.Empty;
            // A fresh instance holds no software or firmware, so either type answers -1 with this
            // exact message.
            Assert.Equal(-1, new FTPSerialize(Passphrase, CipherKey).SaveBin_ToFile(type, ref msg));
            Assert.Equal("No data to save", msg);
        }
    }
}
