using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace QGWinClass.utils
{
    public class Mp3PlayerUtil
    {
        [DllImport("winmm.dll", CharSet = CharSet.Auto)]
        private static extern int mciSendString(String command, StringBuilder returnString, int returnLength, IntPtr hwndCallback);

        /// <summary>
        /// A shared counter gives every playback its own MCI alias, so overlapping plays do not
        /// collide.
        /// </summary>
        private static int aliasNum = 0;

        /// <summary>
        /// 播放mp3或wav，不阻塞调用者
        /// </summary>
        public static void play(String path)
        {
            // Each call gets its own background thread, so playback never keeps the process alive.
            new Thread(() => playWait(path)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 播放mp3或wav，播放完成后返回
        /// </summary>
        public static void playWait(String path)
        {
            String alias = "qgmp3_" + Interlocked.Increment(ref aliasNum);
            try
            {
                // The path is quoted so spaces are allowed. Any non-zero result is an MCI error
                // code.
                int result = mciSendString("open \"" + path + "\" alias " + alias, null, 0, IntPtr.Zero);
                if (result != 0)
                {
                    LogUtil.Log(LogType.MP3_LOG, "open failure==" + result + "==" + path);
                    return;
                }
                // The wait flag blocks this thread until playback ends. The alias is closed
                // afterwards to free the device.
                result = mciSendString("play " + alias + " wait", null, 0, IntPtr.Zero);
                LogUtil.Log(LogType.MP3_LOG, "play==" + result + "==" + path);
                mciSendString("close " + alias, null, 0, IntPtr.Zero);
            }
            catch (Exception e)
            {
                LogUtil.Log(LogType.MP3_LOG, "play failure==" + path + "==" + e.Message);
            }
        }
    }
}
