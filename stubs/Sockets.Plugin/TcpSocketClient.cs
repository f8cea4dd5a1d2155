// Stand-in for rda.SocketsForPCL's Sockets.Plugin.TcpSocketClient: the members Payment/Terminal.cs calls, done
// for real over System.Net.Sockets (one TCP connection; both streams are its NetworkStream).
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
    public class TcpSocketClient : IDisposable
    {
        readonly TcpClient client = new TcpClient();
        NetworkStream stream;

        public Stream ReadStream => stream;

        public Stream WriteStream => stream;

        public async Task ConnectAsync(string address, int port)
        {
            await client.ConnectAsync(address, port).ConfigureAwait(false);
            stream = client.GetStream();
        }

        public Task DisconnectAsync()
        {
            stream?.Dispose();
            client.Close();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            stream?.Dispose();
            client.Dispose();
        }
    }
}
