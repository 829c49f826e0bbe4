using Example;
using Server;
using UnityEngine;

namespace Tests.Support
{
    /// <summary>
    /// The server stand-in on free loopback ports and the example's scenes pointing at it; the
    /// game starts with <see cref="StartGame"/>.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        protected readonly StandInServer Server;

        protected GameTest()
        {
            Server = new StandInServer(new ServerSettings { MetaPort = 0, ArenaPort = 0, HttpPort = 0 });
            Server.Start();
            HostSettings.MetaPort = Server.MetaPort;
            HostSettings.ArenaPort = Server.ArenaPort;
            HostSettings.HttpPort = Server.HttpPort;
            Scenes.RegisterAll();
        }

        /// <summary>Marks the tutorial as finished in the PlayerPrefs file, as a returning player has it.</summary>
        protected void FinishTutorial()
        {
            PlayerPrefs.SetInt("TutorialActualStepToken", -1);
        }

        /// <summary>Loads the preloader scene as the engine does at start.</summary>
        protected void StartGame()
        {
            EngineHost.LoadScene("preloader");
        }

        /// <summary>A typed command of the example's input, as a player gives it.</summary>
        protected void Type(string line)
        {
            var output = new System.IO.StringWriter();
            Xunit.Assert.True(HostInput.Execute(line, output));
            Xunit.Assert.Equal(string.Empty, output.ToString());
        }

        protected static bool InScene(string name)
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name;
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
        }
    }
}
