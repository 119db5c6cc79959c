/*
 * Wraps .NET's Aes with its default CBC mode and PKCS7 padding. Encrypt turns a UTF-8 string into
 * cipher bytes, then into Base64 text as bytes for a POST body, and Decrypt reverses the Base64
 * form. AESEncrypt and AESDecrypt derive both key and IV from a passphrase through SHA-256, so one
 * passphrase and one text always give the same ciphertext.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES加密（CBC，PKCS7）
/// </summary>
public static class AES
{
    /// <summary>
    /// 加密为POST数据：Base64密文的UTF8字节
    /// </summary>
    public static byte[] Encrypt(string json, byte[] key, byte[] iv)
    {
        return Encoding.UTF8.GetBytes(Convert.ToBase64String(EncryptStringToBytes(json, key, iv)));
    }

    /// <summary>
    /// 解密Base64密文
    /// </summary>
    public static string Decrypt(string cipher, byte[] key, byte[] iv)
    {
        using (Aes aes = Create(key, iv))
        {
            byte[] data = Convert.FromBase64String(cipher);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }

    /// <summary>
    /// 加密为密文字节
    /// </summary>
    public static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
    {
        using (Aes aes = Create(key, iv))
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
        }
    }

    /// <summary>
    /// 剧本加密：密钥为Key的SHA256，向量为其前16字节
    /// </summary>
    public static string AESEncrypt(string text, string key)
    {
        // The 32-byte hash serves as an AES-256 key. Its first 16 bytes serve as the IV, which
        // must be one 16-byte block long.
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        return Convert.ToBase64String(EncryptStringToBytes(text, hash, hash[..16]));
    }

    /// <summary>
    /// 剧本解密
    /// </summary>
    public static string AESDecrypt(string text, string key)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        return Decrypt(text, hash, hash[..16]);
    }

    static Aes Create(byte[] key, byte[] iv)
    {
        Aes aes = Aes.Create();
        aes.Key = key;
        aes.IV = iv;
        return aes;
    }
}
