// The preloader scene: the global objects under one root kept across scene loads (as GlobalObjects
// does), the preloader's context root and controller, and its loading text.
using System.Collections.Generic;
using Core.Game.Network;
using Core.Game.Network.Arena;
using Core.Game.Network.Arena.Handlers;
using Core.Game.Network.Common;
using Core.Game.Network.Meta;
using Scripts;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.TutorialSystem;
using Scripts.Core.IAPWrapper;
using Scripts.Core.Localizations;
using Scripts.Core.PHPServer;
using Scripts.Core.SfxHelper;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Scenes.Preloader;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Example.Scenes;

namespace Example
{
    /// <summary>
    /// Builds the preloader scene: BuildGlobalObjects first fills one GlobalObjects root with the
    /// data holders, the two server connections, purchasing, the tutorial, analytics, localization,
    /// sound and the error popup, then the preloader's roots and its localized loading screen are
    /// made, and Wake runs last. Server&lt;T&gt; wires either server type the same way, Switch
    /// returns each on/off settings pair, and Mascots with Mascot build every tutorial state's
    /// phrase prefabs from a running step number.
    /// </summary>
    public static class PreloaderScene
    {
        public static void Build()
        {
            BuildGlobalObjects();
            Root("PreloaderContextRoot", typeof(PreloaderContextRoot));
            Root("PreloaderController", typeof(PreloaderController));
            UniLuaTest lua = Root("UniLuaTest", typeof(UniLuaTest)).GetComponent<UniLuaTest>();
            Set(lua, "i1", 2);
            Set(lua, "i2", 3);

            Transform canvas = Root("CanvasPreloader", typeof(RectTransform)).transform;
            Text loading = Label(canvas, "TextLoading", "preloader_loading");
            LocalizeFont font = loading.gameObject.AddComponent<LocalizeFont>();
            // Russian gets the font named Cyrillic; every other language falls back to
            // fontForOther.
            font.fonts = new[] { new LocalizeFont.FontData { lang = SystemLanguage.Russian, font = new Font { name = "Cyrillic" } } };
            font.fontForOther = new Font { name = "Latin" };
            GameObject logoRu = Ui("LogoRu", canvas, typeof(Image));
            // The Russian logo carries its own sprite and disableIfElse; the default logo lists it
            // in localizeSprites.
            Set(logoRu.AddComponent<LocalizeSprite>(), "lang", SystemLanguage.Russian);
            Set(logoRu.GetComponent<LocalizeSprite>(), "sprite", Spr("logo_ru"));
            Set(logoRu.GetComponent<LocalizeSprite>(), "disableIfElse", true);
            GameObject logo = Ui("Logo", canvas, typeof(Image));
            logo.GetComponent<Image>().sprite = Spr("logo");
            Set(logo.AddComponent<LocalizeSpriteDefault>(), "localizeSprites", new[] { logoRu.GetComponent<LocalizeSprite>() });
            Wake();
        }

        static void BuildGlobalObjects()
        {
            // Every global object is a child of this one root.
            Transform g = Root("GlobalObjects", typeof(GlobalObjects)).transform;

            GameData gameData = Obj("GameData", g, typeof(GameData)).GetComponent<GameData>();
            // The lists and arrays start empty, not null.
            Set(gameData, "items", new List<ItemData>());
            Set(gameData, "invItems", new List<InventoryItem>());
            PlayerData playerData = Obj("PlayerData", g, typeof(PlayerData)).GetComponent<PlayerData>();
            Set(playerData, "curFractionAlias", string.Empty);
            Set(playerData, "arenaPlayers", new PlayerProfileInfo[0]);
            Set(playerData, "meReceiptInstances", new ReceiptInstance[0]);

            // Both servers are wired alike and differ only in name, type and port.
            Server<MetaServer>(g, "MetaServer", HostSettings.MetaPort);
            Server<ArenaServer>(g, "ArenaServer", HostSettings.ArenaPort);

            PurchaseSystem purchases = Obj("PurchaseSystem", g, typeof(PurchaseSystem)).GetComponent<PurchaseSystem>();
            // The single non-consumable product uses the same circus id as the lobby's offer and
            // restorer.
            Set(purchases, "productIds", new[] { new ProductDesc { Id = Constants.PURCHASE_ITEM_UNLOCK_FRACTION_CIRCUS_ID, Type = ProductType.NonConsumable } });

            BuildTutorial(g);

            GameObject analytics = Obj("MeTutorialAnalytics", g, typeof(MeTutorialAnalytics), typeof(HTTPRequest));
            // The endpoint and key come from HostSettings, not from literals here.
            Set(analytics.GetComponent<MeTutorialAnalytics>(), "urlApi", HostSettings.AnalyticsUrl);
            Set(analytics.GetComponent<MeTutorialAnalytics>(), "secretKey", HostSettings.Secret);

            Set(Obj("ServerConnectionWrapper", g, typeof(ServerConnectionWrapper)).GetComponent<ServerConnectionWrapper>(), "platform", "android");

            LocalizationManager localization = Obj("LocalizationManager", g, typeof(LocalizationManager)).GetComponent<LocalizationManager>();
            // Resources.Load returns null when no TextAsset named Localization exists, and that
            // null would be stored as is.
            Set(localization, "languagesData", Resources.Load<TextAsset>("Localization"));

            Obj("FacebookWrapper", g, typeof(FacebookWrapper));

            Transform canvas = Ui("CanvasGlobal", g).transform;
            SoundSystem sound = Obj("SoundSystem", g, typeof(SoundSystem)).GetComponent<SoundSystem>();
            Set(sound, "musicToken", "MusicOn");
            Set(sound, "soundToken", "SoundOn");
            // SoundSystem gets each button pair and the callbacks set music and sound on it
            // through SetMusicMode and SetSoundMode.
            Set(sound, "settingsMusicButtons", Switch(canvas, "Music", on => sound.SetMusicMode(on)));
            Set(sound, "settingsSoundButtons", Switch(canvas, "Sound", on => sound.SetSoundMode(on)));

            GameObject popup = Ui("ErrorPopup", canvas);
            ErrorMessageController errors = Obj("ErrorMessageController", g, typeof(ErrorMessageController)).GetComponent<ErrorMessageController>();
            Set(errors, "visualRoot", popup);
            Label(popup.transform, "TextTitle", "error_connection");
            Set(errors, "errorText", Label(popup.transform, "ErrorText"));
        }

