using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace QGWinClass.utils
{
    public class NetWorkUtil
    {
        // a network is there when an interface other than loopback is up (Mono's GetIsNetworkAvailable counts loopback)
        public static Boolean IsNetWorkConnect()
        {
            // Checks only for an interface that is up. It does not prove any server is reachable.
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
    }
}
