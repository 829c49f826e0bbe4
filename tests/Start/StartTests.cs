/*
 * Runs the example's scenes end to end: each test loads the preloader through GameTest against the
 * local server and follows it, usually into the lobby. Results are read from scene objects,
 * PlayerPrefs, the reflected state of components and the three SDK event logs. The constructor
 * clears the system-language variable and the event logs so each test sees only its own, and
 * Dispose clears the variable again before the engine and server are torn down. Tests that need
 * the lobby mark the tutorial finished before the preloader starts.
 */
using System;
using System.IO;
using Example;
using Facebook.Unity;
using GameAnalyticsSDK;
using Scripts.Common;
using Scripts.Core.IAPWrapper;
using Scripts.Core.Localizations;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

namespace Tests.Start
{
    /// <summary>The game's start (issue 5) and jobs 6, 7, 31, 32 and 33, in the example's scenes against the server stand-in.</summary>
    public class StartTests : GameTest
    {
        /// <summary>
        /// The environment variable the tests set to choose the system language the game sees.
        /// </summary>
        const string LANGUAGE = "UNITY_SYSTEM_LANGUAGE";

        public StartTests()
        {
            Environment.SetEnvironmentVariable(LANGUAGE, null);
            FB.LoggedEvents.Clear();
            GameAnalytics.LoggedEvents.Clear();
            Analytics.LoggedEvents.Clear();
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable(LANGUAGE, null);
            base.Dispose();
        }

        /// <summary>
        /// FinishTutorial comes before StartGame so that the start goes to the lobby; reaching it
        /// is given 15 seconds of game and real time.
        /// </summary>
        void ToLobby()
        {
            FinishTutorial();
            StartGame();
            Assert.True(RunUntil(() => InScene("lobby"), 15));
        }

