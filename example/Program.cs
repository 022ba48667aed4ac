// The start: a console host that does the engine's part. It loads a scene and runs frames from
// the commands it reads, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Messages already printed. Each message lives for many frames while it rises, but it is
    /// written out only once.
    /// </summary>
    static readonly HashSet<NewPointsHUD> _shown = new HashSet<NewPointsHUD>();

    public static void Main(string[] args)
    {
        Application.isEditor = true;
        if (args.Length > 1)
        {
            // A second argument seeds Random, so runs with the same seed repeat the same random
            // choices.
            UnityEngine.Random.InitState(int.Parse(args[1]));
        }
        Scenes.Register();
        Engine.SceneLoaded += name => Console.WriteLine("scene " + name);
        // The first argument names the scene; without arguments the main screen is loaded.
        Engine.LoadScene(args.Length > 0 ? args[0] : "MainScreen");
        Console.WriteLine("commands: wait SECONDS, key NAME, thumb left|right Y, lift left|right, shake, click NAME, show");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // A bad number, an unknown command, an unknown key name or a missing word only
                // prints a notice; other exceptions still stop the program.
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("cannot do: " + line);
            }
        }
    }

    static void Run(string[] words)
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "":
                return;
            case "wait":
                // Sixty frames for each second asked. Example: "wait 0.5" runs 30 frames.
                for (int i = 0; i < Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); i++)
                {
                    Frame();
                }
                // Returns instead of breaking, so no frame is added after the wait.
                return;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "thumb":
                PutThumb(Side(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "lift":
                // Finger 0 is on the left and 1 on the right, the same numbering that PutThumb
                // uses.
                Input.LiftFinger(Side(words[1]) < 0 ? 0 : 1);
                break;
            case "shake":
                Input.AddAccelerationEvent(new Vector3(0, 7, 0));
                break;
            case "click":
                Click(words[1]);
                break;
            case "show":
                Show();
                return;
            default:
                throw new ArgumentException();
        }
        // Every input command is followed by one frame so the game can react; wait and show return
        // before reaching this.
        Frame();
    }

    static float Side(string word)
    {
        // Left gives -1 and right gives 1. Any other word throws, and Main reports it.
        return word == "left" ? -1 : word == "right" ? 1 : throw new ArgumentException();
    }

    // A finger down, or moved, on that side's half of the screen at world height y.
    public static void PutThumb(float side, float y)
    {
        // The thumb columns sit at x = ±8.5. Turning the point into screen coordinates puts the
        // finger on the half that Thumb checks.
        Input.PutFinger(side < 0 ? 0 : 1, Camera.main.WorldToScreenPoint(new Vector3(8.5f * side, y, 0)));
    }

    static void Frame()
    {
        Engine.Frame();
        foreach (NewPointsHUD message in UnityEngine.Object.FindObjectsOfType<NewPointsHUD>())
        {
            if (_shown.Add(message))
            {
                // Line breaks become spaces, so each message stays on one output line.
                Console.WriteLine("message " + message.GetComponent<Text>().text.Replace("\r\n", " "));
            }
        }
    }

    // Clicks the active Button or Toggle of that name.
    public static void Click(string name)
    {
        // An unknown name throws, and Main turns that into "cannot do".
        GameObject target = GameObject.Find(name) ?? throw new ArgumentException();
        Toggle toggle = target.GetComponent<Toggle>();
        if (toggle != null)
        {
            // Flipping isOn stands for a click on a Toggle.
            toggle.isOn = !toggle.isOn;
            return;
        }
        target.GetComponent<Button>().onClick.Invoke();
    }

    static void Show()
    {
        Console.WriteLine("scene " + Application.loadedLevelName);
        GameController controller = UnityEngine.Object.FindObjectOfType<GameController>();
        // Only the game and tutorial scenes have a controller.
        if (controller != null)
        {
            Console.WriteLine("Score {0}, Level {1}, Piques {2}, HighScore {3}, super ball {4}, tilt {5}, pause {6}",
                GameController.Score, GameController.LevelFake, GameController.Piques, GameController.HighScore,
                controller.IsSuperBall, GameController.Tilt, GameController.IsPaused);
            GameObject ball = GameObject.Find("ball");
            if (ball != null)
            {
                Transform holder = ball.transform.parent;
                // While a pad holds the ball, the ball is parented to that pad; in flight its
                // parent is null.
                Console.WriteLine("ball {0}, held by {1}", ball.transform.position, holder == null ? "none" : holder.name);
            }
            Console.WriteLine("pads: left {0}, right {1}", GameObject.Find("LeftPad").transform.position, GameObject.Find("RightPad").transform.position);
            Console.WriteLine("gems: " + Positions(UnityEngine.Object.FindObjectsOfType<Gem>()));
            // Unbreakable blocks are marked " gray" after their position.
            Console.WriteLine("blocks: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<CircleBlock>().Select(b => (Vector2)b.transform.position + (b.Unbreakable ? " gray" : ""))));
            Console.WriteLine("super ball items: " + Positions(UnityEngine.Object.FindObjectsOfType<SuperBallItem>()));
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Only texts that can be seen and are not empty are listed.
            if (text.color.a > 0 && text.text != "")
            {
                Console.WriteLine("text {0}: {1}", text.name, text.text.Replace("\r\n", " "));
            }
        }
    }

    static string Positions(IEnumerable<Component> components)
    {
        // Casting to Vector2 drops z from each position.
        return string.Join(" ", components.Select(c => (Vector2)c.transform.position));
    }
}
