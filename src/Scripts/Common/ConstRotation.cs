/*
 * Spins its object about Axis on each physics step, turning Angle degrees per second of fixed
 * time.
 */
namespace Scripts.Common
{
	using UnityEngine;

	/// <summary>
	/// Вращение объекта
	/// </summary>
	public class ConstRotation : MonoBehaviour
	{
		[SerializeField]
		public Vector3 Axis;

		[SerializeField]
		public float Angle;

		private void FixedUpdate()
		{
			this.transform.Rotate(this.Axis, this.Angle * Time.deltaTime);
		}
	}
}
