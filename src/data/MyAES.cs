/*
 * Symmetric encryption helpers whose key and IV are the UTF-8 bytes of two fixed strings. They use
 * Rijndael.Create() with its default CBC mode and PKCS7 padding, and Base64 text on the encrypted
 * side. AESEncrypt and AESDecrypt are the public pair, while AESEncryptString2 is a private
 * variant that works block by block with zero padding. Encryption failures are logged and give an
 * empty string, and decryption failures give null.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using com.sprite.fenrelio.helper;

namespace com.sprite.fenrelio.data
{
    public class MyAES
    {
        private static string Key
        {
            get
            {
                return "YOUR_AES_KEY_16B";
            }
        }

        private static string IV
        {
            get
            {
                return "YOUR_AES_IV_16BY";
            }
        }

       private static string AESEncryptString2(string src)
        {
            byte[] keyArray = Encoding.UTF8.GetBytes(Key);
            byte[] ivArray = Encoding.UTF8.GetBytes(IV);
            byte[] bmsg = Encoding.UTF8.GetBytes(src);
            // Rounds the byte length up to a multiple of 16 and zero-fills the tail: 20 bytes
            // become 32, and 32 stay 32. An empty input gives no blocks at all.
            int paddingBytes = (bmsg.Length+15) / 16*16;
            byte[] btmp = new byte[paddingBytes];
            Array.Copy(bmsg, btmp, bmsg.Length);
            byte[] send = new byte[btmp.Length * 2];
            string sendStr = "";
            Rijndael rm = Rijndael.Create();
            try
            {
                // Each 16-byte block is encrypted on its own with a new encryptor and the same IV,
                // so blocks are not chained. FlushFinalBlock adds a whole PKCS7 padding block,
                // giving 32 output bytes per block, which is why send is twice as long. For
                // example, 20 input bytes give 2 blocks, 64 bytes and 88 Base64 characters.
                for (int k = 0; k < btmp.Length / 16; k++)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(keyArray, ivArray), CryptoStreamMode.Write))
                        {
                            {
                                cs.Write(btmp, k * 16, 16);
                                cs.FlushFinalBlock();
                                byte[] data2 = ms.ToArray();
                                Array.Copy(data2, 0, send, 32 * k, 32);
                            }
                        }
                    }

                }
                sendStr = Convert.ToBase64String(send);
            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(MyAES), e);
            }
            rm.Clear();
            return sendStr;
        }


        public static string AESEncrypt(string plainStr)
        {
            byte[] keyArray = Encoding.UTF8.GetBytes(Key);
            byte[] ivArray = Encoding.UTF8.GetBytes(IV);
            string EncryptStr = "";
            Rijndael rm = Rijndael.Create();
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(keyArray, ivArray), CryptoStreamMode.Write))
                    {
                        byte[] bplainStr = Encoding.UTF8.GetBytes(plainStr);
                        cs.Write(bplainStr, 0, bplainStr.Length);
                        cs.FlushFinalBlock();
                        EncryptStr = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(MyAES), e);
            }
            rm.Clear();
            return EncryptStr;
        }


        /// <summary>
        /// With returnNull true, AESEncrypt's result is returned as is. With false, a null result
        /// is mapped to an empty string.
        /// </summary>
        public static string AESEncrypt(string plainStr, bool returnNull)
        {
            string ret = AESEncrypt(plainStr);
            if (returnNull) return ret;
            return ret == null ? string.Empty : ret;
        }


        public static string AESDecrypt(string encryptStr)
        {
            byte[] keyArray = Encoding.UTF8.GetBytes(Key);
            byte[] ivArray = Encoding.UTF8.GetBytes(IV);
            // Base64 parsing sits outside the try, so malformed input throws FormatException to
            // the caller. A decryption error, such as bad padding under a different key, is
            // swallowed instead and null is returned.
            byte[] encryptBytes = Convert.FromBase64String(encryptStr);
            string plainStr = null;
            Rijndael rm = Rijndael.Create();
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, rm.CreateDecryptor(keyArray, ivArray), CryptoStreamMode.Write))
                    {
                        cs.Write(encryptBytes, 0, encryptBytes.Length);
                        cs.FlushFinalBlock();
                        plainStr = Encoding.UTF8.GetString(ms.ToArray());

                    }
                }
            }
            catch//报错是因为密码不对，解码之后的数据是乱码
            {
            }
            rm.Clear();
            return plainStr;

        }

        /// <summary>
        /// With returnNull false, the null from a failed decryption becomes an empty string.
        /// </summary>
        private static string AESDecrypt(string encryptStr, bool returnNull)
        {
            string ret = AESDecrypt(encryptStr);
            if (returnNull) return ret;
            return ret == null ? string.Empty : ret;
        }

    }
}
