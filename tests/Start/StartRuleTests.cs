/*
 * Checks rules with no scene loaded, on the empty engine and fresh PlayerPrefs file that
 * EngineTest sets up for each test. It covers how LocalizationManager reads a CSV built in the
 * test, how the analytics wrapper writes one event differently to each of three SDK logs, and how
 * sound playback is gated. Private component fields are filled by reflection through Set before
 * the components run their first frame. Results are read back from the components, PlayerPrefs and
 * the SDKs' LoggedEvents lists.
 */
using System.Reflection;
using Facebook.Unity;
using GameAnalyticsSDK;
using Scripts.Common;
using Scripts.Core.Localizations;
using Scripts.Core.SfxHelper;
using Tests.Support;
using UnityEngine;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

namespace Tests.Start
{
    /// <summary>The rules jobs 7, 31 and 32 rest on: the CSV reading, the event forms, the skipped first sound.</summary>
    public class StartRuleTests : EngineTest
    {
        /// <summary>
        /// Writes a non-public instance field and returns the target, so calls can be chained as in
        /// the sound tests. A misspelt field name makes GetField return null and the call throw.
        /// </summary>
        static T Set<T>(T target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        /// <summary>
        /// Pads a row with ten empty cells to fill the 14-column header: "note,greeting,\"Hi,
        /// there\",Привет" is 4 cells (the quoted comma is inside one cell), and 4 + 10 = 14.
        /// </summary>
        static string Row(string cells)
        {
            return cells + ",,,,,,,,,,";
        }

        // Blank lines, a line without a comma and rows without trailing commas; a system language with no column gets English.
        [Fact]
        public void CsvRowsKeepQuotedCommasEscapedQuotesAndTheLastLine()
        {
            // Rows are split by CRLF and include an empty line and a line with no comma. The short
            // row is left unpadded, with 3 cells, and the final row has no line break after it.
            string csv = "Comment,ID,English,Russian,German,Italiano,French,Spanish,Brazilian_Portuguese,Korean,Japanese,Vietnamese,Chinese,ChineseTr\r\n"
                + Row("note,greeting,\"Hi, there\",Привет") + "\r\n\r\nno comma\r\n"
                + ",short,Short\r\n"
                + Row(",quote,\"Say \"\"yes\"\" now\",Скажи") + "\r\n"
                + Row(",last,Last,Последний");
            // The data is set before LocalizationManager.instance is first read. The language
            // variable is set only around that read and cleared right after, so it cannot reach
            // later tests.
            Set(new GameObject("LocalizationManager").AddComponent<LocalizationManager>(), "languagesData", new TextAsset(csv));
            System.Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Dutch");
            LocalizationManager texts = LocalizationManager.instance;
            System.Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);

            // Dutch has no column, so English is expected.
            Assert.Equal(SystemLanguage.English, texts.GetCurrentLanguage());
            Assert.Equal("Hi, there", texts.GetText("greeting"));
            Assert.Equal("Short", texts.GetText("short"));
            // Doubled quotes inside a quoted cell come back as single quotes.
            Assert.Equal("Say \"yes\" now", texts.GetText("quote"));
            // The last row is read even though no line break ends it.
            Assert.Equal("Last", texts.GetText("last"));
            Assert.Equal(LocalizationManager.TEXT_NOT_DEFINED, texts.GetText("unknown"));
            texts.SetCurrentLanguage(SystemLanguage.Russian);
            Assert.Equal("Привет", texts.GetText("greeting"));
            // The choice is saved under TOKEN_CUR_LANG as the enum's int value.
            Assert.Equal((int)SystemLanguage.Russian, PlayerPrefs.GetInt(LocalizationManager.TOKEN_CUR_LANG));
            texts.SetCurrentLanguage(SystemLanguage.Ukrainian);
            // Unlike the start-up case, switching to a language with no column gives
            // TEXT_NOT_DEFINED rather than falling back to English.
            Assert.Equal(LocalizationManager.TEXT_NOT_DEFINED, texts.GetText("greeting"));
        }

