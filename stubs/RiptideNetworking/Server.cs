// Working replacement of RiptideNetworking (v1 API): Server, ServerClient and the event args.
// Listens on TCP; connections, messages and departures are handled only inside Tick.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RiptideNetworking
{
    public class ServerClient { public ushort Id { get; } public ServerClient(ushort id) { Id = id; } }

    public class ServerClientConnectedEventArgs : EventArgs
    { public ServerClient Client { get; } public ServerClientConnectedEventArgs(ServerClient client) { Client = client; } }

    public class ClientDisconnectedEventArgs : EventArgs
    { public ushort Id { get; } public ClientDisconnectedEventArgs(ushort id) { Id = id; } }

    public class Server
    {
        public bool IsRunning { get; private set; }
        public event EventHandler<ServerClientConnectedEventArgs> ClientConnected;
        public event EventHandler<ClientDisconnectedEventArgs> ClientDisconnected;

        readonly SortedDictionary<ushort, Connection> clients = new SortedDictionary<ushort, Connection>();
        Dictionary<ushort, Action<ushort, Message>> handlers;
        ConcurrentQueue<(Connection, byte, byte[])> queue;
        Socket listener;
        Thread acceptThread;
        ushort maxClients;

        /// <summary>Throws if the port is taken or a server handler is wrong.</summary>
        public void Start(ushort port, ushort maxClientCount)
        {
            Stop();
            handlers = Handlers.Find<Action<ushort, Message>>();
            var q = queue = new ConcurrentQueue<(Connection, byte, byte[])>();
            // Dual mode (IPv6 + IPv4). .NET sets SO_REUSEADDR at Bind on Unix, so the port is free again at once after Stop;
            // its ReuseAddress option would add SO_REUSEPORT (two servers on one port), so it is not set.
            Socket l = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try { l.Bind(new IPEndPoint(l.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, port)); l.Listen(16); }
            catch (Exception) { l.Close(); throw; }
            listener = l;
            maxClients = maxClientCount;
            IsRunning = true;
            acceptThread = new Thread(() =>
            {
                try { while (true) new Connection(q, l.Accept()).StartReading(accepted: true); }
                catch (Exception) { } // listener closed
            }) { IsBackground = true };
            acceptThread.Start();
            // Log lines go straight to the console, while Riptide's go through RiptideLogger and
            // appear only once it has been initialised.
            Console.WriteLine($"Riptide server: started on port {port}");
        }

        /// <summary>
        /// Unlike Riptide, Tick sends no heartbeats and times no client out: a client leaves only
        /// when its connection reports Closed, or through DisconnectClient.
        /// </summary>
        public void Tick()
        {
            var q = queue;
            while (IsRunning && q == queue && q.TryDequeue(out var item))
            {
                var (conn, kind, frame) = item;
                if (conn.Closing) continue;
                if (kind == Connection.Accepted)
                {
                    if (clients.Count >= maxClients)
                    {
                        Console.WriteLine($"Riptide server: full ({maxClients} clients), connection refused");
                        conn.Send(Message.Create(MessageSendMode.reliable, 0).ToFrame(Connection.Refused));
                        conn.Close();
                        continue;
                    }
                    ushort id = 1;
                    while (clients.ContainsKey(id)) id++;
                    clients[conn.Id = id] = conn;
                    conn.Send(Message.Create(MessageSendMode.reliable, id).ToFrame(Connection.Welcome));
                    Console.WriteLine($"Riptide server: client {id} connected");
                    ClientConnected?.Invoke(this, new ServerClientConnectedEventArgs(new ServerClient(id)));
                }
                else if (kind == Connection.UserMessage && conn.Id != 0)
                {
                    Message message = Message.FromFrame(frame);
                    if (handlers.TryGetValue(message.id, out var handler)) handler(conn.Id, message);
                    else Console.WriteLine($"Riptide server: No handler for message id {message.id} (from client {conn.Id}), dropped");
                }
                else if (kind == Connection.Closed && conn.Id != 0)
                    Remove(conn.Id, "disconnected");
            }
        }

        public void Send(Message message, ushort toClientId)
        {
            if (clients.TryGetValue(toClientId, out var c)) c.Send(message.ToFrame(Connection.UserMessage));
            else Console.WriteLine($"Riptide server: no client {toClientId}, message id {message.id} dropped");
        }

        public void SendToAll(Message message) => SendToAll(message.ToFrame(Connection.UserMessage), 0);

        public void SendToAll(Message message, ushort exceptToClientId) => SendToAll(message.ToFrame(Connection.UserMessage), exceptToClientId);

        void SendToAll(byte[] frame, ushort except)
        {
            foreach (var c in clients.Values) if (c.Id != except) c.Send(frame);
        }

        /// <summary>Closes that connection, tells the others, and raises ClientDisconnected at once.</summary>
        public void DisconnectClient(ushort id)
        {
            if (clients.ContainsKey(id)) Remove(id, "disconnected by the server");
        }

        void Remove(ushort id, string why)
        {
            clients[id].Close();
            clients.Remove(id);
            Console.WriteLine($"Riptide server: client {id} {why}");
            SendToAll(Message.Create(MessageSendMode.reliable, id).ToFrame(Connection.ClientLeft), id);
            ClientDisconnected?.Invoke(this, new ClientDisconnectedEventArgs(id));
        }

        /// <summary>Frees the port and closes every connection (what was sent still arrives); raises nothing.</summary>
        public void Stop()
        {
            if (!IsRunning) return;
            IsRunning = false;
            listener.Close();
            acceptThread.Join(1000);
            foreach (var c in clients.Values) c.Close();
            clients.Clear();
            while (queue.TryDequeue(out var item)) item.Item1.Close();
            Console.WriteLine("Riptide server: stopped");
        }
    }
}
