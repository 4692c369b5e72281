/*
 * Encrypts and decrypts strings with AES in CBC mode, using zero padding and base64 text. Helpers
 * come only from the two factories: the encrypt one keys from the configured PRIVATE_KEY, the
 * decrypt one from the first 16 characters of a DSN. The UTF-8 bytes of the key string serve as
 * both key and IV, and a cipher failure inside the try is reported as a configuration
 * ClientException.
 */
using com.sprite.fenrelio.data;
using System;
using System.Security.Cryptography;
using System.Text;

namespace com.sprite.fenrelio.helper
{
    public class AESHelper
    {
        private String key;
        private AESHelper()
        {

        }
        /// <summary>
        /// Setting Key also copies the value into iv; the two transform methods read both fields.
        /// </summary>
        private String Key
        {
            get { return this.key; }
            set
            {
                this.key = value;
                this.iv = value;
            }
        }
        private String iv;
        public static AESHelper GetEncryptHelper()
        {
            AESHelper instance = new AESHelper();
            instance.Key = ClientData.Instance.PRIVATE_KEY;
            return instance;
        }
        public static AESHelper GetDecryptHelper(String dsn)
        {
            AESHelper instance = new AESHelper();
            // Substring throws when dsn is shorter than 16 characters, and a null dsn throws as
            // well.
            instance.Key = dsn.Substring(0, 16);
            return instance;
        }
         
         public String AESEncrypt(String plainStr)
         {
             String cipherText = string.Empty;
             // These conversions sit outside the try, so a null key or null plain text throws
             // ArgumentNullException rather than the configuration error. The IV must be 16 bytes
             // for the 128-bit block, so only a key string that encodes to exactly 16 UTF-8 bytes
             // works; other lengths fail inside the try.
             byte[] keyArray = Encoding.UTF8.GetBytes(key);
             byte[] ivArray = Encoding.UTF8.GetBytes(iv);
             byte[] toEncryptArray = Encoding.UTF8.GetBytes(plainStr);
             try
             {
                 // Zero padding fills the last block with 0 bytes, so a 20-byte input becomes 32
                 // bytes before encryption; AESDecrypt strips those bytes afterwards.
                 var rijndael = new RijndaelManaged
                 {
                     Key = keyArray,
                     IV = ivArray,
                     Mode = CipherMode.CBC,
                     Padding = PaddingMode.Zeros
                 };
                 ICryptoTransform cTransform = rijndael.CreateEncryptor();
                 byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                 cipherText = Convert.ToBase64String(resultArray, 0, resultArray.Length);
                 rijndael.Clear();
             }
             catch (Exception ex)
             {
                 LogHelper.Error(typeof(AESHelper), ex);
                 throw new ClientException(ClientException.CONFIG_EXCEPTION, "客户端配置错误,请重新安装客户端.");
             }
             return cipherText;
         }

         public String AESDecrypt(String encryptStr)
         {
             String plainText = string.Empty;

             byte[] keyArray = Encoding.UTF8.GetBytes(key);
             byte[] ivArray = Encoding.UTF8.GetBytes(iv);
             // Base64 decoding is outside the try, so malformed input throws FormatException
             // instead of the configuration error.
             byte[] cipherTextArray = Convert.FromBase64String(encryptStr);
             try
             {
                 var rijndael = new RijndaelManaged
                 {
                     Key = keyArray,
                     IV = ivArray,
                     Mode = CipherMode.CBC,
                     Padding = PaddingMode.Zeros
                 };
                 ICryptoTransform cTransform = rijndael.CreateDecryptor();
                 byte[] resultArray = cTransform.TransformFinalBlock(cipherTextArray, 0, cipherTextArray.Length);
                 // Trimming '\0' removes the padding, and it would also remove zero characters at
                 // either end of the original text.
                 plainText = UTF8Encoding.UTF8.GetString(resultArray).Trim(new char[] { '\0' });
                 rijndael.Clear();
             }
             catch (Exception ex)
             {
                 LogHelper.Error(typeof(AESHelper), ex);
                 throw new ClientException(ClientException.CONFIG_EXCEPTION, "客户端配置错误,请重新安装客户端.");
             }
             return plainText;
         }
    }
}
