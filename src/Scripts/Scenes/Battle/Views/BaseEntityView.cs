/*
 * Base view for one arena actor. FirstUpdate must come first: it injects dependencies, records the
 * actor, its id and typeId, decides ownership and sets up the life bar. Each UpdateView then keeps
 * the child process components in step with the actor's process list, refreshes the life bar and,
 * for the player's own actors, reveals a fog circle around its cell. Subclasses hook in through
 * the virtual methods, and OnPress and OnDestroy raise OnClick and OnDestroyMe.
 */
using System;
using System.Collections.Generic;
using Adic;
using Core.Game.Network.Arena;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views
{
    public class BaseEntityView : MonoBehaviour, IEntityView
    {
        /// <summary>
        /// Both events start with an empty delegate, so raising them needs no null check when
        /// nobody subscribed.
        /// </summary>
        public event Action<IEntityView, ActorDto> OnClick = delegate(IEntityView arg1, ActorDto arg2)
        {
        };

        public event Action<IEntityView> OnDestroyMe = delegate(IEntityView obj)
        {
        };

        #region Inject
        [Adic.Inject]
        protected IBattleViewFactory battleViewFactory;

        [Adic.Inject]
        protected IFogOfWarSystem fogOfWarSystem;

        [Adic.Inject]
        protected IGameData gameData;

        [Adic.Inject]
        protected IGameField gameField;

        [Adic.Inject]
        protected IPlayerData playerData;
        #endregion

        /// <summary>
        /// Player data passed to FirstUpdate and used by OnDestroy, while ownership in FirstUpdate
        /// is decided against the injected playerData.
        /// </summary>
        protected IPlayerData pd;

        [SerializeField]
        protected int id;

        [SerializeField]
        protected long typeId;

        [SerializeField]
        protected bool visible;

        [SerializeField]
        protected bool my;

        /// <summary>
        /// Set only in FirstUpdate; UpdateView does not replace it, so new processes receive the
        /// first actor in UpdateInit.
        /// </summary>
        protected ActorDto entity;

        protected LifeViewController lifeView;

        protected GameObject fowPlane;

        /// <summary>
        /// Attached process components keyed by the string form of each process's "id" value.
        /// </summary>
        Dictionary<string, IViewProcess> viewProcesses = new Dictionary<string, IViewProcess>();

        #region IEntityView
        public int Id
        {
            get
            {
                return id;
            }
        }

        public long TypeId
        {
            get
            {
                return typeId;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
        }

        public bool My
        {
            get
            {
                return my;
            }
        }

        public virtual bool BuildingNow
        {
            get
            {
                return false;
            }
        }

        public ActorDto Entity
        {
            get
            {
                return entity;
            }
        }

        public virtual void UpdateView(long timestamp, ActorDto ent)
        {
            // battleViewFactory is filled only by Inject, called from FirstUpdate or Start; until
            // then updates are skipped.
            if (battleViewFactory == null)
            {
                return;
            }

            UpdateProcesses(timestamp, ent.processes);

            lifeView.UpdateNow(ent);

            if (my)
            {
                // The world position is converted to a server cell, which becomes the centre of
                // the revealed fog circle.
                Vector2Int cellPos = CommonHelper.PositionClientToServer(transform.position.x, transform.position.y, false, false);
                fogOfWarSystem.ShowCircle(cellPos, Constants.SHADOW_CELLS_RADIUS);
            }
        }

        public virtual void FirstUpdate(IPlayerData pd, ActorDto ent)
        {
            this.Inject();
            this.pd = pd;

            entity = ent;
            id = ent.id;
            typeId = ent.typeId.GetValueOrDefault();

            // Ownership is fixed here by comparing ownerId with this player's ArenaMeID.
            my = ent.ownerId == playerData.ArenaMeID;

            lifeView = gameObject.GetComponentInChildren<LifeViewController>();

            lifeView.Setup(ent.life);

            SetVisible(flag: true);
        }

        protected virtual void SetVisible(bool flag)
        {
            visible = flag;
            lifeView.gameObject.SetActive(flag);
        }

        protected virtual void OnInitProcess(IViewProcess process)
        {
        }

        protected virtual void OnDestroyProcess(IViewProcess process)
        {
        }
        #endregion

        protected void SetOnClickNow(ActorDto act)
        {
            OnClick(this, act);
        }

        /// <summary>
        /// Three passes over the process list: ids no longer present are destroyed, new ids are
        /// attached, then every listed id is updated. With current keys "1" and "2" and incoming
        /// ids "2" and "3", "1" is removed, "3" attached, and both "2" and "3" updated, so a new
        /// process gets UpdateInit and UpdateProcess in the same call. Null entries are skipped;
        /// every other entry needs an "id" key or the indexer throws KeyNotFoundException.
        /// </summary>
        protected void UpdateProcesses(long timestamp, List<Dictionary<string, object>> listProcesses)
        {
            // Keys are collected first because removing from a dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> removedListProcesses = new List<string>();

            #region По факту того, какие процессы кончились - обновить класс отображения
            foreach (KeyValuePair<string, IViewProcess> pr in viewProcesses)
            {
                // Предмет, по id узнаем
                string key = pr.Key;

                bool fl = false;
                foreach (Dictionary<string, object> li in listProcesses)
                {
                    if (li == null)
                    {
                        continue;
                    }

                    string num = li["id"].ToString();
                    if (key == num)
                    {
                        fl = true;
                        break;
                    }
                }

                if (!fl)
                {
                    removedListProcesses.Add(pr.Key);
                }
            }

            RemoveProcess(viewProcesses, removedListProcesses);
            #endregion

            // Есть пересечение, необходимо обновление
            #region Для созданных процессов
            foreach (Dictionary<string, object> li in listProcesses)
            {
                if (li == null)
                {
                    continue;
                }

                // A repeated id is attached only once but updated once per entry in the last pass.
                string id = li["id"].ToString();
                if (!viewProcesses.ContainsKey(id))
                {
                    AddNewProcess(viewProcesses, li);
                }
            }
            #endregion            

            // Все остальные процессы - обновление
            #region Обновление процессов
            foreach (Dictionary<string, object> li in listProcesses)
            {
                if (li == null)
                {
                    continue;
                }

                string id = li["id"].ToString();
                if (viewProcesses.ContainsKey(id))
                {
                    viewProcesses[id].UpdateProcess(timestamp, li);
                }
            }
            #endregion
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Each listed key must exist; the component is destroyed and unregistered before
        /// OnDestroyProcess sees it.
        /// </summary>
        void RemoveProcess(Dictionary<string, IViewProcess> _viewProcesses, List<string> listForKill)
        {
            foreach (string id in listForKill)
            {
                IViewProcess process = _viewProcesses[id];

                Destroy(process as MonoBehaviour);
                _viewProcesses.Remove(id);

                OnDestroyProcess(process);
            }
        }

        /// <summary>
        /// Returns false for a null or empty entry. Otherwise the factory attaches a component to
        /// this GameObject, which is stored under the id, initialised from the stored actor and
        /// passed to OnInitProcess. UpdateProcesses ignores the result.
        /// </summary>
        bool AddNewProcess(Dictionary<string, IViewProcess> _viewProcesses, Dictionary<string, object> pr)
        {
            if (pr == null)
            {
                return false;
            }

            if (pr.Count == 0)
            {
                return false;
            }

            string id = pr["id"].ToString();

            IViewProcess vProc = battleViewFactory.AttachProcess(gameObject, id, pr);
            _viewProcesses[id] = vProc;
            vProc.UpdateInit(entity, pr);

            OnInitProcess(vProc);

            return true;
        }

        public virtual void Select(bool flag)
        {
        }

        protected virtual void OnDestroy()
        {
            // Only the player's own entities are removed from pd, which FirstUpdate sets;
            // OnDestroyMe is raised for every view.
            if (entity != null && entity.ownerId == pd.ArenaMeID)
            {
                pd.RemoveEntity(this);
            }

            OnDestroyMe(this);
        }

        protected virtual void OnPress()
        {
            OnClick(this, entity);
        }

        protected virtual void Start()
        {
            // Назначить себя
            this.Inject();
        }
    }
}
