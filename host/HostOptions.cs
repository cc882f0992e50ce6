using System;
using System.Collections.Generic;
using System.Globalization;

namespace Host
{
    /// <summary>
    /// The command line of the start: `server [--players N] [--seconds S] [--pack A,B] [--final MODE] [--intermezzos MODE] [--development] [--press KEY[@Level]] [--pad ACT[@Level]] [--data DIR]` or
    /// `client [--server ADDRESS] [--name NAME] [--seconds S] [--hand [ACTS]] [--selftest]`; either side may add `--realtime`,
    /// which paces the frames to the clock (each frame takes at least Engine.FrameStep of real time),
    /// so that a TV and a phone in two processes keep step, and `--port P`, the port the TV listens on
    /// (0: any free one, which the TV prints) and the phone connects to.
    /// </summary>
    public class HostOptions
    {
        public bool IsServer = true;
        public int Players = 4;
        public float Seconds = 600f;
        public List<string> Pack = new List<string>();
        public string ServerAddress = "127.0.0.1";
        public string Name = "Phone";
        public bool Realtime = false;
        public int Port = 7777;

        /// <summary>The custom pack's final and intermezzo modes, pressed on its options screen; null: the game's defaults.</summary>
        public Frantics.GameSelection.FinalGameMode? Final = null;
        public Frantics.GameSelection.IntermezzosMode? Intermezzos = null;

        /// <summary>The phone runs its automated self-test (FlowConfig.AutomatedClientTest), with no TV.</summary>
        public bool SelfTest = false;

        /// <summary>A development build (RuntimeBuildSettings.IsDevelopment): the debug tools answer their keys.</summary>
        public bool Development = false;

        /// <summary>The keys the host presses on the TV's keyboard (KeyPresser), each KEY or KEY@Level.</summary>
        public List<string> Press = new List<string>();

        /// <summary>What the host's hand does in the TV's menus (MenuPresser), each ACT or ACT@Level.</summary>
        public List<string> Pad = new List<string>();

        /// <summary>The program's data folder (saved preferences), kept across runs; empty: a new one per run.</summary>
        public string Data = string.Empty;

        /// <summary>What the phone's hand does (PhoneHand.Acts); empty: no hand, nothing on the phone is pressed.</summary>
        public List<string> Hand = new List<string>();

        /// <summary>The usage line, printed with the reason of a mistake on the command line.</summary>
        public const string Usage = "usage: host server [--players N] [--seconds S] [--pack A,B] [--final Off|On|CrownAuction] [--intermezzos Off|On|Auto] [--development] [--press KEY[@Level],...] [--pad ACT[@Level],...] [--data DIR] [--realtime] [--port P] | host client [--server ADDRESS] [--name NAME] [--seconds S] [--hand [play,settings,wifi,leave]] [--selftest] [--realtime] [--port P]";

        public static HostOptions Parse(string[] args)
        {
            var options = new HostOptions();
            if (args.Length == 0 || (args[0] != "server" && args[0] != "client"))
            {
                throw new ArgumentException("server or client comes first");
            }
            options.IsServer = args[0] == "server";
            for (int i = 1; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                try
                {
                    switch (args[i])
                    {
                        case "--players": options.Players = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                        case "--seconds": options.Seconds = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
                        case "--pack": options.Pack.AddRange(value.Split(',', StringSplitOptions.RemoveEmptyEntries)); i++; break;
                        case "--final": options.Final = Enum.Parse<Frantics.GameSelection.FinalGameMode>(value); i++; break;
                        case "--intermezzos": options.Intermezzos = Enum.Parse<Frantics.GameSelection.IntermezzosMode>(value); i++; break;
                        case "--server": options.ServerAddress = value; i++; break;
                        case "--name": options.Name = value; i++; break;
                        case "--realtime": options.Realtime = true; break;
                        case "--selftest": options.SelfTest = true; break;
                        case "--development": options.Development = true; break;
                        case "--press": options.Press.AddRange(value.Split(',', StringSplitOptions.RemoveEmptyEntries)); i++; break;
                        case "--pad": options.Pad.AddRange(value.Split(',', StringSplitOptions.RemoveEmptyEntries)); i++; break;
                        case "--data": options.Data = value; i++; break;
                        case "--port": options.Port = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                        case "--hand":
                            bool hasActs = value != null && !value.StartsWith("--", StringComparison.Ordinal);
                            options.Hand.AddRange(hasActs ? value.Split(',', StringSplitOptions.RemoveEmptyEntries) : new[] { "play" });
                            i += hasActs ? 1 : 0;
                            break;
                        default: throw new ArgumentException("unknown option");
                    }
                }
                catch (Exception e)
                {
                    // The option's reason: unknown, its value missing or not one it takes.
                    throw new ArgumentException(args[i] + ": " + (e is NullReferenceException || e is ArgumentNullException ? "a value is missing" : e.Message));
                }
            }
            return options;
        }
    }
}
