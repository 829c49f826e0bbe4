// The lobby scene: its context root and controller, the camera with its look points, the faction
// carousel, the battle mode list, the shop, the faction offer, the faction and unit popups, the
// server info and the buttons, each wired to the handler the scene's listener calls.
using System;
using Scripts.Common;
using Scripts.Core;
using Scripts.Core.Common;
using Scripts.Core.SfxHelper;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Scenes;

namespace Example
{
    /// <summary>
    /// Builds the lobby's object tree in code with the static helpers of Scenes, filling each
    /// component's serialized fields by name through Set. Build makes the roots first (context
    /// root, pixel camera, look points, canvas), then the builders: the upgrade popups before the
    /// faction carousel and spell cards whose buttons capture them, the mode list, the offers and
    /// the shop. Every finished piece is handed to LobbyController before Wake. Lambdas built in
    /// loops take a per-iteration copy of the index, so each button keeps its own number.
    /// </summary>
    public static class LobbyScene
    {
        /// <summary>
        /// Sizes the look-point transforms and both the active and passive navigation button
        /// arrays, so the controller gets one entry of each per point.
        /// </summary>
        const int LOOK_POINTS = 4;

        public static void Build()
        {
            Root("LobbyContextRoot", typeof(LobbyContextRoot));
            // The lobby is laid out in screen pixels: the camera shows one screen a world unit a pixel.
            Camera camera = MainCamera(new Vector3(0f, 0f, -10f));
            // orthographicSize is half the view height in world units: with a height of 1080 it is
            // 540, so the 1080-pixel screen spans 1080 units.
            camera.orthographicSize = Screen.height / 2f;
            // The component is added once here; the next two lines find that same component with
            // GetComponent rather than adding another.
            Set(camera.gameObject.AddComponent<MoveCameraFOV>(), "fovStart", 40f);
            Set(camera.GetComponent<MoveCameraFOV>(), "fovEnd", 60f);
            Set(camera.GetComponent<MoveCameraFOV>(), "time", 1.5f);
            Set(Root("Sky", typeof(PositionTranslator)).GetComponent<PositionTranslator>(), "from", camera.transform);
            Transform points = Root("LookPoints").transform;
            var lookPoints = new Transform[LOOK_POINTS];
            for (int i = 0; i < LOOK_POINTS; i++)
            {
                lookPoints[i] = Obj("LookPoint" + i, points).transform;
                // Points lie a whole screen width apart on x: with a width of 1920, LookPoint2
                // sits at x 3840.
                lookPoints[i].position = new Vector3(i * Screen.width, 0f, 0f);
            }

            Transform canvas = Root("CanvasMainGUI", typeof(RectTransform)).transform;
            // The blur lies under the lobby's panels.
            GameObject blur = Ui("BlurMask", canvas, typeof(Image), typeof(GrabPass));
            Transform top = Ui("TopPanel", canvas).transform;
            // The carousel starts before the controller that asks it for the current faction.
            GameObject selector = Ui("FractionSelector", canvas, typeof(FractionSelectorController));
            LobbyController lobby = Root("LobbyController", typeof(LobbyController)).GetComponent<LobbyController>();
            BattleViewFactory factory = Root("BattleViewFactory", typeof(BattleViewFactory)).GetComponent<BattleViewFactory>();
            BattleScene.SetupFactory(factory, null, null, null);
            // This object's name is what LBtn's SoundButtonPlayByName looks up through
            // soundObjectName, so the two strings must stay equal.
            Sound("SoundClick", null, typeof(SoundWrapper));
            Sound("Music", null, typeof(MusicWrapper));

            Transform info = Ui("ServerInfo", top, typeof(ServerInfoController)).transform;
            Set(info.GetComponent<ServerInfoController>(), "serverIpPort", Label(info, "ServerAddress"));
            Set(info.GetComponent<ServerInfoController>(), "userId", Label(info, "UserId"));
            Set(info.GetComponent<ServerInfoController>(), "buildField", Label(info, "Build"));

            // Built before the carousel and the spell cards because their button lambdas call
            // ShowForFraction on the popup returned here.
            UpgradeFractionPopup upgrade = BuildUpgradePopups(canvas);
            // Fills the carousel object already made above, so its place among the canvas children
            // and its start order stay as set there.
            FractionSelectorController fractions = BuildFractionSelector(selector, canvas, lobby, upgrade);
            BattleModeSelectorController modes = BuildModeSelector(canvas);
            // The carousel's transform goes to OfferSystem as showAfterThis.
            BuildOffers(canvas, fractions.transform);

            GameObject restore = Ui("RestorePurchases", top, typeof(RestorePurchaseSystem));
            RestorePurchaseSystem restorer = restore.GetComponent<RestorePurchaseSystem>();
            Button restoreButton = LBtn(restore.transform, "ButtonRestorePurchases", "lobby_restore_purchases", restorer.RestorePurchasesNow);
            // One item pairs the circus product id with its unlock token; BuildOffers and
            // Fraction(2) use the same pair, so a change must be made in all three.
            Set(restorer, "purchaseItems", new[] { new RestorePurchaseSystem.PurchaseItem { ProductId = Constants.PURCHASE_ITEM_UNLOCK_FRACTION_CIRCUS_ID, UnblockedItemId = Constants.BUY_FRACTION_CIRCUS_TOKEN } });
            Set(restorer, "restorePurchaseButton", restoreButton.gameObject);
            GameObject spinner = Off(Ui("WaitingIcon", restore.transform, typeof(Image), typeof(ConstRotation)));
            spinner.GetComponent<ConstRotation>().Axis = new Vector3(0f, 0f, -1f);
            spinner.GetComponent<ConstRotation>().Angle = 180f;
            Set(restorer, "waitingIcon", spinner);
            // The restorer gets the lobby object and the handler's name as a string, so renaming
            // OnUpdateAfterRestorePurchasing on LobbyController breaks this without a compile
            // error.
            Set(restorer, "afterReactionObject", lobby.gameObject);
            Set(restorer, "afterReactionFuncName", "OnUpdateAfterRestorePurchasing");

            // Four cards, one per entry of the carousel's fractionsData.
            var spells = new FractionSpellInfo[4];
            for (int i = 0; i < spells.Length; i++)
            {
                // A for loop has one shared variable, so a lambda capturing i would see 4 by click
                // time; each card keeps its own copy and passes 0 to 3.
                int index = i;
                // The card itself is the button and has no label text; Off receives it and its
                // gameObject stands for the card from here on.
                GameObject s = Off(LBtn(canvas, "FractionSpellInfo" + i, null, () => upgrade.ShowForFraction(index)).gameObject);
                spells[i] = s.AddComponent<FractionSpellInfo>();
                Set(spells[i], "img", Ui("Icon", s.transform, typeof(Image)).GetComponent<Image>());
                GameObject block = Ui("SpellsBlock", s.transform);
                Label(block.transform, "SpellsTitle", "lobby_spells");
                Set(spells[i], "fractionSpells", Label(block.transform, "SpellsCount"));
                Set(spells[i], "spellsBlock", block);
            }

            var active = new GameObject[LOOK_POINTS];
            var passive = new GameObject[LOOK_POINTS];
            Transform nav = Ui("NavigationPanel", canvas, typeof(StartMover)).transform;
            Set(nav.GetComponent<StartMover>(), "startAnchoredPos", new Vector2(0f, -400f));
            // Each point gets two buttons calling the same handler; point 0 hides its passive one
            // and every other point hides its active one, so point 0 starts marked active.
            for (int i = 0; i < LOOK_POINTS; i++)
            {
                int index = i;
                active[i] = LBtn(nav, "ButtonLookPoint" + i + "Active", "lobby_point_" + i, () => lobby.OnGoToLookPoint(index)).gameObject;
                passive[i] = LBtn(nav, "ButtonLookPoint" + i, "lobby_point_" + i, () => lobby.OnGoToLookPoint(index)).gameObject;
                (i == 0 ? passive : active)[i].SetActive(false);
            }
            Button shopButton = LBtn(canvas, "ButtonShop", "lobby_shop", () => lobby.OnGoToLookPoint(4));
            Button cancel = LBtn(canvas, "ButtonCancelFight", "lobby_cancel_fight", lobby.OnPressedCancelFight);
            // The popup's ClipEvent keeps time 0 and arg 0, so each time the popup is enabled
            // ClipEvent sends PlaySound(0) to its components at once; skipFirstPlay is set on the
            // PlayToSounds component that receives it.
            GameObject comingSoon = Ui("ComingSoonPopup", canvas, typeof(PlayToSounds), typeof(ClipEvent));
            Label(comingSoon.transform, "Text", "lobby_coming_soon");
            Set(comingSoon.GetComponent<PlayToSounds>(), "skipFirstPlay", true);
            Set(comingSoon.GetComponent<PlayToSounds>(), "sounds", new[] { Sound("SoundComingSoon", null, typeof(SoundWrapper)).GetComponent<SoundWrapper>() });
            Set(comingSoon.GetComponent<ClipEvent>(), "method", "PlaySound");
            // The shop object returned here is what the controller stores as shopObject.
            GameObject shop = BuildShop(canvas, top);

            Set(lobby, "lookPoints", lookPoints);
            // The factions view keeps its spell cards above the blur.
            Set(lobby, "moveBlurMaskBefore", new[] { null, spells[0].transform });
            Set(lobby, "activeButtons", active);
            Set(lobby, "passiveButtons", passive);
            Set(lobby, "buttonCancelFight", cancel.gameObject);
            Set(lobby, "buttonShop", shopButton.gameObject);
            Set(lobby, "blurMaskObj", blur);
            Set(lobby, "shopObject", shop);
            Set(lobby, "comingSoonPopup", comingSoon);
            Set(lobby, "frSelController", fractions);
            // The same four cards also go to the controller, one per faction index.
            Set(lobby, "fractionInfoSpellsPoint", spells);
            Set(lobby, "buttonRestorePurchases", restoreButton.gameObject);
            Set(lobby, "battleModeSelector", modes);
            Wake();
        }

