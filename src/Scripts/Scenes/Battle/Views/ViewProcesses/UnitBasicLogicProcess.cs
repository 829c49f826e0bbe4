/*
 * Picks the animator state of a battle unit on each physics step from the unit's current action.
 * UpdateProcess receives "actionType" values. On a change, OnChangeActionType sets the attackNow
 * and idleNow flags, which FixedUpdate, through UpdateAni and GetAniStateValue, turns into the
 * Animator's integer "state" parameter. UpdateInit must run first: it injects gameData, finds the
 * Animator, and reads the unit's hit interval and attack clip length. Those two values decide
 * whether attacks play continuously or alternate with idle.
 */
using System.Collections.Generic;
using Adic;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.States.Views.ViewMoves;
using UnityEngine;
using Core.Game.Network;
using Scripts.Common;
using Scripts.Common.Data;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle.Views.ViewProcesses
{
    public class UnitBasicLogicProcess : BaseViewProcess
    {
        [Inject]
        IPlayerData playerData;

        [Inject]
        IGameData gameData;

        Transform aniRoot;
        Animator ani;
        BaseMoveController moveController;


        string prevActionType = null;
        string newActionType = null;

        bool attackNow = false;
        bool idleNow = false;

		float damageHitInterval = 0f;
		float damageAniTime = 0f;

        int prevAniState = -1;
        int curAniState = -1;

        float attackTimer = 0f;
        int attackSwapper = 0;

		public Animator Ani
		{
			get { return ani; }
		}


		/// <summary>
		/// Runs only when the action string differs from the previous one; on the first action
		/// oldType is null. Entering ATTACK from any other action restarts the attack/idle
		/// alternation at its attack phase, so each new attack opens with the attack animation.
		/// </summary>
		protected virtual void OnChangeActionType(string oldType, string newType, Dictionary<string, object> prms)
        {
            Logger.Debug("OnChangeActionType entry -> oldType = " + oldType + " , newType = " + newType + ", hashCode = " + gameObject.GetHashCode());
            if (entityView.TypeId == 53)
            {
                Logger.Debug("OnChangeActionType entry -> oldType = " + oldType + " , newType = " + newType + ", entityView.Id = " + entityView.Id);
            }

            attackNow = (newType == "ATTACK");
            idleNow = (newType == "IDLE");

            if (oldType != "ATTACK" && newType == "ATTACK")
            {
                attackTimer = 0f;
                attackSwapper = 0;
            }

            Logger.Debug("OnChangeActionType end -> attackNow = " + attackNow + ", idleNow = " + idleNow);
        }


        public override void UpdateProcess(long timestamp, Dictionary<string, object> prms)
        {
            base.UpdateProcess(timestamp, prms);

            // Updates without a non-null "actionType" leave the previous action and flags
            // unchanged.
            if (prms.ContainsKey("actionType") && prms["actionType"] != null)
            {
                prevActionType = newActionType;
                newActionType = prms["actionType"].ToString();

                Logger.Debug("prevActionType = " + prevActionType + " , newActionType = " + newActionType + ", hashCode = " + gameObject.GetHashCode());

                if (prevActionType != newActionType)
                {
                    OnChangeActionType(prevActionType, newActionType, prms);
                }
            }
        }

        public override void UpdateInit(ActorDto ent, Dictionary<string, object> prms)
        {
            // Injection comes first because GetUnitParameters, at the end, reads gameData.
            this.Inject();

            base.UpdateInit(ent, prms);

            // Expects a child named "aniRoot" with at least one child; that first child is where
            // the Animator is looked for when GetComponentInChildren finds none.
            aniRoot = transform.Find("aniRoot");
            var root = aniRoot.GetChild(0);

            ani = GetComponentInChildren<Animator>();

            //Fix for units only .. not heros
            if (ani == null)
            {
                ani = root.GetComponent<Animator>();                
            }

            moveController = GetComponent<BaseMoveController>();

			// Runs after ani is set, since it reads the attack clip from ani's controller.
			GetUnitParameters(ent);
        }




		void FixedUpdate()
		{
            // Objects without a BaseMoveController never have their animation driven here.
            if (moveController == null)
            {
                return;
            }

            UpdateAni();
        }


		/// <summary>
		/// When the attack clip is at least as long as the hit interval, the action maps straight
		/// to ATTACK, IDLE or MOVE. That includes an interval of 0 when the modifier is absent.
		/// Otherwise an attacking unit alternates: it plays attack until attackTimer passes 0.5 s,
		/// then idle until it passes damageHitInterval. With a 1.5 s interval and a 0.8 s clip, it
		/// shows attack for about 0.5 s and idle for about 1.5 s, repeating.
		/// </summary>
		int GetAniStateValue()
		{
			int state = Constants.ANIMATION_INDEX_IDLE;

			if (damageAniTime >= damageHitInterval)
			{
				state = (attackNow) ? Constants.ANIMATION_INDEX_ATTACK : (idleNow) ? Constants.ANIMATION_INDEX_IDLE : Constants.ANIMATION_INDEX_MOVE;
			}
			else
			{
				if (attackNow == false)
				{
					state = (idleNow) ? Constants.ANIMATION_INDEX_IDLE : Constants.ANIMATION_INDEX_MOVE;
				}
				else
				{
                    // Called from FixedUpdate, where Time.deltaTime yields the fixed timestep, so
                    // the timer grows by one physics step per call.
                    attackTimer += Time.deltaTime;

					if (attackSwapper == 0)
					{
						state = Constants.ANIMATION_INDEX_ATTACK;
                        if (attackTimer > 0.5f)
                        {
                            attackTimer = 0f;
                            attackSwapper = 1;
                        }
					}
                    else if (attackSwapper == 1)
                    {
                        state = Constants.ANIMATION_INDEX_IDLE;
                        if (attackTimer > damageHitInterval)
                        {
                            attackTimer = 0f;
                            attackSwapper = 0;
                        }
                    }
				}
			}

			return state;
		}


        void UpdateAni()
        {
            if (ani != null)
            {
                prevAniState = curAniState;
                curAniState = GetAniStateValue();
                ani.SetInteger("state", curAniState);
            }
		}


		void GetUnitParameters(ActorDto ent)
		{
            long typeId = (int)ent.typeId;
            ItemData item = gameData.FindItem(typeId);
			UnitCondition cond = (UnitCondition)item.Condition;

			// ValueInc is divided by 1000, so 1500 gives 1.5, compared against clip lengths in
			// seconds; without the modifier the interval stays 0.
			MOD mod = cond.GetModifier("DAMAGE_HIT_INTERVAL");
			if (mod != null)
			{
				damageHitInterval = (float)mod.ValueInc / 1000f;
			}

			AnimationClip[] clips = ani.runtimeAnimatorController.animationClips;

			// Only the first clip named exactly "attack" counts. If none exists, damageAniTime
			// stays 0, so any positive interval sends attacks down the alternating path.
			foreach (var clip in clips)
			{
				if (clip.name == "attack")
				{
					damageAniTime = clip.length;

					break;
				}
			}
		}
	}
}
