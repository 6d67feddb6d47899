/*
 * Supplies the lucky-draw endpoints built from config.defaultIP, the alert texts, and three string
 * helpers used to build signed request URLs: a percent-encoder, a Unix timestamp and an uppercase
 * MD5 hex digest.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ChouJiang
{
    public class ChouJiangHelper
    {
        public const string KEY = "YOUR_SIGN_KEY";
        public const string TIP_ERROE = "系统繁忙，请稍候再试。";
        public const string TIP_ALREADY = "抽奖次数不足，无法抽奖。";

        public static string URL_CJ = "http://" + config.defaultIP + "/choujiang/cj.php";
        public static string URL_NEW = "http://" + config.defaultIP + "/choujiang/new.txt";
        public static string URL_MY = "http://" + config.defaultIP + "/choujiang/my.php";

        /// <summary>
        /// Every UTF-8 byte, letters included, becomes '%' plus lowercase hex, e.g. "A" becomes
        /// "%41" and a three-byte character becomes three escapes.
        /// </summary>
        public string UrlEncode(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < byStr.Length; i++)
            {
                sb.Append("%" + Convert.ToString(byStr[i], 16));
            }

            return (sb.ToString());
        }

        /// <summary>
        /// Seconds by default, or milliseconds when flag is false, since the Unix epoch in UTC,
        /// rounded to the nearest whole unit by Convert.ToInt64.
        /// </summary>
        public string GetTimeStamp(bool flag = true)
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);


            string strret = string.Empty;
            if (flag)
            {
                strret = Convert.ToInt64(ts.TotalSeconds).ToString();
            }
            else
            {
                strret = Convert.ToInt64(ts.TotalMilliseconds).ToString();
            }

            return strret;
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, e.g. 0x0A gives "A", which is padded to
        /// "0A", so the digest is 32 characters long.
        /// </summary>
        public string GetMD5(string source)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.UTF8.GetBytes(source);
            byte[] hashValue = md5.ComputeHash(bytes);
            md5.Clear();

            string sTemp = "";
            for (int i = 0; i < hashValue.Length; i++)
            {
                sTemp += hashValue[i].ToString("X").PadLeft(2, '0');
            }
            return sTemp.ToUpper();
        }
    }
}
