// Working replacement of RiptideNetworking (v1 API): Client.
// Connects over TCP in the background; events and handlers run only inside Tick.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;

namespace RiptideNetworking
{
    public class Client
    {
        /// <summary>The id the server gave (kept after a disconnection until the next connection).</summary>
        public ushort Id { get; private set; }
        public bool IsConnected { get; private set; }
        public event EventHandler Connected;
        public event EventHandler ConnectionFailed;
        public event EventHandler Disconnected;
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnected;

        readonly ConcurrentQueue<(Connection, byte, byte[])> queue = new ConcurrentQueue<(Connection, byte, byte[])>();
        Dictionary<ushort, Action<Message>> handlers;
        Connection conn;

        /// <summary>Starts connecting to "host:port"; false if the address can't be parsed. Connected or ConnectionFailed follows in a Tick.</summary>
        public bool Connect(string hostAddress)
        {
            int colon = hostAddress == null ? -1 : hostAddress.LastIndexOf(':');
            if (colon <= 0 || !ushort.TryParse(hostAddress.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out ushort port) || port == 0)
            {
                Console.WriteLine($"Riptide client: can't parse address '{hostAddress}' (want host:port)");
                return false;
            }
            handlers = Handlers.Find<Action<Message>>();
            Disconnect();
            conn = new Connection(queue);
            conn.StartConnecting(hostAddress.Substring(0, colon).Trim().Trim('[', ']'), port);
            return true;
        }

        public void Tick()
        {
            while (conn != null && queue.TryDequeue(out var item))
            {
                var (from, kind, frame) = item;
                if (from != conn) continue; // left over from an earlier connection
                if (kind == Connection.Welcome)
                {
                    Id = BitConverter.ToUInt16(frame, 1);
                    IsConnected = true;
                    Console.WriteLine($"Riptide client: connected as client {Id}");
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                else if (kind == Connection.UserMessage)
                {
                    Message message = Message.FromFrame(frame);
                    if (handlers.TryGetValue(message.id, out var handler)) handler(message);
                    else Console.WriteLine($"Riptide client: No handler for message id {message.id}, dropped");
                }
                else if (kind == Connection.ClientLeft)
                    ClientDisconnected?.Invoke(this, new ClientDisconnectedEventArgs(BitConverter.ToUInt16(frame, 1)));
                else if (kind == Connection.Refused || kind == Connection.ConnectFailed || kind == Connection.Closed)
                {
                    bool wasConnected = IsConnected;
                    if (kind != Connection.ConnectFailed) Console.WriteLine(kind == Connection.Refused ? "Riptide client: the server is full" : "Riptide client: connection closed by the server");
                    Disconnect();
                    (wasConnected ? Disconnected : ConnectionFailed)?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Send(Message message)
        {
            if (IsConnected) conn.Send(message.ToFrame(Connection.UserMessage));
            else Console.WriteLine($"Riptide client: not connected, message id {message.id} dropped");
        }

        /// <summary>Closes the connection (what was sent still arrives); raises nothing.</summary>
        public void Disconnect()
        {
            if (conn == null) return;
            conn.Close();
            conn = null;
            IsConnected = false;
            queue.Clear();
        }
    }
}
