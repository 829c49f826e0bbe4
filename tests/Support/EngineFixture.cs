using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
    /// <summary>
    /// One engine per process: each test starts from an empty engine with its own PlayerPrefs file
    /// and collects the log lines.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<string> Logs = new List<string>();
        protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
            EngineHost.Reset();
            EngineHost.LogMessage += OnLog;
        }

        void OnLog(string type, string message)
        {
            lock (Logs)
                Logs.Add(type + ": " + message);
        }

        protected bool Logged(string part)
        {
            lock (Logs)
                return Logs.Exists(l => l.Contains(part));
        }

        /// <summary>
        /// Runs frames of 1/30 s in real time until the condition holds, or until both the real time
        /// and the game time are up (a loaded machine runs fewer frames in the same real time).
        /// </summary>
        protected bool RunUntil(Func<bool> condition, float seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int frame = 0; clock.Elapsed.TotalSeconds < seconds || frame < seconds * 30; frame++)
            {
                EngineHost.RunFrame(1f / 30);
                if (condition())
                    return true;
                // Game time keeps no further ahead than real time, as on a device, so the servers keep pace.
                int ahead = (int)((frame + 1) * 1000 / 30 - clock.ElapsedMilliseconds);
                System.Threading.Thread.Sleep(Math.Max(ahead, 1));
            }
            return false;
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static GameObject Go(string name)
        {
            return GameObject.Find(name);
        }

        /// <summary>Runs frames covering the given game time.</summary>
        protected void RunFor(float seconds)
        {
            for (float t = 0; t < seconds; t += 1f / 30)
            {
                EngineHost.RunFrame(1f / 30);
                System.Threading.Thread.Sleep(1);
            }
        }

        public virtual void Dispose()
        {
            EngineHost.LogMessage -= OnLog;
            EngineHost.Reset();
            File.Delete(PrefsPath);
        }
    }
}
