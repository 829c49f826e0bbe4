// The battle scene: its context root, the battle controller with its states, the game field and its
// cells, the fog of war, the ticks scanner, the view factory with its prefabs, the battle GUI, the
// network problems watch and the debug overlay. The camera shows the 18 by 32 arena on the
// 1080 by 1920 screen, one world unit a cell.
using System;
using System.Collections.Generic;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Core.GUI;
using Scripts.Core.SfxHelper;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Debugs;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Common;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle.States;
using Scripts.Scenes.Battle.Views;
using UnityEngine;
using UnityEngine.UI;
using static Example.Scenes;

namespace Example
{
    /// <summary>
    /// Builds the whole battle scene in code. Build does the wiring, and SetupFactory is shared
    /// with the lobby scene, which calls it with null roots.
    /// </summary>
    public static class BattleScene
    {
        /// <summary>
        /// Every object is created before Wake is called at the end. The scene's components get
        /// their references through Set calls made in between.
        /// </summary>
        public static void Build()
        {
            Root("BattleContextRoot", typeof(BattleContextRoot));
            // An orthographic size of 16 gives a view 32 units tall. On the 1080 by 1920 screen
            // the aspect is 0.5625, so the width is 32 × 0.5625 = 18 units, exactly the arena.
            Camera camera = MainCamera(new Vector3(0f, 0f, -10f));
            camera.orthographicSize = 16f;
            // These two points are where the results state moves the camera. Win sits at y -8 and
            // loss at y 8, halfway from the centre to the bottom and top edges.
            Transform zoom = Root("CameraPoints").transform;
            Transform win = Obj("CameraPointWin", zoom).transform;
            Transform loose = Obj("CameraPointLoose", zoom).transform;
            win.position = new Vector3(0f, -8f, -10f);
            loose.position = new Vector3(0f, 8f, -10f);

            // The corners at (-9, -16) and (9, 16) span 18 by 32 units around the origin. The same
            // two transforms are passed to the field, the fog and the debug factory, so all three
            // share one extent.
            GameField field = Root("GameField", typeof(GameField)).GetComponent<GameField>();
            Transform leftBottom = Obj("LeftBottom", field.transform).transform;
            Transform rightTop = Obj("RightTop", field.transform).transform;
            leftBottom.position = new Vector3(-9f, -16f, 0f);
            rightTop.position = new Vector3(9f, 16f, 0f);
            Transform cells = Obj("Cells", field.transform).transform;
            Transform entities = Obj("Entities", field.transform).transform;
            // The cell's enabled BoxCollider is what lets HostInput's click command reach a cell,
            // through OnMouseDown and OnMouseUp. The ButtonMessage names the field's OnCellClick
            // as its target, with an empty parameter.
            GameObject cell = Obj("Cell", cells, typeof(Cell), typeof(BoxCollider), typeof(ButtonMessage));
            Set(cell.GetComponent<Cell>(), "gridBase", Obj("GridBase", cell.transform));
            Set(cell.GetComponent<Cell>(), "green", Obj("Green", cell.transform));
            Set(cell.GetComponent<Cell>(), "red", Obj("Red", cell.transform));
            ButtonMessage toField = cell.GetComponent<ButtonMessage>();
            toField.target = field.gameObject;
            toField.targetFunc = "OnCellClick";
            toField.parameter = string.Empty;
            Set(field, "leftBottomFieldPos", leftBottom);
            Set(field, "rightTopFieldPos", rightTop);
            Set(field, "cellsRoot", cells);
            // The configured cell is handed to the field as its prefab through Off.
            Set(field, "cellPrefab", Off(cell));

            // The fog takes the same corner transforms as the field, so its cells cover the same
            // 18 by 32 area.
            FogOfWarSystem fog = Root("FogOfWarSystem", typeof(FogOfWarSystem)).GetComponent<FogOfWarSystem>();
            Set(fog, "viewRoot", Obj("FOWCells", fog.transform).transform);
            Set(fog, "fowCellPrefab", Off(Obj("FOWCell", fog.transform, typeof(FOWCell))));
            Set(fog, "leftBottomGameFieldPoint", leftBottom);
            Set(fog, "rightTopGameFieldPoint", rightTop);
            // FogRoot is made with new GameObject, not Root. The init state is given both it and
            // its plane.
            GameObject fogRoot = Off(new GameObject("FogRoot"));
            GameObject fogPlane = Obj("fogPlane", fogRoot.transform, typeof(MeshRenderer), typeof(FOWTileOffsetTexture));
            // The plane is scaled to 18 by 32 units, matching the field corners and the camera
            // view.
            fogPlane.transform.localScale = new Vector3(18f, 32f, 1f);

            Root("ArenaTicksScanner", typeof(ArenaTicksScanner));

            // Five audio objects sit under Sounds. Two go to the factory, and the win, loss and
            // music ones go to the results state.
            Transform sounds = Root("Sounds").transform;
            SoundWrapper click = Sound("SoundClick", sounds, typeof(SoundWrapper)).GetComponent<SoundWrapper>();
            SoundWrapper built = Sound("SoundConstructionComplete", sounds, typeof(SoundWrapper)).GetComponent<SoundWrapper>();
            SoundWrapper winSound = Sound("SoundWin", sounds, typeof(SoundWrapper)).GetComponent<SoundWrapper>();
            SoundWrapper looseSound = Sound("SoundLoose", sounds, typeof(SoundWrapper)).GetComponent<SoundWrapper>();
            MusicWrapper music = Sound("Music", sounds, typeof(MusicWrapper)).GetComponent<MusicWrapper>();

            // Active at load: the tutorial's second battle looks it up as the scene becomes active.
            GameObject canvas = new GameObject("CanvasGUI", typeof(RectTransform));
            // The upper panel holds the timer, ping and FPS labels, the debug button and the
            // network watch. The results state disables it as a whole.
            Transform up = Ui("UpPanel", canvas.transform).transform;
            Text timer = Label(up, "TimerValue");
            Text ping = Label(up, "PingValue");
            Text fps = Label(up, "FpsValue");
            GameObject down = Ui("DownPanel", canvas.transform);
            // The money label sits one level deeper, inside the moneys-info-block under the lower
            // panel.
            Text money = Label(Ui("moneys-info-block", down.transform).transform, "MoneysValue");
            Transform buttons = Ui("ButtonsRoot", down.transform).transform;
            BuildInfoPanels(canvas.transform);
            Transform preBuildingUi = Ui("PreBuildingUI", canvas.transform).transform;

            BattleViewFactory factory = Root("BattleViewFactory", typeof(BattleViewFactory)).GetComponent<BattleViewFactory>();
            // SetupFactory first writes an empty sounds array. The next line must come after it,
            // so the construction-complete and click sounds replace that array in that order.
            SetupFactory(factory, entities, buttons, preBuildingUi);
            Set(factory, "sounds", new[] { built, click });

            DebugFactory debug = Root("DebugFactory", typeof(DebugFactory)).GetComponent<DebugFactory>();
            // Each debug info prefab is tagged TAG_DEBUG_VIEW. It carries width and aggro child
            // transforms for its DebugView.
            Set(debug, "debugInfoPrefab", Prefab("DebugInfo", p =>
            {
                p.tag = Constants.TAG_DEBUG_VIEW;
                Set(p.GetComponent<DebugView>(), "widthTr", Obj("width", p.transform).transform);
                Set(p.GetComponent<DebugView>(), "aggroTr", Obj("aggro", p.transform).transform);
            }, typeof(DebugView)));
            Set(debug, "leftDownPos", leftBottom);
            Set(debug, "rightTopPos", rightTop);
            // The button with the battle_debug key calls the debug factory's OnPressedDebugMode
            // directly.
            Btn(up, "ButtonDebug", "battle_debug", debug.OnPressedDebugMode);

            Transform controller = Root("BattleController", typeof(BattleController)).transform;
            InitState init = Obj("InitState", controller, typeof(InitState)).GetComponent<InitState>();
            BattleState battle = Obj("BattleState", controller, typeof(BattleState)).GetComponent<BattleState>();
            ShowResultsState results = Obj("ShowResultsState", controller, typeof(ShowResultsState)).GetComponent<ShowResultsState>();
            // The states array is ordered init, battle, results.
            Set(controller.GetComponent<BattleController>(), "states", new BaseStateMachineState[] { init, battle, results });

            // The init state gets the field transform, both panels, the canvas and every fog
            // piece: the block, its texture, the plane and the root.
            Set(init, "gameFieldTr", field.transform);
            Set(init, "upPanel", up.gameObject);
            Set(init, "downPanel", (RectTransform)down.transform);
            Set(init, "canvasGUI", canvas);
            Set(init, "fowBlock", fogRoot);
            Set(init, "fogTexture", Tex("fog"));
            Set(init, "fogPlane", fogPlane.transform);
            Set(init, "fogRoot", fogRoot.transform);

            // The battle state receives the factory and the field wrapped in their container
            // types, not as plain references.
            Set(battle, "battleViewFactory", new IBattleViewFactoryContainer { Result = factory });
            Set(battle, "gameField", new IGameFieldContainer { Result = field });
            Set(battle, "rootForCreatingButtons", buttons);
            Set(battle, "timerValue", timer);
            Set(battle, "moneysValue", money);

            GameObject popup = Ui("ResultsPopup", canvas.transform, typeof(ResultsPopupController));
            // The three titles are passed in a fixed order: draw, win, loss.
            Set(popup.GetComponent<ResultsPopupController>(), "resTitle", new[]
            {
                Label(popup.transform, "TitleDraw", "battle_draw"), Label(popup.transform, "TitleWin", "battle_win"), Label(popup.transform, "TitleLoss", "battle_loss"),
            });
            Btn(popup.transform, "ButtonToLobby", "battle_to_lobby", results.OnGoToLobby);
            // The popup is built on the canvas and handed to the results state through Off, along
            // with its lobby button.
            Set(results, "resultsPopup", Off(popup).GetComponent<ResultsPopupController>());
            Set(results, "forDisable", new[] { up.gameObject, down });
            Set(results, "music", music);
            Set(results, "goodSound", winSound);
            Set(results, "looseSound", looseSound);
            Set(results, "mainCamera", camera.gameObject);
            // The zoom points follow the same win-then-loss order as the two sounds above.
            Set(results, "posCameraForZoom", new[] { win, loose });

            // The problems popup holds one label keyed battle_network_problems. It is given to the
            // watch together with the field object.
            GameObject problems = Ui("NetworkProblemsPopup", canvas.transform);
            Label(problems.transform, "Text", "battle_network_problems");
            // The watch sits on the upper panel by its ping and FPS texts, so the results state stops it with the panel.
            NetworkProblemsController watch = Obj("NetworkProblemsController", up, typeof(NetworkProblemsController)).GetComponent<NetworkProblemsController>();
            Set(watch, "networkProblemsPopup", problems);
            Set(watch, "gameFieldObject", field.gameObject);
            Set(watch, "pingValue", ping);
            Set(watch, "fpsValueText", fps);
            // Wake comes last, after every object and reference of the scene is in place.
            Wake();
        }