        [Fact]
        public void EventFormsDependOnTheParameter()
        {
            // The three logs are cleared so each asserted array holds only the three events sent
            // below.
            FB.LoggedEvents.Clear();
            GameAnalytics.LoggedEvents.Clear();
            Analytics.LoggedEvents.Clear();
            AnalyticsWrapper.SetFBPrefix("fb_mobile_");

            AnalyticsWrapper.SendEvent("lobby_open");
            AnalyticsWrapper.SendEvent("battle", "win", 3);
            AnalyticsWrapper.SendEvent("shop", "open");

            // Only the Facebook log gets the prefix. A name alone stays as it is, an int argument
            // adds " param=value" and a string argument adds ":value".
            Assert.Equal(new[] { "fb_mobile_lobby_open", "fb_mobile_battle win=3", "fb_mobile_shop:open" }, FB.LoggedEvents);
            // Unity Analytics keeps only the name for the string form, so ("shop", "open") becomes
            // "shop".
            Assert.Equal(new[] { "lobby_open", "battle win=3", "shop" }, Analytics.LoggedEvents);
            // The name-only and int forms become progression:Start events with the int written as
            // three digits (3 becomes "003", and no value leaves "lobby_open_"). The string form
            // becomes design:name:value.
            Assert.Equal(new[] { "progression:Start:lobby_open_", "progression:Start:battle_win003", "design:shop:open" }, GameAnalytics.LoggedEvents);

            // A completion before any step in the session, as after a restart at the last step.
            typeof(AnalyticsWrapper).GetField("meTutorialAnalytics", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // With the cached tracker cleared just above, the wrapper has to pick up this new one
            // rather than one left over from an earlier test.
            new GameObject("MeTutorialAnalytics", typeof(Scripts.Common.TutorialSystem.MeTutorialAnalytics));
            // The completion event is sent with its full Facebook name and still marks the tracker
            // stopped, although no step was ever added.
            AnalyticsWrapper.SendEvent("fb_mobile_tutorial_completion");
            Assert.Equal(1, PlayerPrefs.GetInt("MeTutorialAnalytics_Stopped"));
        }

        // The scene's music wrapper may start before the sound system does.
        [Fact]
        public void MusicSavedOffStaysOffForAWrapperStartedFirst()
        {
            // Music is saved as off before any sound component exists.
            PlayerPrefs.SetInt("MusicOn", 0);
            GameObject music = new GameObject("Music", typeof(AudioSource), typeof(MusicWrapper));
            GameObject system = new GameObject("SoundSystem");
            // On an inactive object the new SoundSystem waits for activation, which lets its token
            // fields be set before it runs. By then the music wrapper from the line above already
            // exists.
            system.SetActive(false);
            Set(Set(system.AddComponent<SoundSystem>(), "musicToken", "MusicOn"), "soundToken", "SoundOn");
            system.SetActive(true);
            // One frame lets both components start.
            EngineHost.RunFrame(1f / 30);

            Assert.False(music.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void PlayToSoundsSkipsTheFirstPlayAndTheFirstAfterAStop()
        {
            SoundSystem system = new GameObject("SoundSystem").AddComponent<SoundSystem>();
            Set(Set(system, "soundToken", "SoundOn"), "musicToken", "MusicOn");
            GameObject sound = new GameObject("Sound", typeof(AudioSource), typeof(SoundWrapper));
            PlayToSounds player = new GameObject("Popup").AddComponent<PlayToSounds>();
            Set(player, "skipFirstPlay", true);
            Set(player, "sounds", new[] { sound.GetComponent<SoundWrapper>() });
            // One frame first, so the components have started before the first PlaySound.
            EngineHost.RunFrame(1f / 30);
            AudioSource source = sound.GetComponent<AudioSource>();

            // The first PlaySound is swallowed and the second plays.
            foreach (bool plays in new[] { false, true })
            {
                player.PlaySound(0);
                EngineHost.RunFrame(1f / 30);
                Assert.Equal(plays, source.isPlaying);
            }
            // After StopSound the next PlaySound is swallowed again.
            player.StopSound(0);
            player.PlaySound(0);
            EngineHost.RunFrame(1f / 30);
            Assert.False(source.isPlaying);
        }
    }
}
