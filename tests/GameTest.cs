/*
 * Base class for the scene tests. The constructor resets shared state. Each test then loads a
 * scene with Load and drives it with Press, Shake, Click, Thumb, Lift, Throw and CatchBall, each
 * of which ends by running frames through Wait. Wait steps Engine.Frame at sixty frames per second
 * of game time and records each NewPointsHUD's text the first time it is found, so Messages lists
 * popups in the order they appeared. The lookups search the live scene on every call, so they
 * follow each new load.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's scenes and runs frames, as the host does; collects the messages shown.
public abstract class GameTest
{
    protected readonly List<string> Messages = new List<string>();
    /// <summary>
    /// Every popup already recorded. HashSet.Add returns false for one seen before, so as the Where
    /// filter it passes each popup once, even though the popup stays in the scene for many frames.
    /// </summary>
    readonly HashSet<NewPointsHUD> _seen = new HashSet<NewPointsHUD>();

    protected GameTest()
    {
        // Each test gets a new temporary preferences file, so a saved high score does not carry
        // over. Seeding Random with 1 makes each run repeat, and lifting both fingers drops
        // touches left by the last test.
        PlayerPrefs.FilePath = Path.GetTempFileName();
        UnityEngine.Random.InitState(1);
        Application.isEditor = true;
        GameController.Tilt = false;
        GameController.IsMute = false;
        Input.LiftFinger(0);
        Input.LiftFinger(1);
        Scenes.Register();
    }

    protected GameController Controller
    {
        get { return Object.FindObjectOfType<GameController>(); }
    }

    protected static Ball TheBall
    {
        get { return Object.FindObjectOfType<Ball>(); }
    }

    protected static PadController Pad(string name)
    {
        return GameObject.Find(name).GetComponent<PadController>();
    }

    protected static T[] All<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>();
    }

    protected static string TextOf(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    protected void Load(string scene)
    {
        Engine.LoadScene(scene);
        Wait(0.8f);
    }

    protected void Wait(float seconds)
    {
        // The frame count rounds up at 60 per second: 0.8 s runs 48 frames, 0.02 s runs 2, and 0
        // runs none.
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60); i++)
        {
            Engine.Frame();
            foreach (NewPointsHUD message in All<NewPointsHUD>().Where(_seen.Add))
            {
                Messages.Add(message.GetComponent<Text>().text);
            }
        }
    }

    protected void Press(KeyCode key)
    {
        Input.PressKey(key);
        Wait(0.02f);
    }

    protected void Shake()
    {
        // The tests expect one such event to show a Shake! message.
        Input.AddAccelerationEvent(new Vector3(0, 7, 0));
        Wait(0.02f);
    }

    protected void Click(string name)
    {
        Program.Click(name);
        Wait(0.02f);
    }

    protected void Thumb(float side, float y)
    {
        Program.PutThumb(side, y);
        Wait(0.02f);
    }

    protected void Lift(float side)
    {
        // A negative side is finger 0 and any other side is finger 1, the two fingers the
        // constructor lifts.
        Input.LiftFinger(side < 0 ? 0 : 1);
        Wait(0.02f);
    }

    // Sends the ball straight into a target from close by, as if thrown there.
    protected void Throw(Vector2 at, Vector2 direction, float seconds = 0.1f)
    {
        // If a pad is the ball's parent, that pad is launched first. The ball then starts 0.7 back
        // along the direction, e.g. a target (0,0) with direction (1,0) starts it at (-0.7,0).
        PadController holder = TheBall.transform.parent == null ? null : TheBall.transform.parent.GetComponent<PadController>();
        if (holder != null)
        {
            holder.LaunchBall();
        }
        TheBall.Launch(direction);
        TheBall.transform.position = at - direction.normalized * 0.7f;
        Wait(seconds);
    }

    // Throws the ball into the target from a side with no block close by.
    protected void ThrowClear(Vector2 at)
    {
        // Tries right, left, up and down in that order. It takes the first side whose start point
        // is more than 1.2 from every block, skipping the target block by its exact position.
        foreach (Vector2 direction in new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
        {
            Vector2 start = at - direction * 0.7f;
            if (All<CircleBlock>().All(b => (Vector2)b.transform.position == at || ((Vector2)b.transform.position - start).magnitude > 1.2f))
            {
                Throw(at, direction, 5 / 60f);
                return;
            }
        }
        Assert.Fail("no clear side");
    }

    protected void TakeGem()
    {
        // Aims at the last Gem that FindObjectsOfType returns.
        ThrowClear(All<Gem>().Last().transform.position);
    }

    protected void CatchWith(string pad)
    {
        Vector2 position = Pad(pad).transform.position;
        // The direction is (1,0) for a pad at positive x and (-1,0) for one at negative x, so the
        // ball arrives from the centre side.
        Throw(position, new Vector2(position.x, 0).normalized, 2 / 60f);
    }

    // Both thumbs follow the ball until a pad holds it.
    protected PadController CatchBall(float seconds = 10)
    {
        // Each frame both thumbs go to the ball's height. The loop stops once either pad reports
        // IsCannon, or after seconds*60 frames (600 for the default 10), in which case null is
        // returned.
        for (int i = 0; i < seconds * 60 && !Pad("LeftPad").IsCannon && !Pad("RightPad").IsCannon; i++)
        {
            float y = TheBall.transform.position.y;
            Program.PutThumb(-1, y);
            Program.PutThumb(1, y);
            Wait(1 / 60f);
        }
        return Pad("LeftPad").IsCannon ? Pad("LeftPad") : Pad("RightPad").IsCannon ? Pad("RightPad") : null;
    }
}
