/*
 * Relays arena server tick responses to OnTick subscribers. Start injects the server first and
 * only then registers this object for "tickResponse" messages. Each message is wrapped in TickData
 * and passed on with the server timestamp. OnDestroy unregisters and swaps in an empty handler, so
 * subscribers are no longer called after this object is destroyed.
 */
using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena.Handlers;
using Scripts.Common.Data;
using Scripts.Common;
using UnityEngine;
using System;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle {
    public class ArenaTicksScanner : MonoBehaviour, IArenaTicksScanner, global::Core.Game.Network.Handlers.IHandler
    {
        [Inject("ArenaServer")]
        private INetworkManager arenaServer;


        public event Action<long, ITickData> OnTick = new Action<long, ITickData>((long a, ITickData b) => { });


        void Start()
        {
            MonoInjectionExtension.Inject(this);
            this.arenaServer.ResponseHandler.AddResponseHandler("tickResponse", this);
        }

        public void Handle(string session, long timestamp, global::Core.Game.Network.Common.INetworkPayload payload)
        {
            // A payload of any other type throws InvalidCastException here; GetPayloadType names
            // this same type.
            TickResponsePayload tickPayload = (TickResponsePayload)payload;
            ITickData tdata = new TickData(tickPayload);

            this.OnTick(timestamp, tdata);
        }

        public Type GetPayloadType()
        {
            return typeof(TickResponsePayload);
        }


        private void OnDestroy()
        {
            this.arenaServer.ResponseHandler.RemoveResponseHandler("tickResponse", this);
            this.OnTick = new Action<long, ITickData>((long a, ITickData b) => { });
        }



    }
}
