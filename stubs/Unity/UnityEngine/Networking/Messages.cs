// Stand-in for UNET's (UnityEngine.Networking) message types: MessageBase, NetworkMessage, the
// handler delegate, NetworkWriter/NetworkReader (a message is written to bytes when it is sent and
// read back into a new object on arrival, so what arrives is a copy, as over a network),
// ConnectionConfig and QosType. Without UNET's code generator, a MessageBase subclass sends what
// its own Serialize writes.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader) { }
        public virtual void Serialize(NetworkWriter writer) { }
    }

    /// <summary>A message as a handler receives it: its id, the connection it came on and its bytes.</summary>
    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }

        /// <summary>A null string is sent as an empty one, as UNET does.</summary>
        public void Write(string value) { writer.Write(value ?? ""); }
        public void Write(int value) { writer.Write(value); }
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

        public string ReadString() { return reader.ReadString(); }
        public int ReadInt32() { return reader.ReadInt32(); }
    }

    public enum QosType { ReliableFragmented = 4 }

    /// <summary>The channels of a connection. In process every channel is reliable and in order.</summary>
    public class ConnectionConfig
    {
        readonly List<QosType> channels = new List<QosType>();

        /// <summary>Adds a channel and returns its id (0 for the first).</summary>
        public byte AddChannel(QosType value)
        {
            channels.Add(value);
            return (byte)(channels.Count - 1);
        }

        internal int ChannelCount { get { return channels.Count; } }
    }
}
