/*
 * Condition whose payload holds a props dictionary with lists of vars and mods. Setup parses each
 * non-empty list into components under a named child, through helpers. GetVarValue and GetModifier
 * then search those arrays by name or by type, with fallbacks when an array was never filled.
 */
namespace Scripts.Common.Data
{
	using System.Collections.Generic;
	using UnityEngine;
	using Helpers;
	using GameDevWare.Serialization;

	public class PropsCondition : BaseCondition
	{
		public VAR[] Vars;
		public MOD[] Mods;
		Transform rootForVars;
		Transform rootForMods;

		/// <summary>
		/// Returns null when there are no mods or none has the type.
		/// </summary>
		public MOD GetModifier(string type)
		{
			return this.Mods == null ? null : System.Array.Find<MOD>(this.Mods, (m) => m.Type == type);
		}

		/// <summary>
		/// A missing var, or no vars at all, yields the text "0".
		/// </summary>
		public string GetVarValue(string name)
		{
			var res = this.Vars == null ? null : System.Array.Find<VAR>(this.Vars, (v) => v.Name == name);
			if (res == null) {
				return "0";
			}

			return res.Value;
		}

		public override void Setup(Dictionary<string, object> inData)
		{
			base.Setup(inData);

			var props = CommonHelper.GetDictValue<IndexedDictionary<string, object>>(Constants.CONDITION_VALUES_KEY_PROPS, inData);

			// Throws if props lacks either the vars or the mods key.
			var vars = (List<object>)props[Constants.PROPS_VARS];
			var mods = (List<object>)props[Constants.PROPS_MODS];

			// The child containers are created only for non-empty lists, so an empty list leaves
			// Vars or Mods null.
			if (vars != null && vars.Count > 0) {
				this.rootForVars = CommonHelper.InstantiateNew(this.transform, Constants.ROOT_VARS_GAMEOBJECT_NAME).transform;
				this.Vars = CommonHelper.ParseVars(this.rootForVars, vars);
			}

			if (mods != null && mods.Count > 0) {
				this.rootForMods = CommonHelper.InstantiateNew(this.transform, Constants.ROOT_MODS_GAMEOBJECT_NAME).transform;
				this.Mods = CommonHelper.ParseMods(this.rootForMods, mods);
			}
		}
	}
}