        // A lobby button also plays the click sound, as SoundButtonPlayByName does in the scene.
        static Button LBtn(Transform parent, string name, string textId, UnityAction onClick)
        {
            Button b = Btn(parent, name, textId, onClick);
            // Added after Btn has made the button; the name refers to the SoundClick object Build
            // creates.
            Set(b.gameObject.AddComponent<SoundButtonPlayByName>(), "soundObjectName", "SoundClick");
            return b;
        }

        // A close button hides its popup through the scene's SetEnableObject.
        static void Hider(GameObject popup, Button close)
        {
            // The close button's listener calls Disable on a SetEnableObject holding only this
            // popup, so one close button hides only its own popup.
            SetEnableObject hide = close.gameObject.AddComponent<SetEnableObject>();
            Set(hide, "gameObjects", new[] { popup });
            close.onClick.AddListener(() => hide.Disable());
        }

        static FractionSelectorController BuildFractionSelector(GameObject go, Transform canvas, LobbyController lobby, UpgradeFractionPopup upgrade)
        {
            Transform t = go.transform;
            FractionSelectorController selector = go.GetComponent<FractionSelectorController>();
            // The circus is the third (OfferSystem offers faction 2); factions to come have no alias,
            // and the last one is where an unknown saved faction lands.
            selector.fractionsData = new[]
            {
                Fraction(0, "kingdom", true, null),
                Fraction(1, string.Empty, false, null),
                Fraction(2, "circus", false, Constants.BUY_FRACTION_CIRCUS_TOKEN),
                Fraction(3, string.Empty, false, null),
            };
            // FractionRoot and the left and right points are siblings of the carousel's buttons,
            // all children of the carousel.
            Transform root = Ui("FractionRoot", t).transform;
            Transform left = Ui("FractionPointLeft", t).transform;
            Transform right = Ui("FractionPointRight", t).transform;
            // The neighbour points sit 600 units either side of the carousel's centre.
            left.localPosition = new Vector3(-600f, 0f, 0f);
            right.localPosition = new Vector3(600f, 0f, 0f);

            // This view is the fractionPrefab template; its img, title and coming-soon label are
            // wired once here for its copies.
            GameObject view = Ui("FractionView", t, typeof(FractionView));
            Set(view.GetComponent<FractionView>(), "img", Ui("Icon", view.transform, typeof(Image)).GetComponent<Image>());
            Set(view.GetComponent<FractionView>(), "title", Label(view.transform, "Title"));
            Set(view.GetComponent<FractionView>(), "titleComingSoon", Label(view.transform, "TitleComingSoon", "fraction_coming_soon"));
            Off(view);

            Set(selector, "fractionPrefab", view);
            Set(selector, "fractionRoot", root);
            Set(selector, "prevNextFractionPoints", new[] { left, right });
            Set(selector, "manageCurrentFraction", LBtn(t, "ButtonManageFraction", "lobby_manage_fraction", () => upgrade.ShowForFraction(0)));
            // The red battle button goes on the canvas, outside the carousel, and sends the lobby
            // to look point 0.
            Set(selector, "buttonRedPlay", LBtn(canvas, "Button_BattleRed", "lobby_battle", () => lobby.OnGoToLookPoint(0)));
            LBtn(t, "ButtonPrev", "lobby_prev", selector.OnPressedPrev);
            LBtn(t, "ButtonNext", "lobby_next", selector.OnPressedNext);
            return selector;
        }

