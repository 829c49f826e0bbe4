// Stand-in for GameDevWare.Serialization's IndexedDictionary: an insertion-ordered dictionary; MsgPackReader
// gives every untyped MessagePack map as an IndexedDictionary<string, object>.
using System.Collections.Generic;

namespace GameDevWare.Serialization
{
    public class IndexedDictionary<TKey, TValue> : OrderedDictionary<TKey, TValue>
    {
    }
}
