/*
 * Binds a loopback UDP socket to port 0 so the system picks a free port, reads that port number,
 * then closes the socket.
 */
using System.Net;
using System.Net.Sockets;

namespace CalraRio.Network
{
    /// <summary>
    /// 本机网络环境
    /// </summary>
    public static class NetworkEnv
    {
        /// <summary>
        /// 取得一个本机空闲的UDP端口
        /// </summary>
        public static int GetAvailableUdpPort()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }
    }
}