        /// <summary>
        /// Builds the two info panels on the canvas. The making panel holds a back image and three
        /// messages, and the entity panel holds separate unit and building blocks.
        /// </summary>
        static void BuildInfoPanels(Transform canvas)
        {
            GameObject making = Ui("MakingInfoPanel", canvas, typeof(MakingInfoPanel));
            Set(making.GetComponent<MakingInfoPanel>(), "back", Off(Ui("Back", making.transform, typeof(Image))));
            // The three messages are ordered not enough money, other building first, then queue
            // full. Each goes through Off.
            Set(making.GetComponent<MakingInfoPanel>(), "infoTexts", new[]
            {
                Off(Label(making.transform, "NotEnoughMoney", "battle_not_enough_money").gameObject),
                Off(Label(making.transform, "OtherBuildBefore", "battle_build_other_before").gameObject),
                Off(Label(making.transform, "QueueMaxLimit", "battle_queue_full").gameObject),
            });

            GameObject info = Ui("EntityInfoPanel", canvas, typeof(EntityInfoPanel));
            EntityInfoPanel panel = info.GetComponent<EntityInfoPanel>();
            GameObject unit = Ui("UnitBlock", info.transform);
            Set(panel, "unitBlock", unit);
            Set(panel, "unitName", Label(unit.transform, "UnitName"));
            Set(panel, "unitHealth", Label(unit.transform, "UnitHealth"));
            Set(panel, "unitStrength", Label(unit.transform, "UnitStrength"));
            Set(panel, "unitDesc", Label(unit.transform, "UnitDesc", "battle_unit_desc"));
            GameObject building = Ui("BuildingBlock", info.transform);
            Set(panel, "buildingBlock", building);
            Set(panel, "buildingProducePrice", Label(building.transform, "ProducePrice", "battle_produces"));
            // Four slot images, Slot0 to Slot3, are made under the building block and passed as
            // one array.
            var slots = new Image[4];
            for (int i = 0; i < slots.Length; i++)
                slots[i] = Ui("Slot" + i, building.transform, typeof(Image)).GetComponent<Image>();
            Set(panel, "slotImages", slots);
        }

