/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with zero padding, and carries the
 * ciphertext as Base64 text. Each call builds a new RijndaelManaged, makes a 16-byte key from the
 * UTF-8 bytes of Key and sets the IV from IV. The two-argument overloads wrap the one-argument
 * ones. The inline note says server and client must use the same parameters.
 */
#pragma warning disable 114,108
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// -------- 加密部分 ---------

public class AESEncryption : MonoBehaviour
{
    // 以下参数必须服务器和客户端保持一致
    static string Key
    {
        get { return "YOUR_AES_KEY"; }
    }

    static string IV
    {
        get { return "0000000000000000"; }
    }

    // 加密过程：明文 -> 密文（Base64 编码）
    public static string AESEncrypt(string plainStr)
    {
        RijndaelManaged rijndaelCipher = new RijndaelManaged();
        rijndaelCipher.Mode = CipherMode.CBC;
        rijndaelCipher.Padding = PaddingMode.Zeros;
        rijndaelCipher.KeySize = 128;
        rijndaelCipher.BlockSize = 128;
        // The key is fitted to exactly 16 bytes: a longer UTF-8 key keeps its first 16 bytes, and
        // a 10-byte key gets 6 trailing zero bytes.
        byte[] keyBytes = Encoding.UTF8.GetBytes(Key);
        byte[] tmp = new byte[16];
        int len = keyBytes.Length;
        if (len > tmp.Length)
        {
            len = tmp.Length;
        }
        Array.Copy(keyBytes, tmp, len);
        rijndaelCipher.Key = tmp;

        byte[] keyIV = Encoding.UTF8.GetBytes(IV);
        tmp = new byte[16];
        len = keyIV.Length;
        Array.Copy(keyIV, tmp, len);
        rijndaelCipher.IV = tmp;
        ICryptoTransform transform = rijndaelCipher.CreateEncryptor();
        // Zero padding fills the last block with zero bytes, so a 5-byte plaintext encrypts to one
        // 16-byte block, which is 24 Base64 characters.
        byte[] plainText = Encoding.UTF8.GetBytes(plainStr);

        return Convert.ToBase64String(transform.TransformFinalBlock(plainText, 0, plainText.Length));
    }

    /// <summary>
    /// AES 加密(加密失败返回null)
    /// </summary>
    /// <param name="plainStr"></param>
    /// <param name="returnNull"></param>
    /// <returns></returns>
    public static string AESEncrypt(string plainStr, bool returnNull)
    {
        string encryptedStr = AESEncrypt(plainStr);
        // With returnNull false a null result becomes an empty string; with true it is passed
        // through as it is.
        if (!returnNull)
        {
            return encryptedStr == null ? string.Empty : encryptedStr;
        }
        return encryptedStr;
    }

    //--------- 解密部分 ---------

    // 解密过程：密文（Base64 编码） -> 明文
    public static string AESDecrypt(string text)
    {
        RijndaelManaged rijndaelCipher = new RijndaelManaged();
        rijndaelCipher.Mode = CipherMode.CBC;
        rijndaelCipher.Padding = PaddingMode.Zeros;
        rijndaelCipher.KeySize = 128;
        rijndaelCipher.BlockSize = 128;
        // Convert.FromBase64String throws FormatException on text that is not valid Base64, and
        // nothing here catches it.
        byte[] encryptedData = Convert.FromBase64String(text);
        byte[] keyBytes = Encoding.UTF8.GetBytes(Key);
        byte[] tmp = new byte[16];
        int len = keyBytes.Length;
        if (len > tmp.Length)
        {
            len = tmp.Length;
        }
        Array.Copy(keyBytes, tmp, len);
        rijndaelCipher.Key = tmp;

        byte[] keyIV = Encoding.UTF8.GetBytes(IV);
        rijndaelCipher.IV = keyIV;
        ICryptoTransform transform = rijndaelCipher.CreateDecryptor();
        byte[] plainText = transform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        // TrimEnd strips the zero padding added by encryption, and with it any NUL characters at
        // the end of the original text.
        return Encoding.UTF8.GetString(plainText).TrimEnd('\0');
    }

    /// <summary>
    /// AES 解密(解密失败返回null)
    /// </summary>
    /// <param name="encryptStr"></param>
    /// <param name="returnNull"></param>
    /// <returns></returns>
    public static string AESDecrypt(string encryptStr, bool returnNull)
    {
        string decryptStr = AESDecrypt(encryptStr);
        if (!returnNull)
        {
            return decryptStr == null ? string.Empty : decryptStr;
        }
        return decryptStr;
    }
}