        /// <summary>
        /// An empty alias becomes the key "soon": factions 1 and 3 both get Title "fraction_soon"
        /// and sprites "fraction_soon", "fraction_soon_bw" and "fraction_soon_coin", while faction
        /// 0 gets "fraction_kingdom". ForBuy is true only when a token is given, and a null token
        /// becomes an empty BuyToken.
        /// </summary>
        static FractionData Fraction(int id, string alias, bool enable, string buyToken)
        {
            string key = alias == string.Empty ? "soon" : alias;
            return new FractionData
            {
                Id = id, Title = "fraction_" + key, Alias = alias, Enable = enable, ForBuy = buyToken != null, BuyToken = buyToken ?? string.Empty,
                IconColor = Spr("fraction_" + key), IconBW = Spr("fraction_" + key + "_bw"), IconCoin = Spr("fraction_" + key + "_coin"), Scale = 1f,
            };
        }

        /// <summary>
        /// Array order is the mode index passed to OnPressedMode: PVP 0, Coop 1, LocalPVP 2,
        /// LocalCoop 3, Training 4; reordering changes which mode each button sends. Each name also
        /// forms the button name and, lowered, the text id, such as "mode_localpvp".
        /// </summary>
        static readonly string[] modeNames = { "PVP", "Coop", "LocalPVP", "LocalCoop", "Training" };

