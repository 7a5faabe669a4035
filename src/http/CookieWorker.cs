using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace QGWinClass.http
{
    public class CookieWorker
    {

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int InternetSetCookieEx(
            string lpszURL,
            string lpszCookieName,
            string lpszCookieData,

            int dwFlags,
            IntPtr dwReserved);
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetGetCookieEx(
        string pchURL,
        string pchCookieName,
        System.Text.StringBuilder pchCookieData,
        ref uint pcchCookieData,
        int dwFlags,
        IntPtr lpReserved);
        /// <summary>
        /// True only when the string holds both "vpsus" and "vpsal" somewhere in its ';' segments.
        /// These are substring checks, so they match in names and values alike. Null or empty input
        /// gives false.
        /// </summary>
        public bool checkIsLogin(string cookiestr)
        {
            if (string.IsNullOrEmpty(cookiestr))
            {
                return false;
            }
            bool result = false;
            bool hasuid = false;
            bool hassessionid = false;

            string[] cookies = cookiestr.Split(';');

            foreach (var item in cookies)
            {
                if (item.Contains("vpsus"))
                {
                    hassessionid = true;
                }
                if (item.Contains("vpsal"))
                {
                    hasuid = true;
                }
            }
            if (hasuid)
            {
                if (hassessionid)
                {
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns every cookie WinINet holds for url as one "a=b; c=d" string, or null when the
        /// second read fails.
        /// </summary>
        public string GetCookieString(string url)
        {
            uint datasize = 256;
            StringBuilder cookieData = new StringBuilder((int)datasize);
            // 0x2000 is INTERNET_COOKIE_HTTPONLY, so HttpOnly cookies are included. If the
            // 256-char buffer is too small, the call fails and writes the required size into
            // datasize.
            if (!InternetGetCookieEx(url, null, cookieData, ref datasize, 0x00002000, IntPtr.Zero))
            {
                if (datasize < 0)
                    return null;

                // Allocate stringbuilder large enough to hold the cookie
                cookieData = new StringBuilder((int)datasize);
                // Retries once with a buffer of the size reported by the first call.
                if (!InternetGetCookieEx(
                    url,
                    null, cookieData,

                        ref datasize,
                        0x00002000,
                        IntPtr.Zero))
                    return null;
            }
            return cookieData.ToString();
        }
    }
}
