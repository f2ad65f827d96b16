/*
 * Encrypts and decrypts UTF-8 text with AES in ECB mode and PKCS7 padding. Ciphertext is carried
 * either as Base64 or as a string of two-digit hex pairs. Each method builds its own Aes instance
 * per call, so the only shared state is the static CUSTOM_KEY, which AesDecrypt(string) and Test
 * use. Hex text is turned into bytes by BitStr_ToBytes2, which inserts dashes and then hands the
 * result to BitStr_ToBytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace NorriTia.Utils
{
  public class SecurityTool
  {
    /// <summary>
    /// Aes加密解密
    /// </summary>
    public class AES
    {
      /// <summary>
      /// Shared 16-byte key, so every call that uses it runs AES-128.
      /// </summary>
      static byte[] CUSTOM_KEY = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

      /// <summary>
      /// Decrypts the given hex string, then round-trips a fixed sample through AesEncrypt and
      /// AesDecryptOld, printing every stage.
      /// </summary>
      public static void Test(string password)
      {
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine("测试 password 原始 ======> " + password);
        Console.WriteLine("测试 password 解码 ======> " + AesDecrypt(password));
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        String initData = "123qwe!@#$%~";
        Console.WriteLine("原始数据：" + initData);
        // 加密 结果是 Base64
        String encryptResult = AesEncrypt(initData, CUSTOM_KEY);
        Console.WriteLine("加密后：" + encryptResult);
        Console.WriteLine("解密后：" + AesDecryptOld(encryptResult, CUSTOM_KEY));
        Console.WriteLine();
        Console.WriteLine();
      }

      /// <summary>
      /// Inserts a dash every two digits, working from the end so earlier positions stay valid:
      /// "a1b2c3" becomes "a1b2-c3" at i=2, then "a1-b2-c3" at i=1. Strings shorter than 4 get no
      /// dashes. An odd length leaves a three-digit last group, which Byte.Parse rejects.
      /// </summary>
      public static byte[] BitStr_ToBytes2(string bit_str)
      {
        for (int i = bit_str.Length / 2 - 1; i > 0; i--)
        {
          bit_str = bit_str.Insert(i * 2, "-");
        }
        return BitStr_ToBytes(bit_str);
      }

      /// <summary>
      /// Parses each dash-separated piece as one hex byte; an empty piece, a non-hex piece or one
      /// above ff throws.
      /// </summary>
      public static byte[] BitStr_ToBytes(string bit_str)
      {
        string[] strs = bit_str.Split('-');
        byte[] bts = new byte[strs.Length];
        for (int i = 0; i < bts.Length; i++)
        {
          bts[i] = Byte.Parse(strs[i], System.Globalization.NumberStyles.AllowHexSpecifier);
        }
        return bts;
      }

      /// <summary>
      /// Decrypts hex text with CUSTOM_KEY. Bad hex, a length that is not a multiple of 16, or a
      /// padding mismatch are all caught and give an empty string, the same result as null or empty
      /// input.
      /// </summary>
      public static string AesDecrypt(string str)
      {
        string DecryptString = string.Empty;
        try
        {
          if (!string.IsNullOrEmpty(str))
          {
            byte[] encryptedBytes = BitStr_ToBytes2(str);
            using (Aes aes = Aes.Create())
            {
              //用于对称算法的初始化向量,长度必须是128位
              byte[] iv = new byte[16];
              for (int i = 0; i < iv.Length; i++)
              {
                iv[i] = 00;
              }
              aes.IV = iv;
              aes.Key = CUSTOM_KEY;
              aes.Mode = CipherMode.ECB;
              aes.Padding = PaddingMode.PKCS7;
              aes.BlockSize = 128;
              byte[] resultArray = aes.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
              DecryptString = Encoding.UTF8.GetString(resultArray);
            }
          }
        }
        catch (Exception)
        {
        }
        return DecryptString;
      }

      /// <summary>
      /// Returns Base64 ciphertext; aesKey must be 16, 24 or 32 bytes or the Key setter throws. The
      /// console lines below do not change the return value.
      /// </summary>
      public static string AesEncrypt(string str, byte[] aesKey)
      {
        string EncryptString = string.Empty;
        if (!string.IsNullOrEmpty(str))
        {
          byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(str);
          using (Aes aes = Aes.Create())
          {
            //用于对称算法的初始化向量,长度必须是128位
            byte[] iv = new byte[16];
            for (int i = 0; i < iv.Length; i++)
            {
              iv[i] = 00;
            }
            aes.IV = iv;
            aes.Key = aesKey;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.BlockSize = 128;
            // PKCS7 adds 1 to 16 bytes, so Test's 12-byte sample becomes one 16-byte block and 24
            // Base64 characters.
            byte[] resultArray = aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            EncryptString = Convert.ToBase64String(resultArray, 0, resultArray.Length);
            Console.WriteLine("转换字符串1：" + EncryptString);

            // Builds the hex form that AesDecrypt(string) reads: "AB-CD" from BitConverter becomes
            // "abcd".
            string hex = BitConverter.ToString(resultArray).ToLower().Replace("-", "");
            Console.WriteLine("转换字符串2：" + hex);
            byte[] hexBytes = BitStr_ToBytes2(hex);
            Console.WriteLine("转换字符串3：" + hexBytes);
            Console.WriteLine("转换字符串4：" + Convert.ToBase64String(hexBytes));
          }
        }
        return EncryptString;
      }

      /// <summary>
      /// Reverses AesEncrypt(string, byte[]) from Base64 input. Errors are not caught here, so bad
      /// Base64 or bad padding throw to the caller.
      /// </summary>
      public static string AesDecryptOld(string str, byte[] aesKey)
      {
        string DecryptString = string.Empty;
        if (!string.IsNullOrEmpty(str))
        {
          byte[] encryptedBytes = Convert.FromBase64String(str);
          using (Aes aes = Aes.Create())
          {
            //用于对称算法的初始化向量,长度必须是128位
            byte[] iv = new byte[16];
            for (int i = 0; i < iv.Length; i++)
            {
              iv[i] = 00;
            }
            aes.IV = iv;
            aes.Key = aesKey;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.BlockSize = 128;
            byte[] resultArray = aes.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
            DecryptString = Encoding.UTF8.GetString(resultArray);
          }
        }
        return DecryptString;
      }

      /// <summary>
      /// The key is the UTF-8 bytes of aesKey, so it must encode to 16, 24 or 32 bytes. For
      /// example, a 16-character ASCII key gives AES-128.
      /// </summary>
      public static string AesEncrypt(string str, String aesKey)
      {
        string EncryptString = string.Empty;
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(aesKey))
        {
          byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(str);
          using (Aes aes = Aes.Create())
          {
            //用于对称算法的初始化向量,长度必须是128位
            byte[] iv = new byte[16];
            for (int i = 0; i < iv.Length; i++)
            {
              iv[i] = 00;
            }
            aes.IV = iv;
            aes.Key = Encoding.UTF8.GetBytes(aesKey);
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.BlockSize = 128;
            byte[] resultArray = aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            EncryptString = Convert.ToBase64String(resultArray, 0, resultArray.Length);
          }
        }
        return EncryptString;
      }

      /// <summary>
      /// Counterpart of AesEncrypt(string, String). It needs the same key string and throws on bad
      /// data rather than returning empty.
      /// </summary>
      public static string AesDecrypt(string str, String aesKey)
      {
        string DecryptString = string.Empty;
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(aesKey))
        {
          byte[] encryptedBytes = Convert.FromBase64String(str);
          using (Aes aes = Aes.Create())
          {
            //用于对称算法的初始化向量,长度必须是128位
            byte[] iv = new byte[16];
            for (int i = 0; i < iv.Length; i++)
            {
              iv[i] = 00;
            }
            aes.IV = iv;
            aes.Key = Encoding.UTF8.GetBytes(aesKey);
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.BlockSize = 128;
            byte[] resultArray = aes.CreateDecryptor().TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
            DecryptString = Encoding.UTF8.GetString(resultArray);
          }
        }
        return DecryptString;
      }
    }
  }
}
