/*
 * Plays levels through Ride's own Build and commands and checks what the rider, its UI and
 * GameManager show: banner, countdown, steering, air and landing, tricks and coins, boost,
 * objectives, pickups, level ends and turning. Each test builds a fresh level, since Build clears
 * the scene, but GameManager and SaveData are shared singletons, so coin checks compare against
 * amounts read just before. The assembly disables parallel test runs, so these shared statics and
 * the redirected Console are never used by two tests at once.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SnowboardController.Controls;

/// <summary>
/// What the game does, played through the start's own scene and commands.
/// </summary>
public class RideTests
{
    /// <summary>
    /// These match Build's table: 1 is odd and not a race, so score-based; 2 is even, so
    /// time-based; 3 is a race.
    /// </summary>
    const int Score = 1, Race = 3, TimeTrial = 2;

    static Ride Play(int level, string commands, SnowboardController.Controls controls = Keyboard)
    {
        Ride ride = Ride.Build(level, controls);
        Run(ride, commands);
        return ride;
    }

    static void Run(Ride ride, string commands)
    {
        foreach (string command in commands.Split(';'))
        {
            ride.Run(command);
        }
    }

    /// <summary>What the game logs while the commands run.</summary>
    static string Log(Action run)
    {
        // Debug.Log and Ride's screen lines both go to Console, so swapping Console.Out captures
        // what the game reports, and the finally restores it even when a run throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    static Text Banner(Ride ride) => ride.Rider.LevelModeText.transform.GetChild(0).GetComponent<Text>();
    static bool[] TrickButtons(Ride ride) => Enumerable.Range(0, 3).Select(i => ride.Rider.go_style.transform.GetChild(i).GetComponent<Button>().interactable).ToArray();
    static float Speed(Ride ride) => MathF.Sqrt(Vector3.SqrMagnitude(ride.Rider.rigidbdy.velocity));

    [Fact]
    public void LevelStartShowsTheSortOfLevelThenHidesTheBanner()
    {
        Assert.Equal("SCORE TO WIN", Banner(Play(Score, "")).text);

        Ride race = Play(Race, "");
        Assert.Equal("RACE TO WIN", Banner(race).text);
        Assert.All(race.Rider.competitors, racer => Assert.True(racer.activeSelf));

        // 2.48 s is 124 steps, so the banner is still up, and one more 0.02 s step hides it.
        Ride time = Play(TimeTrial, "wait 2.48");
        Assert.Equal("TIME TRIAL", Banner(time).text);
        Assert.False(time.Rider.Score.transform.parent.gameObject.activeSelf);
        Assert.True(time.Rider.LevelModeText.activeSelf);
        time.Run("wait 0.02");
        Assert.False(time.Rider.LevelModeText.activeSelf);
    }

    [Fact]
    public void CountdownHoldsTheRiderThenStartsTheRacers()
    {
        // Throttle and jump are held from the start, yet the rider stays at the origin through
        // each second of the countdown.
        Ride ride = Play(Race, "input Vertical 1;input Jump 1");
        foreach (string text in new[] { "2", "1", "GO!" })
        {
            ride.Run("wait 1");
            Assert.Equal(text, ride.Rider.Countdown.text);
            Assert.Equal(Vector3.zero, ride.Rider.transform.position);
        }
        Run(ride, "input Jump 0;wait 1.5");
        Assert.False(ride.Rider.Countdown.gameObject.activeSelf);
        Assert.True(ride.Rider.transform.position.z > 0);
        float racer1 = GameObject.Find("Racer_1").transform.position.z, racer2 = GameObject.Find("Racer_2").transform.position.z;
        Assert.True(racer2 > racer1 && racer1 > 0);
    }

    [Fact]
    public void RidingSteersAndJumpsWithEachControlAndSetsDrag()
    {
        // Tilt steers with the Mouse X axis, the other two controls with Horizontal.
        foreach ((SnowboardController.Controls controls, string steer) in new[] { (Keyboard, "Horizontal"), (Mobile, "Horizontal"), (Tilt, "Mouse X") })
        {
            Ride ride = Play(TimeTrial, "wait 5;input " + steer + " 1;wait 0.5", controls);
            Assert.True(ride.Rider.transform.forward.x > 0.1f && ride.Rider.transform.position.z > 0);
            Assert.Equal(0.8f, ride.Rider.rigidbdy.drag);
            Run(ride, "input Jump 1;wait 0.1");
            Assert.InRange(ride.Rider.rigidbdy.velocity.y, 1f, ride.Rider.jumpDistance);
        }
        Ride air = Play(TimeTrial, "wait 4.5;exit Ground;wait 0.1");
        Assert.Equal(0.2f, air.Rider.rigidbdy.drag);
    }

    [Fact]
    public void GroundContactSetsAirborneTrickButtonsAndLandingFacesTheCamera()
    {
        Ride ride = Play(TimeTrial, "wait 4;input Horizontal 1;wait 0.5;input Horizontal 0;exit Ground;wait 0.02");
        Assert.True(GameManager.Instance.isAirborne);
        Assert.All(TrickButtons(ride), Assert.True);
        Assert.True(ride.Rider.transform.forward.x > 0.1f);
        ride.Run("enter Ground");
        // Landing sets the rider's rotation to the camera's local rotation at once, before any
        // further step.
        Assert.Equal(Camera.main.transform.localRotation, ride.Rider.transform.rotation);
        ride.Run("wait 0.02");
        Assert.False(GameManager.Instance.isAirborne);
        Assert.All(TrickButtons(ride), Assert.False);
    }

    [Fact]
    public void TricksScoreAfterTwoSecondsInTheAirAndBankCoins()
    {
        // The trick begins at the moment of leaving the ground but scores nothing within 1.9 s.
        Ride ride = Play(Score, "wait 4;exit Ground;input Horizontal 1;trick 1;wait 1.9");
        Assert.Equal(0, ride.Rider.currentscore);
        ride.Run("wait 2.2");
        Assert.StartsWith("BIGAIR ", ride.Rider.txt_Style.text);
        Assert.True(ride.Rider.currentscore > 100);
        int points = ride.Rider.trick_points, coins = SaveData.Instance.Coins;
        ride.Run("release");
        // Release banks trick_points / 100 coins with integer division, so 250 points would give 2
        // coins.
        Assert.Equal(coins + points / 100, SaveData.Instance.Coins);
        Assert.Equal("" + SaveData.Instance.Coins, ride.Rider.Coins.text);
        foreach ((int trick, string name) in new[] { (2, "YOLO "), (3, "SPIDEY! ") })
        {
            Run(ride, "trick " + trick + ";wait 0.1");
            Assert.StartsWith(name, ride.Rider.txt_Style.text);
        }
        Run(ride, "release;wait 0.1");
        Assert.StartsWith("LOWKICK ", ride.Rider.txt_Style.text);
        // Landing clears the trick count, the points and the style label, and a trick pressed on
        // the ground then starts nothing.
        Run(ride, "input Horizontal 0;trick 2;wait 0.5;enter Ground;wait 0.02;trick 1");
        Assert.Equal(0, ride.Rider.anim.GetInteger("trickCount"));
        Assert.Equal(0, ride.Rider.trick_points);
        Assert.False(ride.Rider.txt_Style.gameObject.activeSelf);
    }

    [Fact]
    public void BoostFillsWithTricksAndDoublesSpeedForTwoSeconds()
    {
        Ride ride = Play(TimeTrial, "wait 4;exit Ground;wait 2;trick 1;wait 8");
        // The meter is near 0.4 after the 8 s wait, but the button comes on only 0.2 s later.
        Assert.InRange(ride.Rider.Boost.GetComponent<Image>().fillAmount, 0.39f, 0.401f);
        Assert.False(ride.BoostButton.interactable);
        ride.Run("wait 0.2");
        Assert.True(ride.BoostButton.interactable);
        ride.Run("boost");
        Assert.Equal(40f, ride.Rider.speed);
        Assert.Equal(0f, ride.Rider.Boost.GetComponent<Image>().fillAmount);
        Assert.False(ride.BoostButton.interactable);
        ride.Run("wait 2");
        Assert.Equal(20f, ride.Rider.speed);
    }

    [Fact]
    public void ObjectiveShowsScoreOrRankFromTheDistances()
    {
        Assert.Equal("Score: 0/100", Play(Score, "wait 0.02").Rider.Score.text);
        Ride race = Play(Race, "wait 6");
        // A race objective is a rank among the rider and its two racers: third at 6 s, first 10 s
        // later.
        Assert.Equal("Rank: 3/3", race.Rider.Score.text);
        race.Run("wait 10");
        Assert.Equal("Rank: 1/3", race.Rider.Score.text);
    }

    [Fact]
    public void PickupsGlideAndGiveCoinsAndAGroundTriggerWobbles()
    {
        Ride ride = Play(TimeTrial, "wait 4;exit Ground;trigger Glider;wait 1");
        Assert.InRange(ride.Rider.GliderUI.transform.GetChild(0).GetComponent<Image>().fillAmount, 0.89f, 0.91f);
        Assert.True(ride.Rider.Glider_Snowboarder.activeSelf && ride.Rider.rigidbdy.velocity.y > 0);
        ride.Run("wait 9.02");
        Assert.False(ride.Rider.GliderUI.activeSelf);
        Assert.True(ride.Rider.Snowboarder.activeSelf);

        int coins = SaveData.Instance.Coins;
        Run(ride, "trigger Gold;wait 1.9");
        // A Gold trigger adds 10 coins, and a Gold collision adds 2 more.
        Assert.Equal(coins + 10, SaveData.Instance.Coins);
        ride.Run("enter Gold");
        Assert.Equal(coins + 12, SaveData.Instance.Coins);

        // A ground trigger at 6 s shows pity, plays Wobble and slows the rider below 5; a second
        // later the rider is back to Movement.
        ride = Play(TimeTrial, "wait 6;trigger Ground;wait 1");
        Assert.True(ride.Rider.pity.activeSelf);
        Assert.Equal("Wobble", ride.Rider.anim.state);
        Assert.True(Speed(ride) < 5);
        ride.Run("wait 1");
        Assert.False(ride.Rider.pity.activeSelf);
        Assert.Equal("Movement", ride.Rider.anim.state);
    }

    [Fact]
    public void LevelEndsByTheRulesOfItsSort()
    {
        Assert.Contains("Level 3 complete", Log(() => Play(Race, "wait 30")));
        Ride lost = null;
        Assert.Contains("Level 7 lost", Log(() => lost = Play(7, "wait 4;exit Ground;wait 4;enter Ground;wait 40")));
        // rank starts at 1 and rises by one per arriving racer, so 3 means both racers reached the
        // finish before the rider, and on this race level that loses.
        Assert.Equal(3, lost.Finish.GetComponent<RaceScript>().rank);
        // Reaching the finish of a score level with no score loses it; after one scoring trick the
        // same finish wins, plays Victory and stops the rider.
        Assert.Contains("Level 1 lost", Log(() => Play(Score, "enter GameComplete")));
        Ride won = null;
        Assert.Contains("Level 1 complete", Log(() => won = Play(Score, "wait 4;exit Ground;wait 2;trick 1;wait 2.1;enter GameComplete")));
        Assert.Equal("Victory", won.Rider.anim.state);
        Assert.Equal(0f, won.Rider.speed);
        Assert.Contains("Level 2 complete", Log(() => Play(TimeTrial, "enter GameComplete")));
        Assert.Contains("Level 2 lost", Log(() => Play(TimeTrial, "enter GameOver")));
    }

    [Fact]
    public void ChangeDirectionTurnsRiderAndCameraToTheDirection()
    {
        Ride ride = Play(Score, "turn");
        foreach (Transform turned in new[] { ride.Rider.transform, Camera.main.transform })
        {
            // The direction point lies at 45 degrees from the origin, so both forward components
            // are about 0.707.
            Assert.InRange(turned.forward.x, 0.7f, 0.71f);
            Assert.InRange(turned.forward.z, 0.7f, 0.71f);
        }
    }
}
