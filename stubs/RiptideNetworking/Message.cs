// Working replacement of RiptideNetworking (v1 API): MessageSendMode, Message, MessageHandlerAttribute.
// Written for this project from what its callers need.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace RiptideNetworking
{
    public enum MessageSendMode { unreliable, reliable }

    /// <summary>An id and values read back in the order they were added.</summary>
    public class Message
    {
        internal ushort id;
        byte[] data = new byte[32];
        int writePos, readPos;

        // both modes travel on one reliable stream, so the attempt count is not used
        public static Message Create(MessageSendMode sendMode, ushort id, int maxSendAttempts = 15) => new Message { id = id };

        internal static Message FromFrame(byte[] frame)
        {
            byte[] data = frame[3..];
            return new Message { id = BitConverter.ToUInt16(frame, 1), data = data, writePos = data.Length };
        }

        internal byte[] ToFrame(byte kind) // [int32 length][kind][ushort id][data]
        {
            byte[] f = new byte[7 + writePos];
            BitConverter.TryWriteBytes(f.AsSpan(0), 3 + writePos);
            f[4] = kind;
            BitConverter.TryWriteBytes(f.AsSpan(5), id);
            Array.Copy(data, 0, f, 7, writePos);
            return f;
        }

        Span<byte> Put(int n)
        {
            // The buffer grows with no size limit, unlike Riptide's messages, which have a fixed
            // maximum size and throw when an add goes past it.
            if (writePos + n > data.Length) Array.Resize(ref data, Math.Max(data.Length * 2, writePos + n));
            writePos += n;
            return data.AsSpan(writePos - n, n);
        }

        ReadOnlySpan<byte> Take(int n)
        {
            if (n < 0 || readPos + n > writePos)
                throw new InvalidOperationException($"Message {id}: read past its end");
            readPos += n;
            return data.AsSpan(readPos - n, n);
        }

        public Message Add(float value) { BitConverter.TryWriteBytes(Put(4), value); return this; }
        public Message Add(int value) { BitConverter.TryWriteBytes(Put(4), value); return this; }
        public Message Add(ushort value) { BitConverter.TryWriteBytes(Put(2), value); return this; }
        public Message Add(ulong value) { BitConverter.TryWriteBytes(Put(8), value); return this; }
        public Message Add(bool value) { Put(1)[0] = (byte)(value ? 1 : 0); return this; }
        public Message Add(string value)
        {
            byte[] b = Encoding.UTF8.GetBytes(value ?? "");
            Add(b.Length);
            b.CopyTo(Put(b.Length));
            return this;
        }

        public float GetFloat() => BitConverter.ToSingle(Take(4));
        public int GetInt() => BitConverter.ToInt32(Take(4));
        public ushort GetUShort() => BitConverter.ToUInt16(Take(2));
        public ulong GetULong() => BitConverter.ToUInt64(Take(8));
        public bool GetBool() => Take(1)[0] != 0;
        public string GetString() => Encoding.UTF8.GetString(Take(GetInt()));
    }

    /// <summary>Marks a static handler: (Message) on clients, (ushort fromClientId, Message) on the server.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MessageHandlerAttribute : Attribute
    {
        public ushort MessageId { get; }
        public MessageHandlerAttribute(ushort messageId) { MessageId = messageId; }
    }

    internal static class Handlers
    {
        /// <summary>One side's handlers (T: Action&lt;Message&gt; or Action&lt;ushort, Message&gt;) in the loaded assemblies.</summary>
        internal static Dictionary<ushort, T> Find<T>() where T : Delegate
        {
            var found = new Dictionary<ushort, T>();
            Assembly me = typeof(Message).Assembly;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {   // only assemblies that can use the attribute, i.e. reference this one
                    if (asm != me && !Array.Exists(asm.GetReferencedAssemblies(), r => r.Name == me.GetName().Name)) continue;
                    types = asm.GetTypes();
                }
                catch (Exception) { continue; } // types that can't load
                foreach (Type type in types)
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<MessageHandlerAttribute>();
                        if (a == null) continue;
                        Type[] p = Array.ConvertAll(m.GetParameters(), x => x.ParameterType);
                        bool client = p.Length == 1 && p[0] == typeof(Message);
                        bool server = p.Length == 2 && p[0] == typeof(ushort) && p[1] == typeof(Message);
                        string name = type.FullName + "." + m.Name;
                        if (!m.IsStatic || m.ReturnType != typeof(void) || !(client || server))
                            throw new InvalidOperationException($"[MessageHandler] {name}: not static void (Message) nor static void (ushort, Message)");
                        if (client != (typeof(T) == typeof(Action<Message>))) continue;
                        if (found.TryGetValue(a.MessageId, out T other))
                            throw new InvalidOperationException($"[MessageHandler] two {(client ? "client" : "server")} handlers for id {a.MessageId}: {name} and {other.Method.DeclaringType.FullName}.{other.Method.Name}");
                        found[a.MessageId] = (T)m.CreateDelegate(typeof(T));
                    }
            }
            return found;
        }
    }
}