        // The factory of both scenes: the lobby one only looks entity data up; the battle one makes
        // the views, buttons and effects under the given roots.
        internal static void SetupFactory(BattleViewFactory factory, Transform entities, Transform buttons, Transform preBuildingUi)
        {
            // Entity data is set on both paths, so the lobby can look entities up even when
            // nothing is built under a root.
            Set(factory, "entityData", Entities());
            Set(factory, "sounds", new SoundWrapper[0]);
            // A null entities root marks the lobby case. The three prefab arrays are set empty,
            // and none of the root or material fields is set.
            if (entities == null)
            {
                Set(factory, "processAnimations", new GameObject[0]);
                Set(factory, "miningEffects", new GameObject[0]);
                Set(factory, "entityAdditionPrefabs", new GameObject[0]);
                return;
            }
            Set(factory, "rootForBuilding", entities);
            Set(factory, "rootForCreateButtons", buttons);
            Set(factory, "rootForPreBuildingUI", preBuildingUi);
            // The pre-building material takes the shader found under the name PreBuilding.
            Set(factory, "preBuildingMaterial", new Material(Shader.Find("PreBuilding")));
            // The array holds two progress prefabs in this order. unitMaking has a progress line
            // inside its back, a text and three icons, icon1 to icon3, each with an img child.
            // construction has a progress circle and a life front under rootForLife.
            Set(factory, "processAnimations", new[]
            {
                Prefab("unitMaking", p =>
                {
                    Ui("progress_line", Ui("progress_line_back", p.transform, typeof(Image)).transform, typeof(Image));
                    Label(p.transform, "Text");
                    for (int i = 1; i <= 3; i++)
                        Ui("img", Ui("icon" + i, p.transform).transform, typeof(Image));
                }, typeof(RectTransform)),
                Prefab("construction", p =>
                {
                    Ui("progressCircle", p.transform, typeof(Image));
                    Ui("life_front", Ui("rootForLife", p.transform).transform, typeof(Image));
                }, typeof(RectTransform)),
            });
            // The pop-up's clip rises on root and, at its end, removes the pop-up.
            Set(factory, "miningEffects", new[] { Prefab("miningPopup", p =>
            {
                GameObject root = Ui("root", p.transform, typeof(Animator), typeof(DestroyGameObject), typeof(ClipEvent));
                Label(root.transform, "Text");
                // DestroyGameObject is pointed at the pop-up's top object p, not at root, so the
                // removal takes the whole pop-up.
                Set(root.GetComponent<DestroyGameObject>(), "_gameObject", p);
                // The clip event fires DestroyNow 1.5 seconds in.
                Set(root.GetComponent<ClipEvent>(), "time", 1.5f);
                Set(root.GetComponent<ClipEvent>(), "method", "DestroyNow");
            }, typeof(RectTransform)) });
            // The create button has a Button and an EntityDragHandler on one object. This makes it
            // a target for both HostInput's click and its drag commands.
            Set(factory, "buttonCreateEntity", Prefab("ButtonCreateEntity", p =>
            {
                ButtonActorInfo info = p.GetComponent<ButtonActorInfo>();
                Set(info, "iconColor", Ui("IconColor", p.transform, typeof(Image)).GetComponent<Image>());
                Set(info, "iconBW", Ui("IconBW", p.transform, typeof(Image)).GetComponent<Image>());
                Set(info, "bottomBackline", Ui("BottomBackline", p.transform, typeof(Image)));
                GameObject price = Ui("Price", p.transform);
                Set(info, "price", price);
                Set(info, "prices", new[] { Label(price.transform, "PriceText") });
                Set(info, "disableIconMoneys", Ui("DisableIconMoneys", p.transform, typeof(Image)));
                Set(info, "disableIconProduce", Ui("DisableIconProduce", p.transform, typeof(Image)));
            }, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ButtonActorInfo), typeof(EntityDragHandler)));
            Set(factory, "buttonUpgradeEntity", Prefab("ButtonUpgradeEntity", p =>
            {
                Label(p.transform, "Text", "battle_upgrade");
                Set(p.GetComponent<ButtonUpgrade>(), "enableImg", Ui("EnableImg", p.transform, typeof(Image)));
                Set(p.GetComponent<ButtonUpgrade>(), "disableImg", Ui("DisableImg", p.transform, typeof(Image)));
            }, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ButtonUpgrade)));
            Set(factory, "selectedBuildingPrefab", Prefab("selection", p => { }));
            // The entries are positional. The null fills index 3, which keeps UnitDieEffect at
            // index 4.
            Set(factory, "entityAdditionPrefabs", new[]
            {
                // Made on the hidden ruin of the main building: the fire's first play, at that moment, is
                // skipped; it burns when the ruin shows, and the blast removes itself after its flash.
                Prefab("ExplosionAndFire", p =>
                {
                    Set(p.GetComponent<PlayToParticles>(), "skipFirstPlay", true);
                    Set(p.GetComponent<PlayToParticles>(), "systems", new[] { p.GetComponent<ParticleSystem>() });
                    Set(p.GetComponent<ClipEvent>(), "method", "Play");
                    // The blast is its own particle system under the fire. Its clip event calls
                    // DestroyNow after 2 seconds.
                    GameObject blast = Obj("Blast", p.transform, typeof(ParticleSystem), typeof(DestroyMyself), typeof(ClipEvent));
                    Set(blast.GetComponent<ClipEvent>(), "time", 2f);
                    Set(blast.GetComponent<ClipEvent>(), "method", "DestroyNow");
                }, typeof(ParticleSystem), typeof(PlayToParticles), typeof(ClipEvent)),
                Prefab("FOWPlane", p => { }, typeof(FOWPlaneController)),
                Prefab("BuildingDirt", p => { }),
                null,
                Prefab("UnitDieEffect", p => p.GetComponent<UnitDieEffectController>().enabled = false, typeof(UnitDieEffectController)),
            });
        }

        // An entity data, with a placeholder prefab, for every unit and building the server's
        // setup data names.
        static EntityData[] Entities()
        {
            var list = new List<EntityData>();
            // Without a GameData object the loop runs over an empty array, and the factory gets no
            // entity data.
            GameData gameData = UnityEngine.Object.FindObjectOfType<GameData>();
            foreach (ItemData item in gameData != null ? gameData.Items : new ItemData[0])
            {
                // Only items whose type is unit or building become entities. All other types are
                // skipped.
                if (item.Type != Constants.CONDITION_TYPE_UNIT && item.Type != Constants.CONDITION_TYPE_BUILDING)
                    continue;
                // The alias names the prefab and both icon textures. For example, an alias A uses
                // textures A and A_bw.
                string alias = CommonHelper.GetAlias(item);
                list.Add(new EntityData
                {
                    alias = alias, TypeId = (int)item.Id, colorIcon = Tex(alias), bwIcon = Tex(alias + "_bw"),
                    prefab = item.Type == Constants.CONDITION_TYPE_UNIT ? UnitPrefab(item, alias) : BuildingPrefab(item, alias),
                });
            }
            return list.ToArray();
        }

        static GameObject BuildingPrefab(ItemData item, string alias)
        {
            // The building's view type is chosen by sub-type: BuildingMainView for the main
            // building, ClownCannonView for the clown cannon, and BuildingView for everything
            // else.
            Type view = item.SubType == Constants.BUILDING_TYPE_MAIN_BUILDING ? typeof(BuildingMainView)
                : item.SubType == Constants.BUILDING_TYPE_CLOWN_CANNON ? typeof(ClownCannonView) : typeof(BuildingView);
            return Prefab(alias, p =>
            {
                // At one world unit a cell, the 2 by 2 collider covers four cells.
                p.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
                Set(p.GetComponent<BuildingView>(), "model", Obj("model", p.transform, typeof(MeshRenderer)).transform);
                // Only the clown cannon also gets a boom particle system as its boomParticles.
                if (view == typeof(ClownCannonView))
                    Set(p.GetComponent<ClownCannonView>(), "boomParticles", Obj("boom", p.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
                LifeBar(p.transform);
            }, view, typeof(BoxCollider));
        }

        static GameObject UnitPrefab(ItemData item, string alias)
        {
            // The clown unit id gets ClownView, and every other unit gets UnitView.
            Type view = item.Id == Constants.ENTITY_TYPE_ID_UNIT_CLOWN ? typeof(ClownView) : typeof(UnitView);
            return Prefab(alias, p =>
            {
                Transform aniRoot = Obj("aniRoot", p.transform).transform;
                Animator animator = Obj("model", aniRoot, typeof(Animator)).GetComponent<Animator>();
                // The animator gets a controller with a single attack clip, 0.5 seconds long,
                // named ANIMATION_NAME_ATTACK.
                animator.runtimeAnimatorController = new RuntimeAnimatorController
                {
                    animationClips = new[] { new AnimationClip { name = Constants.ANIMATION_NAME_ATTACK, length = 0.5f } },
                };
                Set(p.GetComponent<UnitView>(), "aniRoot", aniRoot);
                LifeBar(p.transform);
            }, view, typeof(SphereCollider), typeof(AudioSource), typeof(SoundWrapper));
        }

        static void LifeBar(Transform entity)
        {
            // Under each entity, a CanvasEntityGUI holds a LifeBar. Its LifeViewController is
            // given the LifeBlock and the LifeProgress image inside it.
            GameObject bar = Ui("LifeBar", Ui("CanvasEntityGUI", entity).transform, typeof(LifeViewController));
            GameObject block = Ui("LifeBlock", bar.transform);
            Set(bar.GetComponent<LifeViewController>(), "lifeBlock", block);
            Set(bar.GetComponent<LifeViewController>(), "lifeProgressImg", Ui("LifeProgress", block.transform, typeof(Image)).GetComponent<Image>());
        }
    }
}
