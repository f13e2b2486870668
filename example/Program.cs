// The example host: builds the editor's scene, loads it and runs frames, passing typed lines on as
// the player's input (see Host.Help). File dialogs take the next typed line as the chosen path.
using System;
using StandIn;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool quit = false;
            Player.Quit += () => quit = true;
            SFB.StandaloneFileBrowser.Prompt = title =>
            {
                Console.WriteLine($"[file dialog] {title}: type a path, or an empty line to cancel");
                return Console.ReadLine();
            };
            Screen.currentResolution = new Resolution { width = 1920, height = 1080 };
            SceneBuilder.Build();
            Player.Load();
            Player.Step();
            Console.WriteLine("Editor started; type help for the commands.");
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                if (!Host.Execute(line, Console.Out)) break;
            }
            return 0;
        }
    }
}
