// Stand-in for UNET's ready-made messages (UnityEngine.Networking.NetworkSystem): StringMessage and
// IntegerMessage.
namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;

        public StringMessage() { }
        public StringMessage(string v) { value = v; }

        public override void Deserialize(NetworkReader reader) { value = reader.ReadString(); }
        public override void Serialize(NetworkWriter writer) { writer.Write(value); }
    }

    public class IntegerMessage : MessageBase
    {
        public int value;

        public IntegerMessage() { }
        public IntegerMessage(int v) { value = v; }

        public override void Deserialize(NetworkReader reader) { value = reader.ReadInt32(); }
        public override void Serialize(NetworkWriter writer) { writer.Write(value); }
    }
}
