/*
 * Exercises the battle's build list: each test sets the arena's money and timing, enters the
 * battle, then reads the ButtonActorInfo components under ButtonsRoot or presses buttons through
 * Type commands. Buildings come either from direct requests (Build) or from the drag handler's
 * pointer calls. Waits for views, hints, queue icons, money text and popups all go through
 * RunUntil with a limit, so a missing change fails on timeout instead of hanging.
 */
using System.Linq;
using Scripts.Common;
using Scripts.Core.GUI;
using Scripts.Scenes.Battle.GUI;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Battle
{
    /// <summary>Jobs 20 to 23: the build list, units made, buildings placed and the info panel.</summary>
    public class BuildTests : BattleTest
    {
        static ButtonActorInfo[] Buttons()
        {
            // Only ButtonActorInfo children of ButtonsRoot are counted; the upgrade button is not
            // among them, so a mine's list reads as empty.
            return Go("ButtonsRoot").GetComponentsInChildren<ButtonActorInfo>();
        }

        // The castle is selected at start; its buttons are ready once their Start has run.
        ButtonActorInfo[] CastleButtons()
        {
            // Waiting for three buttons confirms the castle's selection has filled the list before
            // it is read.
            Assert.True(RunUntil(() => Buttons().Length == 3, 3));
            RunFor(0.1f);
            return Buttons();
        }

        [Fact]
        public void BuildingListsItsReceiptsGreyedByPrerequisiteAndMoneyWithHints()
        {
            QuickArena(100);
            EnterBattle();
            ButtonActorInfo[] castle = CastleButtons();
            Assert.Equal(new long[] { BUILD_MINE, BUILD_BARRACKS, 46 }, castle.Select(b => b.Receipt.Id));
            // With 100 in hand, the mine and the third button are usable, while the barracks is
            // greyed only by its prerequisite, so its money flag stays false.
            Assert.True(castle[0].MeEnabled && castle[2].MeEnabled);
            Assert.False(castle[1].MeEnabled);
            Assert.True(castle[1].BuildOtherBefore);
            Assert.False(castle[1].NotEnoughMoney);
            // The click lands on the greyed barracks button and brings up the hint matching its
            // flag.
            Type("click ButtonCreateEntity(Clone)#2");
            Assert.NotNull(Go("OtherBuildBefore"));

            Build(BUILD_MINE, MINE, 27, 4);
            // The mine costs 50 of the 100 (see the 810 sum below), leaving 50 against the
            // barracks' 80, so the reason switches to money once a tick carries the new state.
            Assert.True(RunUntil(() => castle[1].NotEnoughMoney && !castle[1].BuildOtherBefore, 6));
            Type("click ButtonCreateEntity(Clone)#2");
            Assert.NotNull(Go("NotEnoughMoney"));
            Assert.Null(Go("OtherBuildBefore"));

            // A mine produces nothing: its list is the upgrade button alone.
            Type("click mine(Clone)");
            Assert.True(RunUntil(() => Buttons().Length == 0, 1));
            Assert.NotNull(Go("ButtonUpgradeEntity(Clone)"));
        }

        [Fact]
        public void UnitButtonQueuesUnitsUpToThreeAndTheUnitAppears()
        {
            QuickArena();
            EnterBattle();
            Build(BUILD_MINE, MINE, 27, 4);
            BaseEntityView barracks = Build(BUILD_BARRACKS, BARRACKS, 27, 12);
            Type("click barracks(Clone)");
            Assert.True(RunUntil(() => Buttons().Length == 2, 2));
            RunFor(0.1f);
            Assert.Equal(TRAIN_SWORDSMAN, Buttons()[0].Receipt.Id);

            // The fourth press goes past the three-unit limit and brings up the QueueMaxLimit hint
            // instead of another request.
            for (int i = 0; i < 4; i++)
                Type("click ButtonCreateEntity(Clone)");
            Assert.NotNull(Go("QueueMaxLimit"));
            Transform making = null;
            // A lit icon3 means the queue's third slot is filled; making is assigned inside the
            // lambda so the lookups below can use it.
            Assert.True(RunUntil(() => (making = barracks.transform.Find("unitMaking(Clone)")) != null && making.Find("icon3").gameObject.activeSelf, 2));
            Image progress = making.Find("progress_line_back/progress_line").GetComponent<Image>();
            // The bar is sampled after a short run, so the baseline is a tick's value and the wait
            // proves it grows.
            RunFor(0.1f);
            float before = progress.fillAmount;
            Assert.True(RunUntil(() => progress.fillAmount > before, 2));

            Assert.True(RunUntil(() => View(SWORDSMAN) != null, 10));
            // The next unit's bar starts over.
            Assert.True(RunUntil(() => progress.fillAmount < 0.5f, 1));
            // Three units paid, the fourth never sent: 1000 - 50 - 80 - 3 * 20.
            Assert.True(RunUntil(() => Text("MoneysValue") == "810", 1));
            // One unit has left the queue, so the third slot's icon goes dark.
            Assert.False(making.Find("icon3").gameObject.activeSelf);
        }

        // All the money spent on the barracks: a greyed unit button queues nothing, however often pressed.
        [Fact]
        public void GreyedUnitButtonQueuesNothing()
        {
            // 130 is the mine's 50 plus the barracks' 80 from the sum in the test above, so
            // nothing is left for a unit.
            QuickArena(130);
            EnterBattle();
            Build(BUILD_MINE, MINE, 27, 4);
            Build(BUILD_BARRACKS, BARRACKS, 27, 12);
            Type("click barracks(Clone)");
            Assert.True(RunUntil(() => Buttons().Length == 2, 2));
            RunFor(0.1f);
            Assert.True(Buttons()[0].NotEnoughMoney);

            for (int i = 0; i < 4; i++)
                Type("click ButtonCreateEntity(Clone)");
            Assert.NotNull(Go("NotEnoughMoney"));
            // No press queued anything, so the limit hint never appears.
            Assert.Null(Go("QueueMaxLimit"));
        }

        [Fact]
        public void DraggedBuildingLightsCellsAndIsBuiltWhereDropped()
        {
            // A one-second build keeps the mine under construction long enough to watch its ring
            // drain.
            Server.Settings.BuildMs = 1000;
            EnterBattle();
            GameObject button = CastleButtons()[0].gameObject;
            var drag = button.GetComponent<EntityDragHandler>();
            var ev = new PointerEventData { position = button.transform.position };
            // The handler is driven by hand with one event, in the order a real drag sends: down,
            // begin, drag, end, up.
            drag.OnPointerDown(ev);
            drag.OnBeginDrag(ev);
            Assert.NotNull(Find<PreBuildingModeController>());

            // DragTo takes x as the column and y as the row; (8, 29) is the own castle's cell at i
            // 29, j 8, hence red.
            DragTo(drag, 8, 29);
            Assert.True(CellAt(8, 29).transform.Find("Red").gameObject.activeSelf);
            DragTo(drag, 4, 10);
            Assert.True(CellAt(4, 10).transform.Find("Red").gameObject.activeSelf);
            // Cells (4, 27) and (5, 28) both turn green, the 2x2 block the mine would cover, and
            // leaving (4, 10) clears its red.
            DragTo(drag, 4, 27);
            Assert.True(CellAt(4, 27).transform.Find("Green").gameObject.activeSelf);
            Assert.True(CellAt(5, 28).transform.Find("Green").gameObject.activeSelf);
            Assert.False(CellAt(4, 10).transform.Find("Red").gameObject.activeSelf);
            drag.OnEndDrag(ev);
            drag.OnPointerUp(ev);

            Assert.True(RunUntil(() => View(MINE) != null, 2));
            BaseEntityView mine = View(MINE);
            // Dropped over cell (4, 27), the mine stands at i 27, j 4: the row becomes i and the
            // column j.
            Assert.Equal(27, mine.Entity.i);
            Assert.Equal(4, mine.Entity.j);
            Assert.Null(Find<PreBuildingModeController>());
            Assert.NotNull(mine.GetComponent<UnderConstructionProcess>());
            Image ring = mine.transform.Find("construction(Clone)/progressCircle").GetComponent<Image>();
            float before = ring.fillAmount;
            Assert.True(RunUntil(() => ring.fillAmount < before, 2));

            Assert.True(RunUntil(() => mine.GetComponent<UnderConstructionProcess>() == null, 5));
            RunFor(0.1f);
            Assert.True(Go("SoundConstructionComplete").GetComponent<AudioSource>().isPlaying);
            // The first completed stack (10 every 4 s) pops up over the mine.
            Assert.True(RunUntil(() => Go("miningPopup(Clone)") != null, 20));
            Assert.Equal("+10", Go("miningPopup(Clone)").transform.Find("root/Text").GetComponent<Text>().text);
        }

        // The pointer over the middle of cell (x, y), the finger held below it.
        static void DragTo(EntityDragHandler drag, int x, int y)
        {
            // Input.mousePosition is set as well as the event's position, so code reading either
            // sees the same point.
            Input.mousePosition = Camera.main.WorldToScreenPoint(CellAt(x, y).transform.position) - Constants.DRAGNDROP_FINGER_OFFSET;
            drag.OnDrag(new PointerEventData { position = Input.mousePosition });
        }

        [Fact]
        public void LongPressOnBuildButtonShowsEntityInfoForTwoSeconds()
        {
            EnterBattle();
            CastleButtons();
            // The first castle button is the mine's receipt, a building, so only the building
            // block shows.
            Type("hold ButtonCreateEntity(Clone) 1.2");
            Assert.NotNull(Go("EntityInfoPanel"));
            Assert.NotNull(Go("BuildingBlock"));
            Assert.Null(Go("UnitBlock"));
            float shown = Time.time;
            Assert.True(RunUntil(() => Go("EntityInfoPanel") == null, 4));
            // The time is taken after the hold returns, so the range is loose around the two
            // seconds.
            Assert.InRange(Time.time - shown, 0.6f, 2.1f);
        }
    }
}
