// The host program: registers the scenes, loads the preloader and runs frames in real time; typed
// commands are read on a background thread and applied between frames (see HostInput).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.RegisterAll();
            EngineHost.LoadScene("preloader");

            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Enqueue(line);
                lines.Enqueue("quit");
            });
            reader.IsBackground = true;
            reader.Start();

            while (true)
            {
                while (lines.TryDequeue(out string line))
                {
                    if (!HostInput.Execute(line, Console.Out))
                        return;
                }
                HostInput.Frame();
            }
        }
    }
}
