using System.IO;
using System.Security.Cryptography;

namespace AweSyncLib.Utils
{
    /// <summary>
    /// Reads the encrypted backups (.dxlx, .jsonx, .xmlx). Such a file is the gzip of the backup,
    /// encrypted with Rijndael (128-bit block, the AES cipher), CBC mode, PKCS7 padding, with the
    /// 256-bit key and the IV below and nothing else around it. The same file comes from
    /// gzip -c event.json | openssl enc -aes-256-cbc -K b924135946bcb85425cdc8e9b7c837f3ec0dbabf57b203b73d1d8a2966ee3058 -iv 2e0261cfd313dcd23beefc0c2e416816 > event.jsonx
    /// </summary>
    public static class RijndaelReHelper
    {
        private static readonly byte[] Key = { 0xB9, 0x24, 0x13, 0x59, 0x46, 0xBC, 0xB8, 0x54, 0x25, 0xCD, 0xC8, 0xE9, 0xB7, 0xC8, 0x37, 0xF3,
            0xEC, 0x0D, 0xBA, 0xBF, 0x57, 0xB2, 0x03, 0xB7, 0x3D, 0x1D, 0x8A, 0x29, 0x66, 0xEE, 0x30, 0x58 };
        private static readonly byte[] IV = { 0x2E, 0x02, 0x61, 0xCF, 0xD3, 0x13, 0xDC, 0xD2, 0x3B, 0xEE, 0xFC, 0x0C, 0x2E, 0x41, 0x68, 0x16 };

        /// <summary>
        /// Decrypts all of from into to; to is left at its end.
        /// </summary>
        public static void Decrypt(Stream from, Stream to)
        {
            using (var rijndael = Rijndael.Create())
            using (var decryptor = rijndael.CreateDecryptor(Key, IV))
            {
                var crypto = new CryptoStream(from, decryptor, CryptoStreamMode.Read);
                crypto.CopyTo(to);
            }
        }
    }
}
