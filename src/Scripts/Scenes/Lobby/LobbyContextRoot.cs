/*
 * Sets up the lobby's injection container, binding each service interface to a component type on a
 * named GameObject. Scripts with [Inject] fields get them filled when they call this.Inject().
 */
using UnityEngine;
using Adic;
using Scripts.Common.Data;
using Core.Game.Network.Meta;
using Core.Game.Network.Arena;
using Core.Game.Network;
using Scripts.Core.IAPWrapper;
using Scripts.Common;

namespace Scripts.Scenes.Lobby
{
	public class LobbyContextRoot : ContextRoot
	{
		public override void SetupContainers()
		{
			var container = AddContainer<InjectionContainer>();

			container.Bind<IPlayerData>().ToGameObject<PlayerData>("PlayerData");
			container.Bind<IGameData>().ToGameObject<GameData>("GameData");


			// Both servers share the INetworkManager interface, so the identifiers "MetaServer"
			// and "ArenaServer" tell them apart.
			container.Bind<INetworkManager>().ToGameObject<MetaServer>("MetaServer").As("MetaServer");
			container.Bind<INetworkManager>().ToGameObject<ArenaServer>("ArenaServer").As("ArenaServer");

			container.Bind<IPurchaseSystem>().ToGameObject<PurchaseSystem>("PurchaseSystem");
			container.Bind<IServerConnectionWrapper>().ToGameObject<ServerConnectionWrapper> ("ServerConnectionWrapper");
			container.Bind<Scripts.Scenes.Battle.IBattleViewFactory>().ToGameObject<Scripts.Scenes.Battle.BattleViewFactory>("BattleViewFactory");
		}

		public override void Init()
		{
		}
	}
}
