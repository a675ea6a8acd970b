/*
 * Builds one level's scene in code and then plays it from text commands, one per line of standard
 * input, printing a line of screen state after each. Build clears the player loop and records the
 * level in GameManager. It creates the finish, the level table, the camera, the rider with the UI
 * objects its controller writes to, and on race levels two racers, then starts all behaviours and
 * reports ground contact. Run turns each command into loop steps, input values, collision or
 * trigger messages, or calls to the rider's button handlers. The contacts map holds what the rider
 * touches, so every physics step repeats OnCollisionStay, and movers holds the bodies yet to reach
 * the finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SWS;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for one level. It builds the level's scene in code, runs the
/// player loop, and takes the player's input and the physics contacts as typed commands.
/// </summary>
public class Ride
{
    /// <summary>
    /// Only these levels get isRace entries with two racers, and only on these does Build create
    /// Racer_1 and Racer_2.
    /// </summary>
    static readonly int[] RaceLevels = { 3, 7, 9, 12, 15 };
    const string Commands = "commands: wait S | input NAME VALUE | enter TAG | exit TAG | trigger TAG | trick N | release | boost | turn";

    public SnowboardController Rider;
    public GameObject Finish;
    /// <summary>
    /// The button is the Boost object's first child, made in Build; Run's boost command and Screen
    /// both read its interactable flag.
    /// </summary>
    public Button BoostButton => Rider.Boost.transform.GetChild(0).GetComponent<Button>();
    /// <summary>
    /// Touched objects keyed by tag: entering a tag already held replaces its object, so each tag
    /// gives at most one OnCollisionStay per step.
    /// </summary>
    readonly Dictionary<string, GameObject> contacts = new Dictionary<string, GameObject>();
    /// <summary>
    /// The player and any racers not yet at the finish; Contacts drops each one as it arrives, so
    /// no body reaches the finish twice.
    /// </summary>
    readonly List<GameObject> movers = new List<GameObject>();

    static void Main(string[] args)
    {
        // args[0] must hold the level number; args[1], if given, must name a Controls member or
        // Enum.Parse throws, and Keyboard is used otherwise.
        Ride ride = Build(int.Parse(args[0]), args.Length > 1 ? Enum.Parse<SnowboardController.Controls>(args[1]) : SnowboardController.Controls.Keyboard);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            ride.Run(line);
        }
    }

    /// <summary>
    /// Parenting matters because activeInHierarchy follows the parent chain, so an inactive parent
    /// hides its children from Screen and from the player loop.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.SetActive(active);
        return child;
    }

    static Text Label(GameObject parent, string name, string text, bool active = true)
    {
        Text label = Child(parent, name, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>Loads the level: the scene as it stands in the editor, with the rider on the ground.</summary>
    public static Ride Build(int level, SnowboardController.Controls controls)
    {
        // Empties the object list, waiting coroutines, input and time first, so objects from an
        // earlier Build stop running and Build can be called again, as the tests do.
        PlayerLoop.Clear();
        GameManager.Instance.CurrentLevel = level;
        // The finish carries the tag that Run compares against, so enter GameComplete hands the
        // rider this object rather than a fresh one.
        Ride ride = new Ride { Finish = new GameObject("Finish") { tag = "GameComplete" } };
        ride.Finish.transform.position = new Vector3(0, 0, 500);
        ride.Finish.AddComponent<RaceScript>();
        // Fifteen entries, with level n at index n - 1: race levels get two racers, other odd
        // levels are score-based and even ones time-based, so level 1 is score, 2 time trial, 3
        // race, 4 time trial.
        new GameObject("GSF_GameController").AddComponent<GSF_GameController>().Levels = Enumerable.Range(1, 15).Select(n =>
        {
            bool race = RaceLevels.Contains(n);
            return new GSF_GameController.Level
            {
                isRace = race,
                isScoreBased = !race && n % 2 == 1,
                isTimeBased = !race && n % 2 == 0,
                TotalScore = 100,
                TotalRacers = race ? 2 : 0,
                FinishPoint = ride.Finish
            };
        }).ToArray();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        GameObject player = new GameObject("Player");
        player.AddComponent<Rigidbody>();
        player.AddComponent<Animator>();
        Child(player, "Board");
        SnowboardController rider = ride.Rider = player.AddComponent<SnowboardController>();
        rider.Snowboarder = Child(player, "Snowboarder");
        rider.Glider_Snowboarder = Child(player, "Glider_Snowboarder", false);
        rider.clappingSound = Child(player, "Clapping", false);
        rider.slidingSound = Child(player, "Sliding", false);
        rider.controls = controls;
        rider.textspeed = 1;
        rider.fonts = new[] { new Font(), new Font(), new Font() };
        rider.competitors = new GameObject[2];
        rider.direction = new GameObject("Direction").transform;
        // Seen from the rider at the origin, this point lies 45 degrees right of +z, so the turn
        // command leaves a forward of about (0.71, 0, 0.71).
        rider.direction.position = new Vector3(100, 0, 100);

        GameObject canvas = new GameObject("Canvas");
        // The Score label sits inside ScorePanel, so hiding the panel also drops the label from
        // Screen.
        rider.Score = Label(Child(canvas, "ScorePanel"), "Score", "");
        rider.Countdown = Label(canvas, "Countdown", "3");
        rider.Coins = Label(canvas, "Coins", "" + SaveData.Instance.Coins);
        rider.txt_Style = Label(canvas, "Style", "", false);
        rider.LevelModeText = Child(canvas, "LevelModeText");
        // This label must stay LevelModeText's first child, because Screen and the tests reach it
        // by GetChild(0).
        Label(rider.LevelModeText, "Mode", "");
        rider.go_style = Child(canvas, "Tricks");
        // Trick1 to Trick3 become go_style's children 0 to 2, the order the tests read them in.
        for (int i = 1; i <= 3; i++)
        {
            Child(rider.go_style, "Trick" + i).AddComponent<Button>();
        }
        rider.Boost = Child(canvas, "Boost");
        // The meter starts empty and the button disabled, so a boost command does nothing until
        // the button turns interactable.
        rider.Boost.AddComponent<Image>().fillAmount = 0;
        Child(rider.Boost, "BoostButton").AddComponent<Button>().interactable = false;
        rider.GliderUI = Child(canvas, "GliderUI", false);
        Child(rider.GliderUI, "Fill").AddComponent<Image>();
        rider.pity = Child(canvas, "pity", false);
        rider.perfect = Child(canvas, "perfect", false);

        ride.movers.Add(player);
        if (RaceLevels.Contains(level))
        {
            for (int i = 1; i <= 2; i++)
            {
                GameObject racer = new GameObject("Racer_" + i);
                // i * 4 - 6 puts Racer_1 at x -2 and Racer_2 at x 2, level with the rider at z 0.
                racer.transform.position = new Vector3(i * 4 - 6, 0, 0);
                racer.AddComponent<splineMove>();
                ride.movers.Add(racer);
            }
        }

        // Start runs on every behaviour before the first command, and the contact that follows
        // makes the rider begin grounded.
        PlayerLoop.StartBehaviours();
        ride.Run("enter Ground");
        return ride;
    }

    /// <summary>The engine's contacts for one physics step: those that last, then arrivals at the finish.</summary>
    void Contacts()
    {
        foreach (GameObject other in contacts.Values.ToList())
        {
            // The player loop calls this after moving the bodies and before Update, so each held
            // contact gets one OnCollisionStay per step.
            Rider.gameObject.SendMessage("OnCollisionStay", new Collision(other));
        }
        // A body arrives once its z reaches the finish's z. ToList lets the loop remove from
        // movers while going through them. Both sides get OnCollisionEnter, so the finish's
        // RaceScript sees each arrival.
        foreach (GameObject mover in movers.Where(m => m.transform.position.z >= Finish.transform.position.z).ToList())
        {
            movers.Remove(mover);
            mover.SendMessage("OnCollisionEnter", new Collision(Finish));
            Finish.SendMessage("OnCollisionEnter", new Collision(mover));
        }
    }

    /// <summary>Carries out one command and prints what the screen shows.</summary>
    public void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        string last = words[^1];
        GameObject other = null;
        GameObject Touched() => other = new GameObject(last) { tag = last };
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds become 0.02 s steps, rounded: wait 2.48 gives 124 steps, and wait
                    // 0.01 gives Math.Round(0.5) = 0, so no step at all.
                    for (int i = (int)Math.Round(float.Parse(last) * 50); i > 0; i--)
                    {
                        PlayerLoop.Step(Contacts);
                    }
                    break;
                case "input":
                    // The name is every word between the first and the last, so input Mouse X 1
                    // sets "Mouse X" to 1; input Jump alone fails to parse Jump as a number and
                    // prints the command list.
                    Input.Set(string.Join(" ", words[1..^1]), float.Parse(last));
                    break;
                case "enter":
                    // The finish is the level's own object, which carries the race's RaceScript.
                    contacts[last] = other = last == Finish.tag ? Finish : Touched();
                    // The object is stored before the message goes out, so every later step sends
                    // OnCollisionStay for it until an exit.
                    Rider.gameObject.SendMessage("OnCollisionEnter", new Collision(other));
                    break;
                case "exit":
                    if (contacts.Remove(last, out other))
                    {
                        Rider.gameObject.SendMessage("OnCollisionExit", new Collision(other));
                    }
                    break;
                case "trigger":
                    // A fresh object with a Collider gets Enter and Stay together in this command
                    // only; it is not kept, so later steps send no further Stay.
                    Rider.gameObject.SendMessage("OnTriggerEnter", Touched().AddComponent<Collider>());
                    Rider.gameObject.SendMessage("OnTriggerStay", other.GetComponent<Collider>());
                    break;
                case "trick":
                    Rider.PointerDownStyle(int.Parse(last));
                    break;
                case "release":
                    Rider.PointerUpStyle();
                    break;
                case "boost":
                    // Like a press on a disabled button, boost does nothing while the button is
                    // not interactable.
                    if (BoostButton.interactable)
                    {
                        Rider.BoostPowerupUsed();
                    }
                    break;
                case "turn":
                    Rider.ChangeDirection();
                    break;
                default:
                    throw new FormatException();
            }
        }
        catch (FormatException)
        {
            Console.WriteLine(Commands);
        }
        // The screen line follows every non-blank command, even one that failed.
        Console.WriteLine(Screen());
    }

    /// <summary>One line of what the screen shows.</summary>
    public string Screen()
    {
        Rigidbody body = Rider.rigidbdy;
        // Labels come in a fixed order, each shown as name="text" only while active in the
        // hierarchy, such as Countdown="3" before the countdown ends.
        string shown = string.Concat(new[] { Rider.LevelModeText.transform.GetChild(0).GetComponent<Text>(), Rider.Countdown, Rider.Score, Rider.Coins, Rider.txt_Style }
            .Where(t => t.gameObject.activeInHierarchy).Select(t => " " + t.gameObject.name + "=\"" + t.text + "\""));
        Image glider = Rider.GliderUI.transform.GetChild(0).GetComponent<Image>();
        // Speed is the length of the velocity; anim shows - until some state has been played.
        return $"t={Time.time:F2} pos={body.transform.position} speed={MathF.Sqrt(Vector3.SqrMagnitude(body.velocity)):F1} {(Rider.isGrounded ? "grounded" : "airborne")} anim={Rider.anim.state ?? "-"}{shown}"
            + $" boost={Rider.Boost.GetComponent<Image>().fillAmount:F3} {(BoostButton.interactable ? "on" : "off")}"
            + (Rider.GliderUI.activeInHierarchy ? $" glider={glider.fillAmount:F2}" : "") + (Rider.pity.activeSelf ? " pity" : "");
    }
}