        static BattleModeSelectorController BuildModeSelector(Transform canvas)
        {
            GameObject go = Ui("BattleModeSelector", canvas, typeof(BattleModeSelectorController));
            BattleModeSelectorController selector = go.GetComponent<BattleModeSelectorController>();
            // The current-mode button gets no text id; its child label "Text" becomes
            // CurrentSelectedMode.
            Button current = LBtn(go.transform, "ButtonCurrentMode", null, selector.OnPressedSelected);
            selector.CurrentSelectedMode = Label(current.transform, "Text");
            var buttons = new Button[modeNames.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                // Per-iteration copy, as for the spell cards, so each button sends its own mode
                // from 0 to 4.
                int mode = i;
                buttons[i] = LBtn(go.transform, "ButtonMode" + modeNames[i], "mode_" + modeNames[i].ToLower(), () => selector.OnPressedMode(mode));
            }
            Set(selector, "currentSelectedModeButton", current);
            Set(selector, "buttonModes", buttons);
            return selector;
        }

        static UpgradeFractionPopup BuildUpgradePopups(Transform canvas)
        {
            // The unit popup comes first because each row of the faction popup calls into it.
            GameObject unitGo = Ui("UpgradeUnitPopup", canvas, typeof(UpgradeUnitPopup));
            UpgradeUnitPopup unit = unitGo.GetComponent<UpgradeUnitPopup>();
            Set(unit, "unitTitle", Label(unitGo.transform, "UnitTitle"));
            Set(unit, "unitDesc", Label(unitGo.transform, "UnitDesc", "lobby_unit_desc"));
            GameObject cameraRoot = Off(Obj("UnitCamera", unitGo.transform, typeof(Camera)));
            Set(unit, "cameraRoot", cameraRoot);
            Set(unit, "rootForUnitView", Obj("UnitViewRoot", unitGo.transform).transform);
            Set(unit, "unitTr", Obj("UnitPose", unitGo.transform).transform);
            Hider(unitGo, LBtn(unitGo.transform, "ButtonClose", "lobby_close", null));
            Off(unitGo);

            GameObject go = Ui("UpgradeFractionPopup", canvas, typeof(UpgradeFractionPopup));
            UpgradeFractionPopup popup = go.GetComponent<UpgradeFractionPopup>();
            Set(popup, "fractionIco", Ui("FractionIcon", go.transform, typeof(Image)).GetComponent<Image>());
            Set(popup, "fractionName", Label(go.transform, "FractionName", "lobby_fraction_units"));
            Set(popup, "spellsSpent", Label(go.transform, "SpellsSpent"));
            Set(popup, "spellsFree", Label(go.transform, "SpellsFree"));
            // The same Content transform is stored twice; the RectTransform cast throws
            // InvalidCastException unless Ui gives the object a RectTransform.
            Transform content = Ui("Content", Ui("List", go.transform).transform).transform;
            Set(popup, "unitListRoot", content);
            Set(popup, "listContent", (RectTransform)content);

            // The row is the unitInfoPrefab template for the list; it carries an Image, a Button
            // and the SpellUnitLineInfo that its fields are wired into.
            GameObject row = Ui("UnitInfo", content, typeof(Image), typeof(Button), typeof(SpellUnitLineInfo));
            SpellUnitLineInfo line = row.GetComponent<SpellUnitLineInfo>();
            // A row click goes to the unit popup's OnShowUnitUpgradeData with the row's own
            // SpellUnitLineInfo; the method is given by name, so a rename is not caught by the
            // compiler.
            Call(row, unit, "OnShowUnitUpgradeData", line);
            Set(line, "backs", new[] { Ui("Back0", row.transform), Ui("Back1", row.transform) });
            Set(line, "icon", Ui("Icon", row.transform, typeof(Image)).GetComponent<Image>());
            Set(line, "unitTitle", Label(row.transform, "Title"));
            Set(line, "unitLevel", Label(row.transform, "Level"));
            Set(line, "unitSpentValue", Label(row.transform, "Spent"));
            Off(row);
            Set(popup, "unitInfoPrefab", row);
            Hider(go, LBtn(go.transform, "ButtonClose", "lobby_close", null));
            // The component returned is the same popup as above, fetched after Off is applied to
            // its object.
            return Off(go).GetComponent<UpgradeFractionPopup>();
        }

