/*
 * Shows a production progress bar and up to three queued-unit icons over an entity. UpdateProcess
 * reads "startedAt", "finishedAt" and "typeIds" from each update and decides whether production
 * starts, restarts or ends. It then sets the bar's duration, counter text and icons, and
 * FixedUpdate fills the bar locally from elapsed time. StartMaking creates the bar object and slot
 * icons lazily on first use, and ReleaseMaking hides them. ReleaseMaking therefore relies on
 * StartMaking having run.
 */
using System.Collections.Generic;
using UnityEngine;
using Scripts.Common.Helpers;
using Adic;
using System.Linq;
using UnityEngine.UI;
using Core.Game.Network;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle.Views.ViewProcesses
{
    public class UnitMakingProcess : BaseViewProcess
    {
        public const int MAX_SLOTS = 3;

		[Inject]
		protected IBattleViewFactory battleViewFactory;

		/// <summary>
		/// Slot objects and the type id each one shows; the ids let UpdateUnitIcons skip rebuilding
		/// a sprite when a slot's unit has not changed.
		/// </summary>
		GameObject[] unitQueueSlots;
		long[] unitQueueSlotTypeIds;

        GameObject makingObj;
        Image makingImg;
        Text makingCounts;

        float timer;
        float time;

        bool makeNow;
        int lastCountUnitsInQueue;
        long makingStartedAt;

		public int CountUnitsInQueue;


		public override void UpdateInit(ActorDto ent, Dictionary<string, object> prms)
		{
			base.UpdateInit(ent, prms);
			this.Inject();
		}


        void FixedUpdate()
        {
            if (!makeNow)
            {
                return;
            }

            timer += Time.deltaTime;
            // Clamping keeps the fill at most 1; with time = 4 the fill is 0.5 after 2 s and stays
            // at 1 from 4 s on.
            if (timer > time)
            {
                timer = time;
            }

            if (makingImg != null)
            {
                makingImg.fillAmount = timer / time;
            }
        }


        void StartMaking(long timestamp, Dictionary<string, object> prms, long startedAt, long finishedAt, List<object> typeIds)
        {
			if (makingObj == null)
            {
				makingObj = battleViewFactory.CreateMakingAnimation(transform, Type);
				makingImg = makingObj.transform.Find("progress_line_back/progress_line").GetComponent<Image>();
				makingCounts = makingObj.transform.Find("Text").GetComponent<Text>();
            }

			// Slot lookup happens once, right after the bar exists, and needs children named
			// icon1, icon2 and icon3 under the bar object.
			if (unitQueueSlots == null)
			{
				unitQueueSlots = new GameObject[MAX_SLOTS];
				unitQueueSlots[0] = makingObj.transform.Find("icon1").gameObject;
				unitQueueSlots[1] = makingObj.transform.Find("icon2").gameObject;
				unitQueueSlots[2] = makingObj.transform.Find("icon3").gameObject;

				unitQueueSlots[0].SetActive(false);
				unitQueueSlots[1].SetActive(false);
				unitQueueSlots[2].SetActive(false);

				unitQueueSlotTypeIds = new long[MAX_SLOTS];
				unitQueueSlotTypeIds[0] = 0;
				unitQueueSlotTypeIds[1] = 0;
				unitQueueSlotTypeIds[2] = 0;
			}

            makingObj.SetActive(true);
            lastCountUnitsInQueue = typeIds.Count;
            makingStartedAt = startedAt;

            Logger.Debug("StartMaking");
            // Resetting the timer makes the bar start empty for each new production start.
            timer = 0;
            makeNow = true;
        }

        void ReleaseMaking()
        {
            makeNow = false;
            makingObj.SetActive(false);

            lastCountUnitsInQueue = 0;

			unitQueueSlots[0].SetActive(false);
			unitQueueSlots[1].SetActive(false);
			unitQueueSlots[2].SetActive(false);
        }


		public override void UpdateProcess(long timestamp, Dictionary<string, object> prms)
        {
            base.UpdateProcess(timestamp, prms);

			long startedAt = 0;
            long finishedAt = 0;

            // All three keys must be present, since the indexer is used without ContainsKey. Null
            // times are read as 0, which the start/stop test below treats as nothing in
            // production.
            if (prms["startedAt"] != null && prms["finishedAt"] != null)
            {
                startedAt = long.Parse(prms["startedAt"].ToString());
                finishedAt = long.Parse(prms["finishedAt"].ToString());
            }

            var typeIds = (List<object>)prms["typeIds"];
			CountUnitsInQueue = typeIds.Count;

            // Production starts when the queue becomes non-empty or a start time appears, and ends
            // only when both are gone; a new start time, the next unit's, starts the bar over.
            if (!makeNow)
            {
                if (typeIds.Count > 0 || startedAt != 0)
                {
                    StartMaking(timestamp, prms, startedAt, finishedAt, typeIds);
                }
            }
            else
            {
                if (typeIds.Count == 0 && startedAt == 0)
                {
                    ReleaseMaking();
                }
                else if (startedAt != makingStartedAt)
                {
                    StartMaking(timestamp, prms, startedAt, finishedAt, typeIds);
                }
            }

            if (!makeNow)
            {
                return;
            }

			// The bar is hidden while the entity is not visible, even during production.
			makingObj.SetActive(entityView.Visible);

            // The gap between the times is divided by 1000, so startedAt 10000 and finishedAt
            // 14000 give a 4 s bar.
            time = (finishedAt - startedAt) / 1000f;

            // The first number is always 1; the second is the full queue length, which can exceed
            // the three icons shown.
            makingCounts.text = string.Format("{0}/{1}", 1, typeIds.Count);

			UpdateUnitIcons(typeIds);
        }


		void UpdateUnitIcons(List<object> typeIds)
		{
			for (int i = 0; i < MAX_SLOTS; i++)
			{
				// Slots past the end of the queue are hidden but keep their cached id, so a
				// returning unit of the same type reuses its old sprite.
				unitQueueSlots[i].SetActive(i < typeIds.Count);

				if (i >= typeIds.Count)
				{
					continue;
				}

				long typeId = long.Parse(typeIds[i].ToString());

				if (unitQueueSlotTypeIds[i] != typeId)
				{
					unitQueueSlotTypeIds[i] = typeId;

					Image img = unitQueueSlots[i].transform.Find("img").GetComponent<Image>();

					if (img != null)
					{
						EntityData ed = battleViewFactory.GetEntityData(typeId);

						if (ed != null)
						{
							img.sprite = CommonHelper.CreateSprite(ed.colorIcon);						
						}
					}
				}
			}
		}
	}
}
