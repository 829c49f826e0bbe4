// Stand-in for GameDevWare.Serialization's SerializationContext: the callers only create one and hand it
// to MsgPackReader/MsgPackWriter; this stand-in keeps no settings.
namespace GameDevWare.Serialization
{
    public class SerializationContext
    {
    }
}
