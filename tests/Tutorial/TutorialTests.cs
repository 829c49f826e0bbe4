using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Game.Network.Common;
using Core.Game.Network.Meta;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Meta.Requests;
using Example;
using Scripts.Common;
using Scripts.Common.TutorialSystem;
using Scripts.Core.PHPServer;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.GUI;
using Tests.Support;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Tutorial
{
    /// <summary>
    /// Jobs 29-30: the tutorial on a first launch (no saved step) and after restarts, played with
    /// the example's typed input against the server stand-in, and its step path posted to the
    /// analytics API. Tutorial battles are cut short through the server's battle time.
    /// </summary>
    public class TutorialTests : GameTest
    {
        const string STEP = "TutorialActualStepToken";
        const string USER = "USER_ID";

        public TutorialTests()
        {
            Server.Settings.BuildMs = 300;
            ForgetTracker();
        }

        // The wrapper keeps the tracker it found first; a test engine starts a new one each run.
        static void ForgetTracker()
        {
            typeof(AnalyticsWrapper).GetField("meTutorialAnalytics", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        // The app is closed and opened again: the engine starts over, PlayerPrefs and the server stay.
        void Restart()
        {
            EngineHost.Reset();
            ForgetTracker();
            Scenes.RegisterAll();
            StartGame();
        }

        static Scripts.Common.TutorialSystem.Tutorial Tutor()
        {
            return Object.FindObjectOfType<Scripts.Common.TutorialSystem.Tutorial>();
        }

        static bool Shown(string name)
        {
            return GameObject.Find(name) != null;
        }

        void WaitFor(string name, float seconds = 10)
        {
            Assert.True(RunUntil(() => Shown(name), seconds), name + " is not shown");
        }

        // Taps the named object once it shows (a mascot phrase, a button, a building).
        void Tap(string name, float seconds = 10)
        {
            WaitFor(name, seconds);
            Type("click " + name);
        }

        // Taps a build button once it is enabled, as a player waits for it to light up.
        void TapEnabled(string button)
        {
            WaitFor(button);
            Assert.True(RunUntil(() => GameObject.Find(button).GetComponent<ButtonActorInfo>().MeEnabled, 5));
            Type("click " + button);
        }

        // Drags a build button onto cell (x, y), the finger below it as the drag handler expects.
        void DragTo(string button, int x, int y)
        {
            WaitFor(button.Split('#')[0]);
            Cell cell = Object.FindObjectsOfType<Cell>().First(c => c.Pos == new Vector2Int(x, y));
            Vector3 at = Camera.main.WorldToScreenPoint(cell.transform.position) - Scripts.Common.Constants.DRAGNDROP_FINGER_OFFSET;
            Type(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", button, at.x, at.y));
        }

        [Fact]
        public void FirstLaunchRunsBothTutorialBattlesToCompletion()
        {
            Server.Settings.BattleSeconds = 20;
            StartGame();

            // phase_1: four phrases, three swordsmen from the barracks (41), a clown from the cannon (59).
            Assert.True(RunUntil(() => InScene("battle"), 15));
            // The field's first tick has come, as a player sees it before reading on.
            Assert.True(RunUntil(() => Shown("barracks(Clone)") && Shown("cannon(Clone)")));
            for (int step = 0; step < 4; step++)
                Tap("MascotPhrase" + step + "(Clone)");
            WaitFor("MascotPhrase4(Clone)");
            Tap("barracks(Clone)");
            WaitFor("MascotPhrase5(Clone)");
            for (int unit = 0; unit < 3; unit++)
                TapEnabled("ButtonCreateEntity(Clone)");
            WaitFor("MascotPhrase6(Clone)");
            Tap("cannon(Clone)");
            WaitFor("MascotPhrase7(Clone)");
            TapEnabled("ButtonCreateEntity(Clone)");
            Assert.True(RunUntil(() => Tutor().State == 4));
            Tap("ButtonToLobby", 60);

            // The lobby's mascots lead to the red battle button, which starts phase_2.
            Assert.True(RunUntil(() => InScene("lobby") && PlayerPrefs.GetInt(STEP) == 1));
            Tap("MascotPhrase8(Clone)");
            WaitFor("MascotPhrase9(Clone)");
            Server.Settings.StartMoney = 1000;
            Type("click Button_BattleRed");

            // phase_2: the gold mine dragged and built, then barracks and a swordsman from them.
            Assert.True(RunUntil(() => InScene("battle"), 10));
            WaitFor("MascotPhrase10(Clone)");
            Assert.True(RunUntil(() => !Shown("ScreenLocker")));
            Type("click MascotPhrase10(Clone)");
            Tap("MascotPhrase11(Clone)");
            WaitFor("MascotPhrase12(Clone)");
            Assert.Equal(2, PlayerPrefs.GetInt(STEP));
            // A drop on the fogged enemy side fails: the prompt stays for another try.
            DragTo("ButtonCreateEntity(Clone)", 4, 2);
            WaitFor("MascotPhrase12(Clone)");
            DragTo("ButtonCreateEntity(Clone)", 4, 27);
            Tap("MascotPhrase13(Clone)");
            WaitFor("MascotPhrase14(Clone)");
            DragTo("ButtonCreateEntity(Clone)#2", 11, 27);
            Tap("MascotPhrase15(Clone)");
            WaitFor("MascotPhrase16(Clone)");
            Tap("barracks(Clone)");
            WaitFor("MascotPhrase17(Clone)");
            TapEnabled("ButtonCreateEntity(Clone)");
            Assert.True(RunUntil(() => Tutor().State == 6));
            Tap("ButtonToLobby", 60);

            // Back in the lobby: the PVP guidance, then completion; the last tap starts a fight.
            Assert.True(RunUntil(() => InScene("lobby") && PlayerPrefs.GetInt(STEP) == 3));
            Tap("MascotPhrase18(Clone)");
            WaitFor("MascotPhrase20(Clone)");
            Type("click ButtonModePVP");
            WaitFor("MascotPhrase21(Clone)");
            Type("click Button_BattleRed");
            Assert.True(RunUntil(() => Tutor() == null));
            Assert.Equal(-1, PlayerPrefs.GetInt(STEP));
            Assert.Contains("Waiting", GameObject.Find("ButtonCurrentMode/Text").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void SavedStepResumesTheTutorialAfterARestart()
        {
            PlayerPrefs.SetInt(STEP, 1);
            StartGame();
            WaitFor("MascotPhrase8(Clone)", 15);
            Assert.True(InScene("lobby"));
            Assert.Equal(4, Tutor().State);

            PlayerPrefs.SetInt(STEP, 2);
            Restart();
            WaitFor("MascotPhrase10(Clone)", 15);
            Assert.True(InScene("battle"));
            Assert.Equal(5, Tutor().State);

            PlayerPrefs.SetInt(STEP, 3);
            Restart();
            WaitFor("MascotPhrase18(Clone)", 15);
            Assert.True(InScene("lobby"));
            Assert.Equal(6, Tutor().State);
        }

        [Fact]
        public void RunningBattleAtStartIsLeftAndThePreloaderGoesOn()
        {
            PlayerPrefs.SetString(USER, "tutorial-player");
            StartGame();
            Assert.True(RunUntil(() => InScene("battle"), 15));
            string left = Object.FindObjectOfType<ServerConnectionWrapper>().ArenaToken;
            string user = PlayerPrefs.GetString(USER);

            // A tutorial in progress goes on with a new user id at start; the app is opened again.
            Restart();
            Assert.True(RunUntil(() => InScene("battle") && Tutor().State == 2, 15));
            Assert.NotEqual(user, PlayerPrefs.GetString(USER));

            // The server now answers with the new user's tutorial battle, not the left one.
            string current = null;
            Object.FindObjectOfType<MetaServer>().Send<EmptyRequestPayload, GetCurrentArenaResponsePayload>(new GetCurrentArenaRequest(),
                (s, t, p) => current = p.token);
            Assert.True(RunUntil(() => current != null, 5));
            Assert.NotEqual(left, current);
            Assert.Equal(Object.FindObjectOfType<ServerConnectionWrapper>().ArenaToken, current);
        }

        [Fact]
        public void StepPathIsPostedEveryFiveSecondsUntilOneLastPostAfterCompletion()
        {
            PlayerPrefs.SetInt(STEP, 3);
            StartGame();
            WaitFor("MascotPhrase18(Clone)", 15);
            string user = PlayerPrefs.GetString("MeTutorialAnalytics_Udid");
            Assert.True(RunUntil(() => Server.TutorialPath(user) == "18"));
            Assert.True(Time.time >= 5);

            Type("click MascotPhrase18(Clone)");
            Assert.True(RunUntil(() => Server.TutorialPath(user) != "18"));
            Assert.StartsWith("18,19", Server.TutorialPath(user));
            WaitFor("MascotPhrase20(Clone)");
            Type("click ButtonModePVP");
            WaitFor("MascotPhrase21(Clone)");
            Type("click Button_BattleRed");
            Assert.True(RunUntil(() => Tutor() == null));
            Assert.True(RunUntil(() => Server.TutorialPath(user) == "18,19,20,21"));
            Assert.Equal(1, PlayerPrefs.GetInt("MeTutorialAnalytics_Stopped"));
        }

        [Fact]
        public void RepeatedStepCutsThePathBackToIt()
        {
            var tracker = new GameObject("MeTutorialAnalytics", typeof(MeTutorialAnalytics), typeof(HTTPRequest)).GetComponent<MeTutorialAnalytics>();
            RunFor(0.1f);
            tracker.InitAndStart("p", "1", "en");
            foreach (int step in new[] { 8, 9, 10, 11, 9 })
                tracker.AddTutorialStep(step);

            RunFor(5.1f);
            Assert.Equal("8,9", PlayerPrefs.GetString("MeTutorialAnalytics_CurrentPath"));
        }

        [Fact]
        public void SignatureOverSortedKeysIsTheOneTheServerChecks()
        {
            var request = new GameObject("HTTPRequest", typeof(HTTPRequest)).GetComponent<HTTPRequest>();
            RunFor(0.1f);
            HTTPRequest.urlApi = HostSettings.AnalyticsUrl;
            var fields = new Dictionary<string, string> { { "user_id", "u1" }, { "tutorial_path", "0,1" }, { "lang", "en" } };
            string answer = null;

            HTTPRequest.secretKey = Server.Settings.Secret;
            request.Request("setMyTutorial", fields, a => answer = a);
            Assert.True(RunUntil(() => answer != null, 5));
            Assert.Contains("\"ok\"", answer);
            Assert.Equal("0,1", Server.TutorialPath("u1"));
        }
    }
}