        static void BuildOffers(Transform canvas, Transform showAfter)
        {
            // The full popup's prefab is built first because the hint prefab stores it as
            // myFullPopupPrefab.
            GameObject full = Prefab("OfferFullPopup", p =>
            {
                OfferFullPopup popup = p.GetComponent<OfferFullPopup>();
                Transform t = p.transform;
                Set(popup, "blurMask", Ui("BlurMask", t, typeof(Image)));
                Label(t, "Title", "offer_circus_title");
                Set(popup, "progress", Ui("Progress", t, typeof(Image)).GetComponent<Image>());
                Set(popup, "timer", Label(t, "Timer"));
                Btn(t, "ButtonBuy", "offer_buy", popup, "OnPressedPurchase");
                Btn(t, "ButtonClose", "lobby_close", popup, "OnPressedClose");
                GameObject waiting = Ui("WaitingPopup", t);
                Label(waiting.transform, "Text", "offer_waiting");
                GameObject bad = Ui("BadBuyPopup", t);
                Label(bad.transform, "Text", "offer_bad_buy");
                // The OK button hides its own popup by calling SetActive with false on it.
                Btn(bad.transform, "ButtonOk", "offer_ok", bad, "SetActive", false);
                GameObject good = Ui("GoodBuyPopup", t);
                Label(good.transform, "Text", "offer_good_buy");
                Btn(good.transform, "ButtonOk", "offer_ok", popup, "OnPressedGoodBuyPopupClose");
                Set(popup, "waitingPopup", waiting);
                Set(popup, "badBuyPopup", bad);
                Set(popup, "goodBuyPopup", good);
                // The product id and token match the restorer's item and faction 2's BuyToken.
                Set(popup, "itemPurchaseId", Constants.PURCHASE_ITEM_UNLOCK_FRACTION_CIRCUS_ID);
                popup.BuyItemToken = Constants.BUY_FRACTION_CIRCUS_TOKEN;
            }, typeof(RectTransform), typeof(OfferFullPopup));

            GameObject hint = Prefab("OfferHintPopup", p =>
            {
                OfferHintPopup popup = p.GetComponent<OfferHintPopup>();
                Label(p.transform, "Title", "offer_circus_hint");
                Set(popup, "myFullPopupPrefab", full.GetComponent<OfferFullPopup>());
                Set(popup, "countDownTimer", Label(p.transform, "Timer"));
                Set(popup, "countDownTimerCircle", Ui("TimerCircle", p.transform, typeof(Image)).GetComponent<Image>());
                // The whole hint is a button, and a click calls OnPressedShowFullPopup by name.
                Call(p, popup, "OnPressedShowFullPopup");
            }, typeof(RectTransform), typeof(Image), typeof(Button), typeof(OfferHintPopup));

            OfferSystem offers = Root("OfferSystem", typeof(OfferSystem)).GetComponent<OfferSystem>();
            // Only index 2 has a hint, matching the circus's faction id of 2 in the carousel data;
            // indexes 0 and 1 stay null.
            Set(offers, "offerHintPopups", new OfferHintPopupBase[] { null, null, hint.GetComponent<OfferHintPopup>() });
            Set(offers, "rootForOffers", canvas);
            Set(offers, "showAfterThis", showAfter);
        }

