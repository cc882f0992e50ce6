using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// Boots the program as its first scene would: the device type is set, the scene builders are
    /// registered, the physics messages installed, the init scene is loaded, and frames run until the
    /// game quits or the time is up.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            HostOptions options = null;
            try
            {
                options = HostOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Refuse(e.Message);
            }
            Boot(options);

            int frames = 0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (UnityEngine.Time.realtimeSinceStartup < options.Seconds && !Engine.QuitRequested)
            {
                Engine.Step();
                frames++;
                if (options.Realtime)
                {
                    // The frame may not end before the clock has caught up with the stand-in's time.
                    double ahead = frames * (double)Engine.FrameStep - clock.Elapsed.TotalSeconds;
                    if (ahead > 0)
                    {
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                    }
                }
            }
            Console.WriteLine("[Host] stopped after " + frames + " frames");
            return 0;
        }

        /// <summary>A user's mistake: prints its reason and the usage line, and ends the program with status 2.</summary>
        public static void Refuse(string reason)
        {
            Console.Error.WriteLine("host: " + reason);
            Console.Error.WriteLine(HostOptions.Usage);
            Environment.Exit(2);
        }

        /// <summary>Sets the device type, registers the scene builders and asks for the init scene (built on the next frame).</summary>
        public static void Boot(HostOptions options)
        {
            if (options.IsServer)
            {
                NetworkTypeHandler.SetServer();
            }
            else
            {
                NetworkTypeHandler.SetClient();
            }
            if (options.Data.Length > 0)
            {
                Engine.PersistentDataPath = options.Data;
            }
            // The game's tween settings: tweens run on unscaled time (a pause holds the game, not its menus' fades).
            DG.Tweening.DOTween.defaultTimeScaleIndependent = true;
            Console.WriteLine("[Host] " + (options.IsServer ? "TV (server)" : "phone (client)") + " starting");

            if (options.Development)
            {
                // A development build: its build settings say so.
                LansaRex.Build.RuntimeBuildSettings.RuntimeInstance.IsDevelopment = true;
            }
            Scenes.SceneBuilders.RegisterAll(options);
            Scenes.Triggers.Install();
            string init = Frantics.EssentialSceneNames.SCENE_INIT;
            if (options.SelfTest)
            {
                // A test build of the phone: its settings ask for the automated test, which starts from the splash screen.
                Frantics.FranticsSettings.FlowConfig.AutomatedClientTest = true;
                SceneManager.LoadScene(Frantics.EssentialSceneNames.SCENE_SPLASH);
                return;
            }
            SceneManager.LoadScene(options.IsServer
                ? Frantics.EssentialSceneNames.GetServerSceneName(init)
                : Frantics.EssentialSceneNames.GetClientSceneName(init));
        }
    }
}
