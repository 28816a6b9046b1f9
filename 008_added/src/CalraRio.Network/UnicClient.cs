/*
 * Binds a UDP socket on a loopback port and starts a background thread that blocks in Receive.
 * Each datagram and its sender go to the callback. Dispose closes the socket, which ends the
 * thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalraRio.Network
{
    /// <summary>
    /// 在本机端口上接收UDP数据包(如辅助程序送回的结果)，每收到一包就在接收线程上回调
    /// </summary>
    public class UnicClient : IDisposable
    {
        readonly UdpClient udp;

        public UnicClient(int port, Action<byte[], IPEndPoint> onReceive)
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        byte[] data = udp.Receive(ref from);
                        // The callback runs on the receive thread, and the next packet is not read
                        // until it returns.
                        onReceive?.Invoke(data, from);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            // Closing makes the blocked Receive throw one of the caught exceptions, so the loop
            // ends quietly.
            udp.Close();
        }
    }
}
