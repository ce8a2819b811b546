// Stand-in for the engine's WebSocket wrapper. Messages are queued as they arrive and read one a
// call. It hands on to the framework's ClientWebSocket: websocket-sharp's client, referenced for
// the namespaces that the scripts import, calls Delegate.BeginInvoke when a server speaks right
// after the handshake (this game's server does, on join), which .NET does not support.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket
{
    readonly Uri url;
    readonly ClientWebSocket socket = new ClientWebSocket();
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    readonly object sending = new object();
    volatile bool closing;
    volatile string error;

    public WebSocket(Uri url)
    {
        this.url = url;
    }

    /// <summary>Set when the connection fails or the server closes it, not on Close.</summary>
    public string Error => error;

    void Fail(string message)
    {
        if (!closing && error == null) error = message;
    }

    /// <summary>Yields until the connection is open or has failed.</summary>
    public IEnumerator Connect()
    {
        Task connecting = socket.ConnectAsync(url, CancellationToken.None);
        while (!connecting.IsCompleted) yield return 0;
        if (connecting.IsFaulted) Fail(connecting.Exception.GetBaseException().Message);
        else Task.Run(Receive);
    }

    async Task Receive()
    {
        var buffer = new byte[4096];
        var message = new MemoryStream();
        try {
            while (true) {
                WebSocketReceiveResult part = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (part.MessageType == WebSocketMessageType.Close) {
                    Fail("closed by the server");
                    return;
                }
                message.Write(buffer, 0, part.Count);
                if (part.EndOfMessage) {
                    received.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
        } catch (Exception e) {
            Fail(e.Message);
        }
    }

    public void SendString(string message)
    {
        lock (sending) {
            if (socket.State != WebSocketState.Open) return;
            try {
                socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            } catch (Exception e) {
                Fail(e.Message);
            }
        }
    }

    /// <summary>The next message received, or null.</summary>
    public string RecvString() => received.TryDequeue(out string message) ? message : null;

    public void Close()
    {
        closing = true;
        if (socket.State == WebSocketState.Open) socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
    }
}
