using System;
using System.IO;
using Microsoft.Win32;

namespace QGWinClass.utils
{
    public class GetZoomPathUtil
    {
        /// <summary>
        /// Zoom的安装目录：从zoommtg协议的打开命令中取得，未安装返回null
        /// </summary>
        public static String GetZoom()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"zoommtg\shell\open\command"))
            {
                String command = key == null ? null : key.GetValue("") as String;
                if (String.IsNullOrEmpty(command))
                {
                    return null;
                }
                // A quoted command keeps the text between the first pair of quotes. An unquoted
                // one keeps the text before its first space.
                String exePath = command.StartsWith("\"") ? command.Substring(1, command.IndexOf('"', 1) - 1) : command.Split(' ')[0];
                return Path.GetDirectoryName(exePath);
            }
        }
    }
}
