// Stand-in for GameDevWare.Serialization's Endianness: the byte order the callers name for MsgPackReader.
// MessagePack itself is big-endian by its specification, so the value changes nothing.
namespace GameDevWare.Serialization.MessagePack
{
    public enum Endianness
    {
        BigEndian
    }
}
