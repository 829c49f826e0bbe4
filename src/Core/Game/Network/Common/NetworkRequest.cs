/*
 * Gives each request a process-wide id at construction, from a counter starting at 0, plus a name.
 * Subclasses supply the payload, and GetPayloadType reports its declared type so it can be
 * serialized.
 */
using System;

namespace Core.Game.Network.Common
{
    public static class NetworkRequestIdGenerator
    {
        private static int globalId;

        public static int NextId()
        {
            return globalId++;
        }
    }

    public abstract class NetworkRequest<P> where P : INetworkPayload
    {
        public readonly int id;
        public String Name { get; private set; }
        public String session;

        public NetworkRequest(String name)
        {
            id = NetworkRequestIdGenerator.NextId();
            Name = name;
        }

        public Type GetPayloadType()
        {
            return typeof(P);
        }

        public abstract P GetPayload();
    }
}
