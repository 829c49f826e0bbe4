/*
 * Holds one production recipe condition. Setup reads produceTypeId and turns each entry of the
 * "input" list into a RECEIPT_VAR component, all placed on a shared child object named VARS.
 * IsComplete then asks every input whether the player meets it. GetSubType returns produceTypeId
 * as this recipe's key.
 */
using UnityEngine;
using System.Collections.Generic;
using Scripts.Common.Helpers;
using GameDevWare.Serialization;


namespace Scripts.Common.Data
{
    public class ReceiptCondition : BaseCondition
    {
        public long produceTypeId;
        public RECEIPT_VAR[] Inputs;

        private Transform trVars;

        public override bool IsComplete(IPlayerData playerData)
        {
            // A missing player counts as not complete rather than throwing.
            if(playerData == null)
                return false;

            bool isComplete = true;
            // With no inputs the loop is skipped and the recipe counts as complete. After the
            // first failing input, the && skips IsComplete on the rest.
            for(int i = 0; i < Inputs.Length; ++i)
            {
                isComplete = isComplete && Inputs[i].IsComplete(playerData);
            }

            return isComplete;
        }

        public override void Setup(Dictionary<string, object> inData)
        {
            base.Setup(inData);
            // The value goes through ToString before parsing, so it may arrive as a number or as
            // numeric text. Anything else throws FormatException.
            produceTypeId = long.Parse(inData["produceTypeId"].ToString());

            List<object> inputs = CommonHelper.GetDictValue<List<object>>("input", inData);
            // The VARS child is created only when there is at least one input.
            if (inputs.Count > 0)
            {
                trVars = CommonHelper.InstantiateNew(transform, "VARS").transform;
            }
            Inputs = new RECEIPT_VAR[inputs.Count];
            for(int i = 0; i < inputs.Count; ++i)
            {
                Inputs[i] = trVars.gameObject.AddComponent<RECEIPT_VAR>();
                Inputs[i].Setup((IndexedDictionary<string,object>)inputs[i]);
            }
        }

        public override string GetSubType()
        {
            return produceTypeId.ToString();
        }
    }
}
