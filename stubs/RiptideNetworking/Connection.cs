// Working replacement of RiptideNetworking (v1 API): one TCP connection, internal to the replacement.
// Frames are [int32 length][kind][ushort id][data]; a background thread only reads them into a queue.
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace RiptideNetworking
{
    internal class Connection
    {
        // kinds on the wire, then kinds made locally
        internal const byte UserMessage = 0, Welcome = 1, ClientLeft = 2, Refused = 3, Accepted = 100, Closed = 101, ConnectFailed = 102;

        internal ushort Id;
        internal volatile bool Closing;
        Socket socket;
        readonly ConcurrentQueue<(Connection, byte, byte[])> queue;

        internal Connection(ConcurrentQueue<(Connection, byte, byte[])> queue, Socket socket = null)
        {
            this.queue = queue;
            if ((this.socket = socket) != null) socket.NoDelay = true;
        }

        internal void Enqueue(byte kind, byte[] frame = null) { if (!Closing) queue.Enqueue((this, kind, frame)); }

        internal void StartReading(bool accepted)
        {
            if (accepted) Enqueue(Accepted);
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        internal void StartConnecting(string host, int port) => new Thread(() =>
        {
            Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            lock (this) { if (Closing) { s.Close(); return; } socket = s; }
            try { if (!s.ConnectAsync(host, port).Wait(5000)) throw new TimeoutException(); }
            catch (Exception e)
            {
                if (!Closing) Console.WriteLine($"Riptide client: can't connect to {host}:{port}: {e.GetBaseException().Message}");
                Enqueue(ConnectFailed);
                s.Close();
                return;
            }
            ReadLoop();
        }) { IsBackground = true }.Start();

        void ReadLoop()
        {
            try
            {
                byte[] head = new byte[4];
                while (ReadAll(head))
                {
                    int length = BitConverter.ToInt32(head);
                    if (length < 3 || length > 1 << 20) break; // not our protocol
                    byte[] frame = new byte[length];
                    if (!ReadAll(frame)) break;
                    Enqueue(frame[0], frame);
                }
            }
            catch (Exception) { }
            Enqueue(Closed);
            socket.Close();
        }

        bool ReadAll(byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
                if ((n = socket.Receive(buffer, got, buffer.Length - got, SocketFlags.None)) == 0) return false;
            return true;
        }

        internal void Send(byte[] frame)
        {
            lock (this)
                try { if (!Closing && socket != null && socket.Connected) for (int sent = 0; sent < frame.Length;) sent += socket.Send(frame, sent, frame.Length - sent, SocketFlags.None); }
                catch (Exception) { } // the reader sees the broken connection
        }

        /// <summary>Closes from this side: what was sent still arrives; the socket is freed at the peer's FIN or within 2 s.</summary>
        internal void Close()
        {
            Socket s;
            lock (this) { if (Closing) return; Closing = true; s = socket; }
            if (s == null) return;
            if (!s.Connected) { s.Close(); return; }
            try { s.Shutdown(SocketShutdown.Send); } catch (Exception) { }
            Task.Delay(2000).ContinueWith(_ => s.Close());
        }
    }
}
