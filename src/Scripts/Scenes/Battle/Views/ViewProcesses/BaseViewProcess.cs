/*
 * Base component for an entity's server-driven process. UpdateInit reads id and processType from
 * the parameter dictionary and finds the BaseEntityView on the same GameObject. It caches that
 * view's My flag for subclasses. It must run before subclasses use entityView or My.
 */
using System.Collections.Generic;
using Core.Game.Network.Arena;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views.ViewProcesses {
    public class BaseViewProcess : MonoBehaviour, IViewProcess {
        public string Id {
            get { return id; }
        }

        public string Type {
            get { return _type; }
        }

        [SerializeField] private string id;
        [SerializeField] private string _type;
        protected IEntityView entityView;
        protected bool My;

        public virtual void UpdateProcess(long timestamp, Dictionary<string, object> prms) {
        }

        public virtual void UpdateInit(ActorDto ent, Dictionary<string, object> prms) {
            // Missing keys throw here, and the component must share its GameObject with a
            // BaseEntityView or the next lines fail.
            id = prms["id"].ToString();
            _type = prms["processType"].ToString();
            entityView = GetComponent<BaseEntityView>();
            My = entityView.My;
        }

        protected virtual void OnDestroy() { }
    }
}