        /// <summary>
        /// Throws if no active object has this name.
        /// </summary>
        static string TextOf(string name)
        {
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        static bool Playing(string name)
        {
            return GameObject.Find(name).GetComponent<AudioSource>().isPlaying;
        }

        /// <summary>
        /// Used here in place of GameTest's Type. This version ignores the command's result and
        /// output, then runs one 1/30 s frame so the click has taken effect before the next
        /// assertion.
        /// </summary>
        static void Type(string command)
        {
            HostInput.Execute(command, TextWriter.Null);
            EngineHost.RunFrame(1f / 30);
        }

        // Job 6.
        [Fact]
        public void PreloaderKeepsTheUserIdConnectsPurchasesAndLoadsTheLobby()
        {
            PlayerPrefs.SetString("USER_ID", "returning-player");
            ToLobby();

            Assert.Equal("returning-player", PlayerPrefs.GetString("USER_ID"));
            Assert.Equal(SystemLanguage.English, LocalizationManager.instance.GetCurrentLanguage());
            // Finding the unlock product among the store's products shows the purchase system has
            // connected.
            var purchases = UnityEngine.Object.FindObjectOfType<PurchaseSystem>();
            Assert.Contains(purchases.Products, p => p.definition.id == Constants.PURCHASE_ITEM_UNLOCK_FRACTION_CIRCUS_ID);
        }

        // The new id is the one the server is asked with, and it is kept.
        [Fact]
        public void TutorialInProgressDropsTheStoredUserId()
        {
            // Without FinishTutorial the tutorial is still in progress at start.
            PlayerPrefs.SetString("USER_ID", "tutorial-player");
            StartGame();
            // The event for preloader step 3 is the point this test waits for before reading the
            // id.
            Assert.True(RunUntil(() => FB.LoggedEvents.Contains("fb_mobile_show_preloader step=3"), 5));

            // Reads the id the connection wrapper holds, from its private field.
            string sent = (string)typeof(ServerConnectionWrapper).GetField("userId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(UnityEngine.Object.FindObjectOfType<ServerConnectionWrapper>());
            Assert.NotEqual("tutorial-player", sent);
            Assert.Equal(PlayerPrefs.GetString("USER_ID"), sent);
            Assert.NotEmpty(sent);
        }

        [Fact]
        public void OtherLanguagesGetEnglish()
        {
            Environment.SetEnvironmentVariable(LANGUAGE, "German");
            StartGame();
            // By preloader step 2 the loading text is on screen.
            Assert.True(RunUntil(() => FB.LoggedEvents.Contains("fb_mobile_show_preloader step=2"), 5));

            Assert.Equal(SystemLanguage.English, LocalizationManager.instance.GetCurrentLanguage());
            Assert.Equal("Loading...", TextOf("TextLoading"));
        }

        // Job 7.
        [Fact]
        public void TextsFontsAndSpritesShowTheChosenLanguage()
        {
            Environment.SetEnvironmentVariable(LANGUAGE, "Russian");
            StartGame();
            Assert.True(RunUntil(() => FB.LoggedEvents.Contains("fb_mobile_show_preloader step=2"), 5));

            GameObject loading = GameObject.Find("TextLoading");
            Assert.Equal("Загрузка...", loading.GetComponent<Text>().text);
            // The language switches the font and the logo sprite, not just the text.
            Assert.Equal("Cyrillic", loading.GetComponent<Text>().font.name);
            Assert.Equal("logo_ru", GameObject.Find("LogoRu").GetComponent<Image>().sprite.name);
            // The default logo is not among the active objects.
            Assert.Null(GameObject.Find("Logo"));
            // Setting Id updates the text at once, with no frame in between.
            loading.GetComponent<LocalizeText>().Id = "no_such_text";
            Assert.Equal(LocalizationManager.TEXT_NOT_DEFINED, loading.GetComponent<Text>().text);

            FinishTutorial();
            Assert.True(RunUntil(() => InScene("lobby"), 15));
            // The chosen language carries over into the lobby scene.
            Assert.Equal("Магазин", GameObject.Find("ButtonShop").transform.Find("Text").GetComponent<Text>().text);
        }

        // Job 31.
        [Fact]
        public void StartEventsReachTheAnalyticsSdks()
        {
            ToLobby();

            // Each start event appears in all three SDK logs, each in its own form; step 8 is
            // written as "008" for GameAnalytics.
            Assert.Contains("fb_mobile_activate_app", FB.LoggedEvents);
            Assert.Contains("fb_mobile_internet_type:WiFi", FB.LoggedEvents);
            Assert.Contains("fb_mobile_show_preloader step=8", FB.LoggedEvents);
            Assert.Contains("Initialize", GameAnalytics.LoggedEvents);
            Assert.Contains("design:internet_type:WiFi", GameAnalytics.LoggedEvents);
            Assert.Contains("progression:Start:show_preloader_step008", GameAnalytics.LoggedEvents);
            Assert.Contains("internet_type", Analytics.LoggedEvents);
            Assert.Contains("show_preloader step=8", Analytics.LoggedEvents);
        }

        // Job 32.
        [Fact]
        public void SoundSwitchesAreKeptAndGateThePlaying()
        {
            PlayerPrefs.SetInt("MusicOn", 0);
            ToLobby();

            Assert.False(Playing("Music"));
            // Only the "on" button is shown, matching the saved setting.
            Assert.Null(GameObject.Find("ButtonMusicOff"));
            Type("click ButtonMusicOn");
            Assert.True(Playing("Music"));
            Assert.Equal(1, PlayerPrefs.GetInt("MusicOn"));

            Type("click ButtonLookPoint1");
            Assert.True(Playing("SoundClick"));
            Type("click ButtonSoundOff");
            Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));
            // The click sound already playing is stopped, so the next check sees only whether a
            // new one starts.
            GameObject.Find("SoundClick").GetComponent<AudioSource>().Stop();
            Type("click ButtonLookPoint2");
            Assert.False(Playing("SoundClick"));
        }

        // Job 33.
        [Fact]
        public void ServerInfoShowsArenaAddressUserIdAndVersion()
        {
            ToLobby();

            // GameTest starts the server with port 0, so the arena port shown is whichever free
            // port it was given.
            Assert.Equal("127.0.0.1:" + Server.ArenaPort, TextOf("ServerAddress"));
            Assert.Equal(PlayerPrefs.GetString("USER_ID"), TextOf("UserId"));
            Assert.NotEmpty(TextOf("UserId"));
            Assert.Equal(Application.version, TextOf("Build"));
        }
    }
}
