/*
 * Component that carries one item instance; KnowledgeCondition creates one per input entry on its
 * own child object.
 */
namespace Scripts.Common.Data
{
	using UnityEngine;
	using Scripts.Core.Game.Network.Dto;

	public class InputParameter : MonoBehaviour
	{
		public ItemInstanceDto InstanceDto;
	}
}
