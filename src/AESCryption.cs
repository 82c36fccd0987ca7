/*
 * Turns a string into Base64 AES-CBC ciphertext and back. Both directions build the same
 * RijndaelManaged setup from the UTF-8 bytes of the caller's IV and key strings, so Decrypt
 * reverses Encrypt only when given the same two strings. Encrypt writes the text as UTF-8 through
 * a CryptoStream into memory and Base64-encodes the result. Decrypt Base64-decodes the input and
 * reads the plaintext back out through a CryptoStream.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AESCryption
/// AES暗号化と復号化を行う
/// Rijndaelを利用して実装
/// ブロック長 : 128 bits
/// 暗号化アルゴリズム : AES
/// 鍵長 : 128 bits
/// モード : CBC法
/// パディング : PKCS#7
/// 符号化 : Base64
/// </summary>
public static class AESCryption
{
    /// <summary>
    /// ブロック長
    /// </summary>
    private const int BLOCK_SIZE = 128;

    /// <summary>
    /// 鍵長
    /// </summary>
    private const int KEY_SIZE = 128;

    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="text">暗号化する文字列</param>
    /// <param name="iv">初期化ベクトル（バイナリ文字列）</param>
    /// <param name="key">共通鍵（バイナリ文字列）</param>
    /// <returns>暗号化された文字列</returns>
    public static string Encrypt(string text, string iv, string key)
    {
        using (RijndaelManaged rijndael = new RijndaelManaged())
        {
            rijndael.BlockSize = BLOCK_SIZE;
            rijndael.KeySize = KEY_SIZE;
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            // The IV's UTF-8 bytes must number exactly 16 to match the 128-bit block, or the
            // setter throws.
            rijndael.IV = Encoding.UTF8.GetBytes(iv);
            // The key may be 16, 24 or 32 UTF-8 bytes, and its length then sets the key size,
            // overriding KEY_SIZE; any other length throws.
            rijndael.Key = Encoding.UTF8.GetBytes(key);

            // 暗号化
            ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
            byte[] encrypted;
            using (MemoryStream mStream = new MemoryStream())
            {
                using (CryptoStream ctStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter sw = new StreamWriter(ctStream))
                    {
                        sw.Write(text);
                    }
                    // This is read only after the writer's using block, because disposing the
                    // writer closes the CryptoStream and flushes the final PKCS#7-padded block.
                    // For example, 5 bytes of text become one 16-byte block (24 Base64
                    // characters). Exactly 16 bytes of text become 32 bytes (44 characters),
                    // because a full padding block is added.
                    encrypted = mStream.ToArray();
                }
            }

            // バイナリ文字列から文字列に変換
            return System.Convert.ToBase64String(encrypted);
        }
    }

    /// <summary>
    /// 復号化
    /// </summary>
    /// <param name="cipher">暗号化された文字列</param>
    /// <param name="iv">初期化ベクトル（バイナリ文字列）</param>
    /// <param name="key">共通鍵（バイナリ文字列）</param>
    /// <returns>複合化された文字列</returns>
    public static string Decrypt(string cipher, string iv, string key)
    {
        using (RijndaelManaged rijndael = new RijndaelManaged())
        {
            rijndael.BlockSize = BLOCK_SIZE;
            rijndael.KeySize = KEY_SIZE;
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.IV = Encoding.UTF8.GetBytes(iv);
            rijndael.Key = Encoding.UTF8.GetBytes(key);

            // 複合化
            ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
            string plain = string.Empty;
            // FromBase64String throws FormatException on malformed input. A wrong key or IV, or
            // damaged ciphertext, usually throws CryptographicException when the padding is
            // checked.
            using (MemoryStream mStream = new MemoryStream(System.Convert.FromBase64String(cipher)))
            {
                using (CryptoStream ctStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read))
                {
                    // The reader decodes as UTF-8 by default, matching the StreamWriter's default
                    // encoding in Encrypt.
                    using (StreamReader sr = new StreamReader(ctStream))
                    {
                        // The whole plaintext, line breaks included.
                        plain = sr.ReadToEnd();
                    }
                }
            }
            return plain;

        }
    }
}
