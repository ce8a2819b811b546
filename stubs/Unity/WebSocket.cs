// Stand-in for the engine's WebSocket wrapper, handing on to websocket-sharp. Messages are
// queued as they arrive and read one a call.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using WebSocketSharp;

public class WebSocket
{
    readonly WebSocketSharp.WebSocket socket;
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    volatile bool closing;
    volatile string error;

    public WebSocket(Uri url)
    {
        socket = new WebSocketSharp.WebSocket(url.ToString());
        socket.Log.Output = (data, file) => { };
        socket.OnMessage += (sender, e) => received.Enqueue(e.Data);
        socket.OnError += (sender, e) => Fail(e.Message);
        socket.OnClose += (sender, e) => Fail("closed (" + e.Code + ")");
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
        Task.Run(socket.Connect);
        while (socket.ReadyState == WebSocketState.Connecting && error == null) yield return 0;
    }

    public void SendString(string message)
    {
        if (socket.ReadyState == WebSocketState.Open) socket.Send(message);
    }

    /// <summary>The next message received, or null.</summary>
    public string RecvString() => received.TryDequeue(out string message) ? message : null;

    public void Close()
    {
        closing = true;
        Task.Run(() => socket.Close());
    }
}
