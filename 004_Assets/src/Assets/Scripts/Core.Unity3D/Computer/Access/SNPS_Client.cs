/*
 * Reads from a local named pipe. The constructor blocks until the pipe connects. StartClient then
 * reads lines on a background task and passes each one to the callback set through OnRevCmd,
 * stopping when the stream ends.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using UnityEngine;

public class SNPS_Client : IServiceClient
{
    public System.Action<string> OnRevCmd { set { OnRevClient = value; } }
    private System.Action<string> OnRevClient;
    public NamedPipeClientStream client;
    public SNPS_Client(string pipeName)
    {
        client=new NamedPipeClientStream(".", pipeName, PipeDirection.In);
        client.Connect();
    }
    public void StartClient()
    {
        Task.Run(() =>
        {
            using (StreamReader sr=new StreamReader(client))
            {
                while (true)
                {
                    var cmd = sr.ReadLine();
                    if (cmd == null) break;
                    OnRevClient?.Invoke(cmd);
                }
            }

        });

    }
}
