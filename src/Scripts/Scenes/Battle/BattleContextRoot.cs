/*
 * Configures the battle scene's Adic injection container. Each interface is bound to a component
 * on a scene GameObject found by the given name, so those objects must exist in the scene under
 * exactly these names. Fields marked [Inject] elsewhere are filled from these bindings when their
 * object calls Inject.
 */
using Adic;

namespace Scripts.Scenes.Battle
{
    public class BattleContextRoot : ContextRoot
    {
        public BattleContextRoot() { }


        public override void SetupContainers()
        {
            IInjectionContainer container = AddContainer<InjectionContainer>();

            container.Bind<Scripts.Common.Data.IGameData>().ToGameObject<Scripts.Common.Data.GameData>("GameData");


            // Both servers share INetworkManager, so these As identifiers are what
            // [Inject("ArenaServer")] and [Inject("MetaServer")] resolve against.
            container.Bind<global::Core.Game.Network.INetworkManager>().ToGameObject<global::Core.Game.Network.Arena.ArenaServer>("ArenaServer").As("ArenaServer");
            container.Bind<global::Core.Game.Network.INetworkManager>().ToGameObject<global::Core.Game.Network.Meta.MetaServer>("MetaServer").As("MetaServer");

            
            container.Bind<Scripts.Common.Data.IPlayerData>().ToGameObject<Scripts.Common.Data.PlayerData>("PlayerData");
            container.Bind<Scripts.Common.IServerConnectionWrapper>().ToGameObject<Scripts.Common.ServerConnectionWrapper>("ServerConnectionWrapper");




            container.Bind<IBattleViewFactory>().ToGameObject<BattleViewFactory>("BattleViewFactory");
            container.Bind<IFogOfWarSystem>().ToGameObject<FogOfWarSystem>("FogOfWarSystem");
            // IArenaTicksScanner is backed here by the networked ArenaTicksScanner, not by
            // ArenaFakeTicksScanner.
            container.Bind<IArenaTicksScanner>().ToGameObject<ArenaTicksScanner>("ArenaTicksScanner");
            container.Bind<GameFieldData.IGameField>().ToGameObject<GameFieldData.GameField>("GameField");
            container.Bind<GUI.MakingInfoPanel>().ToGameObject("MakingInfoPanel");
        }

        public override void Init()
        {
        }
    }
}
