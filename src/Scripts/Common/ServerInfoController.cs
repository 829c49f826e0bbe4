/*
 * On start, shows the arena server's address and port, the user id from CommonHelper and the
 * application version in three serialized text fields.
 */
using Adic;
using Core.Game.Network;
using Core.Game.Network.Meta.Requests;
using Scripts.Common.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Common
{
	public class ServerInfoController : MonoBehaviour
	{
		[Inject("ArenaServer")]
		private INetworkManager arenaServer;

		[SerializeField]
		private Text serverIpPort;

		[SerializeField]
		private Text userId;

		[SerializeField]
		private Text buildField;

		private void Start()
		{
			// Injection must come first because the next line reads arenaServer.
			this.Inject();
			this.serverIpPort.text = this.arenaServer.Address + ":" + this.arenaServer.Port;
			this.userId.text = CommonHelper.GetUserId();
			buildField.text = Application.version;
		}
	}
}
