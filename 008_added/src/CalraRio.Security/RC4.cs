/*
 * Implements RC4. Each Crypt call rebuilds the 256-byte state from the key and XORs the data with
 * the keystream. Encrypting and decrypting are therefore the same operation, and every message
 * starts at the same keystream position.
 */
using System.Text;

namespace CalraRio.Security
{
    /// <summary>
    /// RC4 流加密：同一个密钥加密与解密，文本按 UTF-8 处理
    /// </summary>
    public class RC4
    {
        readonly byte[] key;

        public RC4(string key)
        {
            this.key = Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// 加密文本，得到密文字节
        /// </summary>
        public byte[] Encrypt(string plain)
        {
            // Null text is encrypted as empty, which gives zero bytes.
            return Crypt(Encoding.UTF8.GetBytes(plain ?? string.Empty));
        }

        /// <summary>
        /// 解密密文字节，得到文本
        /// </summary>
        public string Decrypt(byte[] data)
        {
            return Encoding.UTF8.GetString(Crypt(data));
        }

        byte[] Crypt(byte[] data)
        {
            var s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            // Key scheduling: the key bytes are reused in a cycle, so a 3-byte key supplies bytes
            // 0, 1, 2, 0, 1, … across the 256 swaps.
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }
            var result = new byte[data.Length];
            // i and j restart at 0 on each call; each output byte is the input XORed with one
            // keystream byte.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return result;
        }
    }
}
