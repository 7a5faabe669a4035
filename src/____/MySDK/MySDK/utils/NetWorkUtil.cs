using System;
using System.Net.NetworkInformation;

namespace QGWinClass.utils
{
    public class NetWorkUtil
    {
        public static Boolean IsNetWorkConnect()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
