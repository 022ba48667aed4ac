/*
 * Checks single GameController rules. The tests call it directly through RegisterPoint,
 * SetGemTaken, TogglePause and CanScore, or set its static fields, then run frames and read the
 * results.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches the jobs rest on.
public class RuleTests : GameTest
{
    [Fact]
    public void PointsTakeTheLevelShareAndPoolUntilAPause()
    {
        Load("Game");
        GameController.Level = 9;
        GameController.Piques = 25;
        // At level 9 with 25 piques, two points of 100 taken 0.1 s apart pool into one popup of
        // 238, with the extra text above the sum. The score is still 0 0.25 s after the first
        // point and is 238 after 0.35 s.
        Controller.RegisterPoint(100, -Vector2.one);
        Wait(0.1f);
        Controller.RegisterPoint(100, -Vector2.one, extraText: "Bonus");
        Wait(0.15f);
        Assert.Equal(0, GameController.Score);
        Wait(0.1f);
        Assert.Equal(238, GameController.Score);
        Assert.Equal(new[] { "Bonus\r\n+238" }, Messages);
    }

    [Fact]
    public void GemStreakNeedsThreeGemsWithinFiveSecondsAndStopsAtNoPiques()
    {
        Load("Game");
        // Two gems, a five-second gap and a third give no +1 pique message, so the streak starts
        // again.
        Controller.SetGemTaken(true);
        Controller.SetGemTaken(true);
        Wait(5);
        Controller.SetGemTaken(true);
        Press(KeyCode.Delete);
        Assert.DoesNotContain("+1 pique", Messages);

        // The third gem and these two form a streak, which takes the Delete press's pique back to
        // 0. The next three form another streak, whose message still shows while piques stay at 0.
        Controller.SetGemTaken(true);
        Controller.SetGemTaken(true);
        Wait(0.1f);
        Assert.Equal(0, GameController.Piques);
        Controller.SetGemTaken(true);
        Controller.SetGemTaken(true);
        Controller.SetGemTaken(true);
        Wait(0.1f);
        Assert.Equal(0, GameController.Piques);
        Assert.Equal(2, Messages.Count(m => m == "+1 pique"));
    }

    [Fact]
    public void ShakesCountOnlyHalfASecondApartAndRestartAfterFiveSeconds()
    {
        Load("Game");
        // Shakes 0.2 s apart count once, so four messages show but there is no tilt. After 5.1 s
        // of quiet the count starts again, and the fourth shake 0.6 s apart tilts.
        Shake();
        Wait(0.2f);
        Shake();
        Wait(0.6f);
        Shake();
        Wait(0.6f);
        Shake();
        Assert.False(GameController.Tilt);
        Assert.Equal(4, Messages.Count(m => m == "Shake!"));

        Wait(5.1f);
        Shake();
        Wait(0.6f);
        Shake();
        Wait(0.6f);
        Shake();
        Assert.False(GameController.Tilt);
        Wait(0.6f);
        Shake();
        Assert.True(GameController.Tilt);
    }

    [Fact]
    public void PauseHoldsPointsAndShakes()
    {
        Load("Game");
        // While paused, pooled points and shakes wait: there is no score, no popup, and the ball
        // stays with its pad. One second after resuming, the 117 arrives.
        Controller.RegisterPoint(100, -Vector2.one);
        Controller.TogglePause();
        Wait(1);
        Shake();
        Assert.Equal(0, GameController.Score);
        Assert.Empty(Messages);
        Assert.NotNull(TheBall.transform.parent);

        Controller.TogglePause();
        Wait(1);
        Assert.Equal(117, GameController.Score);
    }

    [Fact]
    public void CanScoreRefusesOnlyTheTutorialsFirstPoint()
    {
        Load("Game");
        Assert.True(Controller.CanScore());

        // Each Tutorial load refuses the first CanScore call and allows the next, and a registered
        // point uses up that refusal.
        Load("Tutorial");
        Assert.False(Controller.CanScore());
        Assert.True(Controller.CanScore());

        Load("Tutorial");
        Controller.RegisterPoint(100, -Vector2.one);
        Wait(0.3f);
        Assert.True(Controller.CanScore());
    }

    [Fact]
    public void GameOverKeepsAHigherBestAndEndsOnce()
    {
        // 167 does not beat a saved best of 1000, so Highscore shows and NewRecord stays hidden. A
        // second PageDown after more points keeps 167, and the best stays 1000 on reload.
        PlayerPrefs.SetInt("HighScoreV2", 1000);
        PlayerPrefs.Save();
        Load("Game");
        Controller.RegisterPoint(100, -Vector2.one);
        Wait(0.3f);
        Press(KeyCode.PageDown);
        Assert.Equal("167", TextOf("FinalScoreField"));
        Assert.Equal("BEST 1000", TextOf("HighscoreField"));
        Assert.Null(GameObject.Find("NewRecord"));
        Assert.NotNull(GameObject.Find("Highscore"));

        Controller.RegisterPoint(2000, -Vector2.one);
        Wait(0.3f);
        Press(KeyCode.PageDown);
        Assert.Equal("167", TextOf("FinalScoreField"));
        Load("Game");
        Assert.Equal(1000, GameController.HighScore);
    }

    [Fact]
    public void GrayBlocksOnlyBounceTheBall()
    {
        Load("Game");
        // Hitting a gray block adds no pique, and the block stays with its collider enabled.
        CircleBlock gray = All<CircleBlock>().First(b => b.Unbreakable);
        ThrowClear(gray.transform.position);
        Assert.Equal(0, GameController.Piques);
        Wait(0.5f);
        Assert.True(gray != null && gray.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void TutorialTurnsPiquesOffAndHoldsTheBallWhileAiming()
    {
        Load("Tutorial");
        // After two N presses and 5.1 s, hitting the right border adds no pique.
        Press(KeyCode.N);
        Press(KeyCode.N);
        Wait(5.1f);
        Throw(new Vector2(9.5f, 3), new Vector2(1, 0), 0.1f);
        Assert.Equal(0, GameController.Piques);

        // In Angle, a thumb tap and lift keeps the ball in the left pad. After another N, the same
        // tap throws it.
        CatchWith("LeftPad");
        Wait(0.1f);
        Assert.Equal(global::Tutorial.TutorialState.Angle, global::Tutorial.State);
        Thumb(-1, 0);
        Lift(-1);
        Assert.True(Pad("LeftPad").IsCannon);

        Press(KeyCode.N);
        Thumb(-1, 0);
        Lift(-1);
        Assert.False(Pad("LeftPad").IsCannon);
    }
}
