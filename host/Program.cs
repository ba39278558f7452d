// The start: does Unity's part of the launch (the Intro scene and the prefabs, see BootScene), then runs the player
// loop at 60 frames a second until the frame count given as the first argument is reached.
using System;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dragon.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 1500;
            if (args.Length > 0 && !int.TryParse(args[0], out frames))
            {
                Console.Error.WriteLine("usage: Host [frames]");
                return 2;
            }

            BootScene.Build();
            int frame = 0;
            while (frame < frames)
            {
                BootScene.PressKeyAtTitle();
                EngineLoop.Frame(1f / 60f);
                frame++;
            }

            DragonGame game = DragonGlobalAccessor.DragonGame;
            Console.WriteLine("[Host] " + frame + " frames, scene " + SceneManager.GetActiveScene().name + ", game state " +
                (game != null ? game.GameState.ToString() : "(no game)") + ", progress " + (DragonGlobalAccessor.PlayerProgress != null ? "loaded" : "not loaded") +
                ", data in " + Application.persistentDataPath);
            return 0;
        }
    }
}
