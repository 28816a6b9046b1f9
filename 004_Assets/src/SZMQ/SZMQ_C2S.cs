/*
 * Reply socket bound on local port 5773. StartServer's background loop receives each request frame
 * and answers it with exactly one frame before receiving again, as request-reply sockets require.
 * HandleMsg offers the text to the handlers in order, and the first that accepts it supplies the
 * reply. If none accepts, the text is echoed back with an "s2c-rev:" prefix.
 */
using NetMQ;
using NetMQ.Sockets;
using System.Collections.Generic;
using System.Threading.Tasks;

public class SZMQ_C2S
{
    private ResponseSocket socket;
    private List<IStringHandlerMQ> handlers;
    public SZMQ_C2S()
    {
        socket=new ResponseSocket(@"@tcp://localhost:5773");
        handlers=new List<IStringHandlerMQ>();
    }

    public void StartServer()
    {
        Task.Run(() =>
        {

            using (socket)
            {
                while (true)
                {
                    var msg = socket.ReceiveFrameString();
                    socket.SendFrame(HandleMsg(msg));
                }
            }
        });
    }

    private string HandleMsg(string msg)
    {
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i].Handle(msg, out var result))
            {
                return result;
            }
        }
        return "s2c-rev:" + msg;
    }

    internal void Unreg(IStringHandlerMQ handle)
    {
        if (handlers.Contains(handle))
        {
            handlers.Remove(handle);
        }
    }
}
