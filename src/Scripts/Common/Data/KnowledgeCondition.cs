/*
 * Knowledge condition: it reads a parent id and title, then either a list of input instances or a
 * list of modifiers. Each entry is wrapped in its own child object and component, under a
 * container child created on first use. The list elements must already be ItemInstanceDto or
 * ModifierDto objects, since they are cast directly.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using UnityEngine;
	using Scripts.Core.Game.Network.Dto;
	using Scripts.Common.Helpers;

	public class KnowledgeCondition : BaseCondition
	{
		public int ParentId;
		public string Title;
		public List<InputParameter> InputParameters;
		public List<Modifier> Modifiers;

		Transform rootForInputParameters;
		Transform rootForMods;

		/// <summary>
		/// Input and modifiers are exclusive. When input is present, any modifiers entry is ignored
		/// and Modifiers stays null, and the reverse holds as well.
		/// </summary>
		public override void Setup(Dictionary<string, object> inData)
		{
			base.Setup(inData);

			this.ParentId = CommonHelper.GetDictValue<int>(Constants.CONDITION_VALUES_KEY_PARENTID, inData);
			this.Title = CommonHelper.GetDictValue<string>(Constants.CONDITION_VALUES_KEY_TITLE, inData);

			if (inData.ContainsKey(Constants.CONDITION_VALUES_KEY_INPUT)) {
				var input = (List<object>)inData[Constants.CONDITION_VALUES_KEY_INPUT];
				this.InputParameters = new List<InputParameter>(input.Count);
				for (int i = 0; i < input.Count; i++) {
					this.InputParameters.Add(this.AddInputParameter(i, (ItemInstanceDto)input[i]));
				}
			} else if (inData.ContainsKey(Constants.CONDITION_VALUES_KEY_MODIFIERS)) {
				var modifiers = (List<object>)inData[Constants.CONDITION_VALUES_KEY_MODIFIERS];
				this.Modifiers = new List<Modifier>(modifiers.Count);
				for (int i = 0; i < modifiers.Count; i++) {
					this.Modifiers.Add(this.AddModifiers(i, (ModifierDto)modifiers[i]));
				}
			}
		}

		/// <summary>
		/// The "Modifiers" container is created once and then reused. Children are numbered from 1,
		/// so index 0 becomes "Modifier 1".
		/// </summary>
		Modifier AddModifiers(int index, ModifierDto mod)
		{
			Modifier res = null;
			if (this.rootForMods == null) {
				this.rootForMods = CommonHelper.InstantiateNew(this.transform, string.Empty).transform;
				this.rootForMods.name = "Modifiers";
			}

			var obj = CommonHelper.InstantiateNew(this.rootForMods, string.Empty);
			res = obj.AddComponent<Modifier>();
			res.name = "Modifier " + (index + 1);
			res.ModifierDto = mod;

			return res;
		}

		/// <summary>
		/// The "InputParameters" container is created once and then reused. Children are numbered
		/// from 1, so index 2 becomes "Input Parameter 3".
		/// </summary>
		InputParameter AddInputParameter(int index, ItemInstanceDto item)
		{
			InputParameter res = null;
			if (this.rootForInputParameters == null) {
				this.rootForInputParameters = CommonHelper.InstantiateNew(this.transform, string.Empty).transform;
				this.rootForInputParameters.name = "InputParameters";
			}

			var obj = CommonHelper.InstantiateNew(this.rootForInputParameters, string.Empty);
			res = obj.AddComponent<InputParameter>();
			res.name = "Input Parameter " + (index + 1);
			res.InstanceDto = item;

			return res;
		}
	}
}
