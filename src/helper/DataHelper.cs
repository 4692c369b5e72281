/*
 * Static utilities used around the SDK: reversible wrapping of the private key with a random
 * prefix, MD5 to uppercase hex, device serial and random-string generation, money validation and
 * yuan-to-fen conversion, and time formatting. DecodePrivateKey, getHourMinute and getCurrentDate
 * catch their own errors, log them and return an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.IO;
using com.sprite.fenrelio.data;


namespace com.sprite.fenrelio.helper
{
    public class DataHelper
    {

        public static string EncodePrivateKey(String privateKey)
        {
            // The final % 100000 keeps secureSign between 0 and 99999, and D5 pads it to five
            // digits. The filler length is its thousands digit, which is also character 1 of that
            // text. For example, 4217 gives "04217" followed by 4 GUID characters and then the
            // key.
            uint seed = (uint)((1234567 + DateTime.Now.ToBinary()) % 100000) % 100000;
            int secureSign = (int)(seed % 100000);
            String str = Guid.NewGuid().ToString().Replace('{', '2').Replace('}', '6').Replace('-', '3');
            str = str.Substring(1, secureSign / 1000 % 10);
            byte[] by = UTF8Encoding.UTF8.GetBytes(secureSign.ToString("D5") + str + privateKey);
            return Convert.ToBase64String(by);
        }

        public static string DecodePrivateKey(String securePrivateKey)
        {
            string ret_sk = "";
            try
            {
                byte[] by = Convert.FromBase64String(securePrivateKey);
                String sk_secur = Encoding.UTF8.GetString(by);
                // Reverses EncodePrivateKey: character 1 of the five-digit header gives the filler
                // length. For "04217" plus 4 filler characters, the key starts at index 9.
                int secure_len = sk_secur[1] - '0';
                ret_sk = sk_secur.Substring(5 + secure_len);
            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(DataHelper), e);
            }
            return ret_sk;
        }

        public static string md5(string src)
        {
            MD5 md = System.Security.Cryptography.MD5.Create();
            byte[] hash = md.ComputeHash(Encoding.UTF8.GetBytes(src));
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 writes two uppercase hex digits per byte, so the result is always 32
                // characters. HttpRequest compares signatures against exactly this casing.
                stringBuilder.Append(hash[i].ToString("X2"));
            }
            return stringBuilder.ToString();
        }



        public static String CalDeviceSN(String userName, String password)
        {
            // Reads ClientData.Instance, so the first call may load the config file.
            String sn = md5(userName.ToLower() + ClientData.Instance.PRIVATE_KEY + md5(password));
            return sn;
        }

        


        public static String GenRnd20LenStr()
        {
            Guid g = Guid.NewGuid();     //创建一个GUID对象
            byte[] bytes = g.ToByteArray();
            uint hashpre = BitConverter.ToUInt32(bytes, 0);
            UInt64 date = (UInt64)DateTime.Now.ToBinary();
            int newSeed = (int)hashpre + (int)date;
            Random random = new Random(newSeed);
            random.Next(); random.Next();
            DateTime db = DateTime.Now;
            db = db.AddYears(-1970);
            date =(UInt64) (db.Ticks / TimeSpan.TicksPerSecond);
            // Joins a seconds count, two non-negative random ints and a fixed digit tail, then
            // keeps the first 20 characters. The tail matters only when the earlier parts are
            // shorter than 20.
            string Rnd20LenStr = date + random.Next().ToString() + random.Next().ToString() + "123456";
            return Rnd20LenStr.Substring(0, 20);
        }

        public static bool ValidateMoneyInput(string sprice)
        {
            string pattern = @"^[0-9]{1,8}([.]{1}[0-9]{1,2})?$";
            string pattern2 = @"^0[0-9]{1,8}([.]{1}[0-9]{1,2})?$";//几个0开通
            Regex reg = new Regex(pattern);
            Regex reg2 = new Regex(pattern2);

            // Allows 1 to 8 integer digits with up to 2 decimals, but rejects a leading zero
            // followed by more digits. For example, "12.5" and "0.5" pass, while "012.5" and
            // "123456789" fail.
            return reg.IsMatch(sprice) && !reg2.IsMatch(sprice);

        }


        public static string getHourMinute(string dt)
        {
            string ret = "";
            try
            {
                DateTime dtime = DateTime.Parse(dt);
                ret = string.Format("{0:HH:mm}", dtime);
            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(DataHelper), e);
            }
            return ret;
        }

        public static string getCurrentDate(String pattern)
        {
            String date = "";
            try
            {
                date = String.Format(pattern, DateTime.Now);

            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(DataHelper), e);
            }
            return date;
        }

        public static string UpdateYuan2Fen(string yuan)
        {
            // The int cast truncates, so "12.345" becomes 1234.5 and then 1234. A non-numeric
            // string throws from Convert.ToDecimal.
            decimal dMoney = Convert.ToDecimal(yuan) * 100;
            return "" + ((int)dMoney);
        }

        private static DateTime Jan1st1970 = new DateTime
                (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis()
        {
            return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
        }

    }
}
