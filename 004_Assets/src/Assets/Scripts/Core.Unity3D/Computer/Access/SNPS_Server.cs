/*
 * Write side of a named pipe, plus a chain of string handlers. The constructor blocks until a
 * client connects, then registers the log writer ahead of the host-state reader. HandleCmd offers
 * a line to each handler in that order until one returns true. SendString stacks outgoing text
 * under a lock, and StartServer's background loop polls the stack about every 20 ms, also pausing
 * 20 ms between messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

public class SNPS_Server: IServiceServer
{
    List<IStringHandler> handlers;
    NamedPipeServerStream server;
    Stack<string> cmdStack;
    public SNPS_Server(string pipeName)
    {
        cmdStack=new Stack<string>();
        server=new NamedPipeServerStream(pipeName,PipeDirection.Out);
        server.WaitForConnection();
        handlers=new List<IStringHandler>();

        handlers.Add(new CmdH_LogWriter("log_client.txt"));
        handlers.Add(new ApplicationStateReader());
    }
    public void HandleCmd(string cmd)
    {
        if(cmd==null)
        {
            return;
        }
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i].HandleString(cmd))
            {
                return;
            }
        }
    }

    public void SendString(string info)
    {
        lock (cmdStack)
        {
            cmdStack.Push(info);
        }
    }

    public void Remove(IStringHandler handle)
    {
        if (handlers.Contains(handle))
        {
            handlers.Remove(handle);
        }
    }

    public void StartServer()
    {
        Task.Run(() =>
        {
            using (StreamWriter sw=new StreamWriter(server) { AutoFlush =true })
            {
                while (true)
                {
                    string[] msgs = null;
                    lock (cmdStack)
                    {
                        if (cmdStack.Count > 0)
                        {
                            // Stack.ToArray lists the newest item first, so the loop below walks
                            // backwards to send the oldest first. Pushes A, B, C give [C, B, A],
                            // which is written as A, B, C.
                            msgs = cmdStack.ToArray();
                            cmdStack.Clear();
                        }
                    }
                    if (msgs != null)
                    {
                        for (int i = msgs.Length - 1; i >= 0; i--)
                        {
                            sw.WriteLine(msgs[i]);
                            Thread.Sleep(20);
                        }
                    }

                    Thread.Sleep(20);

                }
            }
        });
    }
}
