// Plain stand-in for Grasshopper: the GH_IO serialization interfaces and one in-memory chunk.
namespace GH_IO.Serialization
{
    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface GH_IWriter
    {
        void SetByteArray(string itemName, byte[] data);
    }

    public interface GH_IReader
    {
        bool ItemExists(string itemName);
        byte[] GetByteArray(string itemName);
    }

    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, byte[]> items = new Dictionary<string, byte[]>();

        public void SetByteArray(string itemName, byte[] data) => items[itemName] = data;
        public bool ItemExists(string itemName) => items.ContainsKey(itemName);
        public byte[] GetByteArray(string itemName) =>
            items.TryGetValue(itemName, out var data) ? data : throw new KeyNotFoundException("No item named " + itemName);
    }
}