        static void Server<T>(Transform g, string name, int port) where T : MonoBehaviour
        {
            // T and its ResponseHandler share one object, so GetComponent below finds the handler
            // created here.
            GameObject go = Obj(name, g, typeof(T), typeof(ResponseHandler));
            Set(go.GetComponent<T>(), "address", HostSettings.Host);
            Set(go.GetComponent<T>(), "port", port);
            Set(go.GetComponent<T>(), "responseHandler", go.GetComponent<ResponseHandler>());
        }

        // The pair of settings buttons SoundSystem shows: [0] turns the switch on, [1] turns it off.
        static GameObject[] Switch(Transform canvas, string what, System.Action<bool> set)
        {
            GameObject on = Btn(canvas, "Button" + what + "On", "settings_" + what.ToLower() + "_on").gameObject;
            GameObject off = Btn(canvas, "Button" + what + "Off", "settings_" + what.ToLower() + "_off").gameObject;
            // A click sets the mode and then swaps the pair, so after any click only the opposite
            // button is shown: pressing On calls set(true) and leaves Off visible.
            on.GetComponent<Button>().onClick.AddListener(() => { set(true); on.SetActive(false); off.SetActive(true); });
            off.GetComponent<Button>().onClick.AddListener(() => { set(false); off.SetActive(false); on.SetActive(true); });
            return new[] { on, off };
        }

        static void BuildTutorial(Transform g)
        {
            Transform t = Obj("Tutorial", g, typeof(Tutorial)).transform;
            // Entry 0 is null, so each state sits at its own number: states[1] is State01 and
            // states[5] is State05.
            var states = new BaseStateMachineState[]
            {
                null,
                Obj("State01_StartBattleWithBot1", t, typeof(State01_StartBattleWithBot1)).GetComponent<State01_StartBattleWithBot1>(),
                Mascots(Obj("State02_RemoveFOWAndShowFirstMascot", t, typeof(State02_RemoveFOWAndShowFirstMascot)).GetComponent<State02_RemoveFOWAndShowFirstMascot>(), 0, 4),
                Mascots(Obj("State03_Create3Units", t, typeof(State03_Create3Units)).GetComponent<State03_Create3Units>(), 4, 4),
                Mascots(Obj("State04_GoToLobbyAndStartBattleAgain", t, typeof(State04_GoToLobbyAndStartBattleAgain)).GetComponent<State04_GoToLobbyAndStartBattleAgain>(), 8, 2),
                Mascots(Obj("State05_BattleWithBot2", t, typeof(State05_BattleWithBot2)).GetComponent<State05_BattleWithBot2>(), 10, 8),
                Mascots(Obj("State06_LobbyAfterBattle2", t, typeof(State06_LobbyAfterBattle2)).GetComponent<State06_LobbyAfterBattle2>(), 18, 4),
                Obj("State07_RemoveCurrentBattle", t, typeof(State07_RemoveCurrentBattle)).GetComponent<State07_RemoveCurrentBattle>(),
            };
            Set(t.GetComponent<Tutorial>(), "states", states);
            // Index 5 is State05_BattleWithBot2; the locker prefab has only a RectTransform and an
            // Image.
            Set(states[5], "screenLockerPrefab", Prefab("ScreenLocker", p => { }, typeof(RectTransform), typeof(Image)));
        }

        // The state's mascot phrases, one a tutorial step from firstStep on.
        static BaseStateMachineState Mascots(BaseStateMachineState state, int firstStep, int count)
        {
            // With firstStep 10 and count 8 this builds steps 10 to 17, which include the two hand
            // steps 12 and 17.
            var phrases = new GameObject[count];
            for (int i = 0; i < count; i++)
                phrases[i] = Mascot(firstStep + i);
            // Returns what Set returns, which the return type requires to be a
            // BaseStateMachineState.
            return Set(state, "mascotPhrasePrefabs", phrases);
        }

        // A phrase is a full-screen button (a tap goes on) with its text at root/Text; step 5 keeps
        // root/Text for its "more units" hint, steps 12 and 17 point with a hand.
        static GameObject Mascot(int step)
        {
            // Step is captured by the lambda, so each prefab uses its own step number.
            return Prefab("MascotPhrase" + step, m =>
            {
                Transform root = Ui("root", m.transform, typeof(Image)).transform;
                Label(root, "Text", step == 5 ? "tutorial_more_units" : "tutorial_step_" + step);
                if (step == 5)
                    Label(root, "Phrase", "tutorial_step_5");
                if (step == 12)
                    Ui("hand_root", root, typeof(Image));
                if (step == 17)
                    Ui("hand_root", Ui("root2", root).transform, typeof(Image));
            }, typeof(RectTransform), typeof(Image), typeof(Button));
        }
    }
}
