/*
 * Registers the preloader's services in one Adic container. Each interface is bound to a component
 * on the GameObject with the given name, and the two INetworkManager bindings are told apart by
 * their identifiers.
 */
using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena;
using Core.Game.Network.Meta;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.TutorialSystem;
using Scripts.Core.IAPWrapper;
using Scripts.CoreUnity.PatternRealizations.StateMachine;

namespace Scripts.Scenes.Preloader
{
	public class PreloaderContextRoot : ContextRoot 
	{
		public override void SetupContainers()
		{
			IInjectionContainer container = this.AddContainer<InjectionContainer>();
			container.Bind<IGameData>().ToGameObject<GameData>("GameData");
			container.Bind<IPlayerData>().ToGameObject<PlayerData>("PlayerData");
			// Both servers share one interface, so anything injecting INetworkManager must ask for
			// the "MetaServer" or "ArenaServer" identifier.
			container.Bind<INetworkManager>().ToGameObject<MetaServer>("MetaServer").As("MetaServer");
			container.Bind<INetworkManager>().ToGameObject<ArenaServer>("ArenaServer").As("ArenaServer");
			container.Bind<IPurchaseSystem>().ToGameObject<PurchaseSystem>("PurchaseSystem");
			container.Bind<ITutorial>().ToGameObject<Tutorial>("Tutorial");
			container.Bind<IMeTutorialAnalytics>().ToGameObject<MeTutorialAnalytics>("MeTutorialAnalytics");
			container.Bind<IServerConnectionWrapper>().ToGameObject<ServerConnectionWrapper>("ServerConnectionWrapper");
		}

		/// <summary>
		/// No start-up work is done after the containers are set up.
		/// </summary>
		public override void Init() 
		{
		}
	}
}