        static GameObject BuildShop(Transform canvas, Transform topPanel)
        {
            GameObject go = Ui("Shop", canvas, typeof(ShopController));
            ShopController shop = go.GetComponent<ShopController>();
            Transform t = go.transform;
            Transform panels = Ui("Panels", t).transform;
            // The shop is given the lobby's TopPanel, the same panel that holds the server info
            // and restore purchases button.
            Set(shop, "topPanelFirstLine", topPanel);
            Set(shop, "buyCoinsButtonsBlock", Ui("BuyCoinsButtons", panels).transform);
            Set(shop, "reputationButtons", new[] { Ui("ReputationButtonLeft", panels).transform, Ui("ReputationButtonRight", panels).transform });
            Set(shop, "topBlock", Ui("TopBlock", panels).transform);
            Set(shop, "rightDescBlock", Ui("RightDescBlock", panels).transform);
            Set(shop, "appearTextBlock", Label(panels, "AppearTextBlock", "shop_appear").transform);

            Transform bagBlock = Ui("BagBlock", t).transform;
            // The bag button's transform, not the Button itself, is stored as buttonForDownscale;
            // a click calls TakeNowOpenBug.
            Set(shop, "buttonForDownscale", Btn(Ui("ButtonBlock", bagBlock).transform, "ButtonOpenBag", "shop_open_bag", shop.TakeNowOpenBug).transform);
            Transform bag = Ui("BagRoot", Ui("BagHolder", bagBlock).transform).transform;
            Ui("BagImage", bag, typeof(Image), typeof(Animator));
            Off(Ui("lightsRoot", bag));
            Set(shop, "bagRoot", bag);
            Set(shop, "bagImageFront", Ui("BagImageFront", bagBlock, typeof(Image)).transform);
            Set(shop, "bagJettonsCounterText", Label(bagBlock, "BagJettonsCounter"));

            Set(shop, "flyOutCoinPoint", Ui("FlyOutCoinPoint", t).transform);
            Set(shop, "flyBagCoinFromPos", Ui("FlyBagCoinFromPos", t).transform);
            Set(shop, "flyBagCenterPos", Ui("FlyBagCenterPos", t).transform);
            Set(shop, "rootForNewCoin", Ui("RootForNewCoin", t).transform);
            // Five coin points, each a direct child of the shop.
            var coinPoints = new Transform[5];
            for (int i = 0; i < coinPoints.Length; i++)
                coinPoints[i] = Ui("BagCoinPoint" + i, t).transform;
            Set(shop, "bagCoinPoints", coinPoints);
            GameObject coin = Ui("BagCoin", t);
            Ui("Image", coin.transform, typeof(Image));
            Obj("Particles", coin.transform, typeof(ParticleSystem));
            Set(shop, "bagCoinPrefab", coin);
            Set(shop, "bagCoinBacks", new[] { Tex("bag_coin_back") });
            // The full-screen button has no text; a click calls OnPressedToCoin, and its object is
            // stored rather than the Button.
            Set(shop, "fullScreenButton", Btn(t, "FullScreenButton", null, shop.OnPressedToCoin).gameObject);
            return Off(go);
        }
    }
}
