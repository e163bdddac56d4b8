// Stand-in for the outside BlowFishCS library, which no registry serves: only the members
// that FTPSerialize calls, handing on to BouncyCastle's Blowfish engine (ECB, PKCS7 padding).
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowFishCS
{
    public class BlowFish
    {
        public BlowFish(string key)
        {
            this.key = new KeyParameter(Encoding.UTF8.GetBytes(key));
        }

        public byte[] Encrypt_ECB(byte[] data)
        {
            return Run(true, data);
        }

        public byte[] Decrypt_ECB(byte[] data)
        {
            return Run(false, data);
        }

        private byte[] Run(bool encrypt, byte[] data)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(encrypt, key);
            return cipher.DoFinal(data);
        }

        private readonly KeyParameter key;
    }
}
