using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace QGWinClass.utils
{
    public class SetWebBrowserFeaturesUtil
    {
        /// <summary>
        /// 设置本程序WebBrowser使用的IE版本（如 11 -> 11001）
        /// </summary>
        public static void SetWebBrowserFeatures(int ieVersion)
        {
            String exeName = Path.GetFileName(Application.ExecutablePath);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                // Stored under HKCU keyed by the executable's file name, so no admin rights are
                // needed. A renamed executable loses the setting.
                key.SetValue(exeName, ieVersion * 1000 + 1, RegistryValueKind.DWord);
            }
        }
    }
}
