/*
 * A visual process on an entity view, keyed by Id and Type: UpdateInit takes the actor and the
 * starting parameters, and UpdateProcess takes each later timestamp's parameters.
 */
using Core.Game.Network.Arena;
using System.Collections.Generic;

namespace Scripts.Scenes.Battle.Views.ViewProcesses {
    public interface IViewProcess {
        string Id { get; }
        string Type { get; }

        void UpdateInit(ActorDto ent, Dictionary<string, object> prms);
        void UpdateProcess(long timestamp, Dictionary<string, object> prms);
    }

    
}
