// The start: builds the startup scene, runs frames and reads the player's commands from standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.PlayerIdentity;

namespace Host
{
    public static class Program
    {
        private const string Help = "commands: show | click PATH | hold PATH SECONDS | type PATH TEXT | drag PATH PATH... | wait SECONDS | gui [TEXT] | login NAME | guest | quit";

        /// <summary>
        /// Main builds one of three scenes from the first argument: "adtest", "testconfig", or the
        /// normal startup scene for anything else. It then reads commands until quit is requested
        /// or input ends. Blank lines and lines starting with # are skipped without an echo. Each
        /// other line is echoed with "&gt; " before it runs.
        /// </summary>
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            if (args.Length > 0 && args[0] == "adtest")
            {
                StartupScene.BuildAdTest();
            }
            else if (args.Length > 0 && args[0] == "testconfig")
            {
                StartupScene.BuildConfigTest();
            }
            else
            {
                StartupScene.Build();
            }
            // Two frames run before the first dump, so the dump shows the scene after its first
            // updates rather than as it was just built.
            Engine.Step(2);
            Console.WriteLine(Help);
            Show();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                try
                {
                    // Run returns false on quit, or when the command itself caused the engine to
                    // request a quit.
                    if (!Run(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // An exception from one command is printed and the loop goes on. For example,
                    // "wait abc" fails in float.Parse and prints "! " with the message.
                    Console.WriteLine("! " + e.Message);
                }
            }
            // Unity ends the scene when the game quits: objects are disabled and destroyed, then PlayerPrefs is written.
            Engine.Reset();
            return 0;
        }

        /// <summary>
        /// The command is the text before the first space, and rest is everything after it,
        /// trimmed. For "hold Canvas/btn 1.5", command is "hold" and rest is "Canvas/btn 1.5".
        /// </summary>
        private static bool Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "show":
                    break;
                case "click":
                    Engine.Click(rest);
                    break;
                case "hold":
                    // The split is at the last space, so the path may contain spaces. "hold a b 2"
                    // holds path "a b" for 2 seconds.
                    int cut = rest.LastIndexOf(' ');
                    Engine.Hold(rest.Substring(0, cut), float.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture));
                    break;
                case "type":
                    // The split is at the first space only, so the typed text keeps its spaces.
                    // With no text, an empty string is typed.
                    string[] parts = rest.Split(new[] { ' ' }, 2);
                    Engine.Type(parts[0], parts.Length > 1 ? parts[1] : "");
                    break;
                case "drag":
                    Engine.Drag(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same whatever the machine's
                    // locale.
                    Engine.Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "gui":
                    // A bare "gui" only lists the IMGUI buttons and labels. With text, it presses
                    // that button first.
                    if (rest.Length > 0 && !Engine.PressGui(rest))
                    {
                        Console.WriteLine("! no IMGUI button " + rest);
                    }
                    Console.WriteLine("gui buttons: " + string.Join(" | ", Engine.GuiButtons));
                    Console.WriteLine("gui labels: " + string.Join(" | ", Engine.GuiLabels));
                    break;
                case "login":
                    // Without a name, "player" is used. One frame is stepped so the sign-in's
                    // effects appear in the dump.
                    PlayerIdentityManager.SignIn(rest.Length > 0 ? rest : "player");
                    Engine.Step();
                    break;
                case "guest":
                    PlayerIdentityManager.SignInAsGuest();
                    Engine.Step();
                    break;
                case "quit":
                    return false;
                // An unknown command reprints the help and skips the dump.
                default:
                    Console.WriteLine(Help);
                    return true;
            }
            Show();
            return !Engine.QuitRequested;
        }

        private static void Show()
        {
            Console.Write(Engine.Dump());
            Console.WriteLine("--");
        }
    }
}
