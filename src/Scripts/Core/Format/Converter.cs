using System;
using System.Security.Cryptography;
using System.Text;

namespace Scripts.Core.Format
{
    public static class Converter
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 lowercase hex digits.
        /// </summary>
        public static string Md5Sum(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// "h:mm:ss" from an hour on, else "mm:ss", or just "ss" under a minute unless
        /// showZeroMinutes; negative counts show as zero.
        /// </summary>
        public static string SecondsToTimeString(int seconds, bool showZeroMinutes = false)
        {
            seconds = Math.Max(0, seconds);
            int hours = seconds / 3600;
            int minutes = seconds / 60 % 60;
            if (hours > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds % 60);
            }
            if (minutes > 0 || showZeroMinutes)
            {
                return string.Format("{0:00}:{1:00}", minutes, seconds % 60);
            }
            return string.Format("{0:00}", seconds);
        }
    }
}
