/*
 * Request socket connected to local port 5774 that sends queued requests one at a time. SendString
 * enqueues the text and a result callback under a lock, using a no-op callback when none is given.
 * StartClient's background loop dequeues a request, sends it, blocks for its single reply and
 * hands that reply to the callback. It sleeps 10 ms whenever the queue is empty.
 */
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public class SZMQ_S2C
{
    private RequestSocket socket;
    private Queue<Request_s2c> request;
    public SZMQ_S2C()
    {
        socket=new RequestSocket(@">tcp://localhost:5774");
        request=new Queue<Request_s2c>();
    }

    public void StartClient()
    {

        Task.Run(() =>
        {
            using (socket)
            {
                while (true)
                {
                    Request_s2c cmd = default(Request_s2c);
                    bool has;
                    lock (request)
                    {
                        has = request.Count > 0;
                        if (has)
                            cmd = request.Dequeue();
                    }
                    if (!has)
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    socket.SendFrame(cmd.request);
                    cmd.resultHandle?.Invoke(socket.ReceiveFrameString());
                }
            }
        });


    }

    public void SendString(string cmd, Action<string> handle = null)
    {
        if (handle == null)
            handle = s => { };

        lock (request)
        {
            request.Enqueue(new Request_s2c { request = cmd, resultHandle = handle });
        }
    }
}
