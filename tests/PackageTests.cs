using System.IO;
using FTPSerializeCL;
using Xunit;

namespace Tests
{
    public class PackageTests
    {
        internal const string Passphrase = "AlaMaKotaAlaMaKotaAlaMaKota";
        internal const string CipherKey = "PLACEHOLDER_PACKAGE_SALT";

        [Theory]
        [InlineData(FTPSerialize.SerializeMode.Bin, true)]
        [InlineData(FTPSerialize.SerializeMode.Xml, false)]
        public void PackageRoundTripKeepsNamesAndBytes(FTPSerialize.SerializeMode mode, bool encrypt)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string sw = Path.Combine(dir, "app.exe"), fw = Path.Combine(dir, "dev.mhx"), pkg = Path.Combine(dir, "pkg.bin");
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
    }
}
