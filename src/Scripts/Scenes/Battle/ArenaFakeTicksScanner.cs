/*
 * Emits a locally built tick to OnTick subscribers about every half second of fixed-step time,
 * using the same event shape as the networked scanner. Each tick holds the same two main_building
 * entities, owned by "1" and "2" and placed at fixed positions. The first event argument is a
 * counter starting at 0, not a server timestamp.
 */
using Adic;
using Core.Game.Network;
using Scripts.Common.Data;
using Scripts.Common;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Scripts.Scenes.Battle {


    public class ArenaFakeTicksScanner : MonoBehaviour, IArenaTicksScanner
    {
        [Inject("ArenaServer")]
        private INetworkManager arenaServer;


        private float timer;

        private long tickIndex;
        /// <summary>
        /// Starts with an empty handler so raising the event never needs a null check; OnDestroy
        /// resets it the same way to drop subscribers.
        /// </summary>
        public event Action<long, ITickData> OnTick = new Action<long, ITickData>((long a, ITickData b) => { });


        void Start()
        {
            MonoInjectionExtension.Inject(this);
        }


        private void FixedUpdate()
        {
            this.timer += Time.deltaTime;
            if (this.timer > 0.5f)
            {
                ITickData tk = CreateNowTickState();
                OnTick(tickIndex, tk);
                // Resetting to 0 rather than subtracting 0.5 drops any overshoot, so ticks are at
                // least 0.5 s apart.
                this.timer = 0;
                tickIndex++;
            }
        }

        private ITickData CreateNowTickState()
        {
            List<IServerEntity> serverEnts = new List<IServerEntity>();
            IServerEntity ent;
            
            ent = new BaseServerEntity("main_building", "1", "1", new Vector2(0, -3.1f));
            serverEnts.Add(ent);
            ent = new BaseServerEntity("main_building", "2", "2", new Vector2(0, 3.6f));
            serverEnts.Add(ent);
            return new TickData(serverEnts.ToArray(),null);
        }

        
    


    private void OnDestroy()
        {
            this.OnTick = new Action<long, ITickData>((long a, ITickData b) => { });

        }



    }
}
