namespace Scripts.Common
{
	using UnityEngine;

	/// <summary>
	/// кнопка с посылкой сообщения по нажатию мыши.
	/// </summary>
	public class ButtonMessage : MonoBehaviour
	{
		/// <summary>
		/// объект на который отправляем сообщение.
		/// </summary>
		[SerializeField]
		public GameObject target;

		/// <summary>
		/// отправляемый метод.
		/// </summary>
		[SerializeField]
		public string targetFunc;

		/// <summary>
		/// параметр.
		/// </summary>
		[SerializeField]
		public string parameter;

		/// <summary>
		/// флаг посылки имени в качестве параметра.
		/// </summary>
		[SerializeField]
		public bool sendNameAsParameter;

		/// <summary>
		/// срабатывает при нажатии мыши
		/// </summary>
		public void OnMouseDown()
		{
			// Fires only when both a target and a method name are set in the inspector.
			if (this.target != null && this.targetFunc != string.Empty)
			{
				// Sends either this object's name or the fixed parameter, never both.
				string msgParam = this.sendNameAsParameter ? this.name : this.parameter;
				this.target.SendMessage(this.targetFunc, msgParam);
			}
		}
	}
}
