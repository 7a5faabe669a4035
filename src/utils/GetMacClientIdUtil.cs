using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace QGWinClass.utils
{
    public class GetMacClientIdUtil
    {
        private static String clientId;

        /// <summary>
        /// 本机的客户端编码：网卡的MAC地址，优先取已连接的网卡
        /// </summary>
        public static String getClientId()
        {
            // Computed once per process and reused for the MQTT client id. Falls back to the
            // machine name when no non-loopback adapter has a MAC.
            if (clientId == null)
            {
                NetworkInterface card = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    .OrderBy(n => n.OperationalStatus == OperationalStatus.Up ? 0 : 1)
                    .FirstOrDefault();
                // PhysicalAddress.ToString gives uppercase hex with no separators, e.g.
                // "001A2B3C4D5E".
                clientId = card == null ? Environment.MachineName : card.GetPhysicalAddress().ToString();
            }
            return clientId;
        }
    }
}
