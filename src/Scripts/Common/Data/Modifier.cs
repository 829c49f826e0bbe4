/*
 * Component that carries one ModifierDto on a child object created by KnowledgeCondition.
 */
namespace Scripts.Common.Data
{
	using UnityEngine;
	using Scripts.Core.Game.Network.Dto;

	public class Modifier : MonoBehaviour
	{
		public ModifierDto ModifierDto;
	}
}
