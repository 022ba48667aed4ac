/*
 * Runs whole play flows through the GameTest helpers and checks the outcome on screen, in
 * GameController's static fields and in saved preferences. To reach a state quickly, several tests
 * use keys whose effects TestKeys checks: Delete adds a pique, Home sets LevelFake to 2, Insert
 * starts the super ball and PageDown ends the game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of JOBS.md, run through the example's scenes.
public class JobTests : GameTest
{
    [Fact]
    public void StartGame()
    {
        // A best of 500 saved before loading must show up as HighScore once the game starts.
        PlayerPrefs.SetInt("HighScoreV2", 500);
        PlayerPrefs.Save();
        Load("MainScreen");
        Click("PlayButton");
        Assert.Equal("Game", Application.loadedLevelName);
        // There is no gem right after the click. Within the next 0.4 s a pad holds the ball, one
        // gem appears and ten blocks stand, at least one of them gray and unbreakable.
        Assert.Empty(All<Gem>());

        Wait(0.4f);
        Assert.True(TheBall.transform.parent.GetComponent<PadController>().IsCannon);
        Assert.Single(All<Gem>());
        Assert.Equal(10, All<CircleBlock>().Length);
        Assert.Contains(All<CircleBlock>(), b => b.Unbreakable && b.GetComponent<SpriteRenderer>().color == Color.gray);
        Assert.Equal("0", TextOf("HUDScore"));
        Assert.Equal("LEVEL 1", TextOf("HUDLevel"));
        Assert.Equal(500, GameController.HighScore);
    }

    [Fact]
    public void AimAndThrow()
    {
        Load("Game");
        PadController pad = TheBall.transform.parent.GetComponent<PadController>();
        // -1 for the left pad and 1 for the right, which is also the side that Thumb and Lift
        // take.
        float side = pad.transform.position.x < 0 ? -1 : 1;
        Thumb(side, 0);
        Thumb(side, 1.5f);
        // Dragging the thumb to 1.5 while the pad holds the ball leaves the pad at y 0; lifting
        // the thumb throws the ball.
        Assert.Equal(0, pad.transform.position.y);
        Lift(side);

        Assert.Null(TheBall.transform.parent);
        Assert.False(pad.IsCannon);
        Vector2 velocity = TheBall.GetComponent<Rigidbody2D>().velocity;
        // The ball leaves toward the centre and upward: x has the opposite sign to the pad's side,
        // and y is positive.
        Assert.True(velocity.x * side < 0 && velocity.y > 0);
        Assert.NotNull(CatchBall());
    }

    [Fact]
    public void TakeAGem()
    {
        Load("Game");
        TakeGem();
        // The gem sound plays at once, but the score stays 0 until the short wait, after which it
        // shows as +117.
        Assert.Contains(TheBall.GemSound, TheBall.GetComponent<AudioSource>().PlayedOneShots);
        Assert.Equal(0, GameController.Score);
        Wait(0.2f);
        Assert.Equal("+117", Messages.Last());
        Assert.Equal(117, GameController.Score);
        // Taking the gem also moves LevelFake to 2 and sets the super-ball timer to 16.
        Assert.Equal(2, GameController.LevelFake);
        Assert.Equal(16, Controller.SuperBallMaxTimer);
        Assert.True(Controller.GemTaken);

        Wait(0.3f);
        Assert.Empty(All<Gem>());
        // The next gem waits for a catch: 0.4 s after the right pad holds the ball, GemTaken is
        // cleared, one gem is back and the block count has grown by Level/2.
        CatchWith("RightPad");
        Assert.True(Pad("RightPad").IsCannon);
        Wait(0.4f);
        Assert.False(Controller.GemTaken);
        Assert.Single(All<Gem>());
        Assert.Equal(10 + GameController.Level / 2, All<CircleBlock>().Length);
    }

    [Fact]
    public void Miss()
    {
        Load("Game");
        // Sends the ball into the left border at x -9.5. This counts one pique, plays the
        // bad-border sound, moves the camera off zero and leaves the ball moving right.
        Throw(new Vector2(-9.5f, 3), new Vector2(-1, 0), 2 / 60f);
        Assert.Equal(1, GameController.Piques);
        Assert.Equal(TheBall.BadBorderSound, TheBall.GetComponent<AudioSource>().PlayedOneShots.Last());
        Assert.NotEqual(Vector3.zero, Camera.main.transform.position);
        Assert.True(TheBall.GetComponent<Rigidbody2D>().velocity.x > 0);

        CircleBlock red = All<CircleBlock>().First(b => !b.Unbreakable);
        // Hitting a breakable block also adds a pique. Within 0.4 s the block is destroyed, and
        // Unity's overloaded == reports a destroyed object as null.
        ThrowClear(red.transform.position);
        Assert.Equal(2, GameController.Piques);
        Wait(0.4f);
        Assert.True(red == null);
        Assert.Equal(9, All<CircleBlock>().Length);
    }

    [Fact]
    public void GemStreak()
    {
        Load("Game");
        // Two piques are added first. Three gem catches then show a +1 pique message, and the
        // count ends at 1.
        Press(KeyCode.Delete);
        Press(KeyCode.Delete);
        for (int i = 0; i < 3; i++)
        {
            TakeGem();
            CatchWith("LeftPad");
            Wait(0.4f);
        }
        Assert.Contains("+1 pique", Messages);
        Assert.Equal(1, GameController.Piques);
    }

    [Fact]
    public void SuperBall()
    {
        Load("Game");
        // After five Home presses, a gem and a catch, exactly one SuperBallItem is expected within
        // six seconds.
        for (int i = 0; i < 5; i++)
        {
            Press(KeyCode.Home);
        }
        TakeGem();
        CatchWith("LeftPad");
        Wait(6);
        ThrowClear(All<SuperBallItem>().Single().transform.position);
        Assert.True(Controller.IsSuperBall);
        Assert.True(Controller.SuperballProgress.gameObject.activeSelf);
        Assert.Empty(All<SuperBallItem>());
        // The timer length is 15 plus the level.
        Assert.Equal(15 + GameController.Level, Controller.SuperBallMaxTimer);

        int score = GameController.Score;
        // During the super ball, taking a gem adds a pique and no score.
        TakeGem();
        Assert.Equal(1, GameController.Piques);
        Wait(0.4f);
        Assert.Equal(score, GameController.Score);

        // Hitting every block from below clears them without another pique. The clear shows a
        // bonus message and adds more than 1000 points.
        foreach (CircleBlock block in All<CircleBlock>())
        {
            Throw(block.transform.position, Vector2.up, 3 / 60f);
        }
        Wait(0.6f);
        Assert.Equal(1, GameController.Piques);
        Assert.Empty(All<CircleBlock>());
        Assert.StartsWith("Blocks cleared bonus", Messages.Last());
        Assert.True(GameController.Score > score + 1000);
        // The time already spent since the pickup, plus MaxTimer minus one second, runs past the
        // timer.
        Wait(Controller.SuperBallMaxTimer - 1);
        Assert.False(Controller.IsSuperBall);
    }

    [Fact]
    public void GameOverAndHighScore()
    {
        Load("Game");
        // One Home press, then MAX_PIQUES_PER_GAME Delete presses, end the game. The level field
        // reads 2 x50, and the final score of 100 becomes the new best.
        Press(KeyCode.Home);
        for (int i = 0; i < GameController.MAX_PIQUES_PER_GAME; i++)
        {
            Press(KeyCode.Delete);
        }
        Wait(0.8f);
        Assert.False(GameController.IsGameActive);
        Assert.Equal(Vector2.zero, Controller.GameOverPanel.GetComponent<Image>().rectTransform.anchoredPosition);
        Assert.Equal("0", TextOf("ScoreField"));
        Assert.Equal("2 <color=yellow>x50</color>", TextOf("LevelField"));
        Assert.Equal("100", TextOf("FinalScoreField"));
        Assert.Equal("BEST 100", TextOf("HighscoreField"));
        // NewRecord is shown and Highscore hidden when the best is beaten. The next load reads the
        // best back as 100.
        Assert.NotNull(GameObject.Find("NewRecord"));
        Assert.Null(GameObject.Find("Highscore"));

        Load("Game");
        Assert.Equal(100, GameController.HighScore);
    }

    [Fact]
    public void ShakeAndTilt()
    {
        Load("Game");
        // A shake frees the held ball, moves the blocks within 0.4 s and keeps one gem.
        Vector2[] before = All<CircleBlock>().Select(b => (Vector2)b.transform.position).ToArray();
        Shake();
        Assert.Equal("Shake!", Messages.Last());
        Assert.Null(TheBall.transform.parent);
        Wait(0.4f);
        Assert.NotEqual(before, All<CircleBlock>().Select(b => (Vector2)b.transform.position).ToArray());
        Assert.Single(All<Gem>());

        // Three more shakes 0.6 s apart show TILT!. Under tilt the left thumb cannot move its pad;
        // five seconds later the pad reaches y 3, checked to three decimals.
        for (int i = 0; i < 3; i++)
        {
            Wait(0.6f);
            Shake();
        }
        Assert.Equal("TILT!", Messages.Last());
        Assert.True(GameController.Tilt);
        Thumb(-1, 3);
        Assert.Equal(0, Pad("LeftPad").transform.position.y);
        Wait(5);
        Assert.False(GameController.Tilt);
        Thumb(-1, 3);
        Assert.Equal(3, Pad("LeftPad").transform.position.y, 3);
    }

    [Fact]
    public void PauseAndSound()
    {
        Load("Game");
        // A wait of 0 runs no frame, so the ball is moving when pause is clicked. While paused,
        // its position holds.
        Throw(Vector2.zero, new Vector2(1, 0), 0);
        Click("PauseButton");
        Wait(0.8f);
        Assert.True(GameController.IsPaused);
        Assert.Equal(Vector2.zero, Controller.PauseScreen.GetComponent<Image>().rectTransform.anchoredPosition);
        Vector3 ball = TheBall.transform.position;
        Wait(0.5f);
        Assert.Equal(ball, TheBall.transform.position);

        // Muting stops the controller's AudioSource, and unmuting plays it again.
        Click("ToggleSound");
        Assert.True(GameController.IsMute);
        Assert.False(Controller.GetComponent<AudioSource>().isPlaying);
        Click("ToggleSound");
        Assert.True(Controller.GetComponent<AudioSource>().isPlaying);

        Click("PauseResume");
        Wait(0.8f);
        Assert.False(GameController.IsPaused);
        Wait(0.1f);
        Assert.NotEqual(ball, TheBall.transform.position);
    }

    [Theory]
    [InlineData("Game", "PauseButton", "PauseMenu", "MainScreen")]
    [InlineData("Game", "PauseButton", "PauseRestart", "Game")]
    [InlineData("Game", "PauseButton", "PauseTutorial", "Tutorial")]
    [InlineData("Game", "-", "GameOverPlay", "Game")]
    [InlineData("Game", "-", "GameOverMenu", "MainScreen")]
    [InlineData("MainScreen", null, "TutorialButton", "Tutorial")]
    public void MoveBetweenScreens(string scene, string open, string button, string expected)
    {
        Load(scene);
        // "-" ends the game with PageDown to reach the game-over buttons. Null opens nothing, and
        // any other value is a button clicked first.
        if (open == "-")
        {
            Press(KeyCode.PageDown);
        }
        else if (open != null)
        {
            Click(open);
        }
        Wait(0.8f);
        Click(button);
        Wait(0.85f);
        Assert.Equal(expected, Application.loadedLevelName);
    }

    [Fact]
    public void TestKeys()
    {
        Load("Game");
        // Each key is checked by its effect alone. Return leaves between 15 and 39 blocks, and G
        // adds a second gem.
        Press(KeyCode.Return);
        Assert.InRange(All<CircleBlock>().Length, 15, 39);
        Press(KeyCode.G);
        Assert.Equal(2, All<Gem>().Length);
        Press(KeyCode.Delete);
        Assert.Equal(1, GameController.Piques);
        Press(KeyCode.Insert);
        Assert.True(Controller.IsSuperBall);
        Press(KeyCode.Home);
        Assert.Equal(2, GameController.LevelFake);
        Press(KeyCode.PageDown);
        Assert.False(GameController.IsGameActive);
    }

    [Fact]
    public void Tutorial()
    {
        Load("Tutorial");
        // The tutorial starts in MovementPressing with no ball and the score text at alpha 0.
        // Pressing both thumbs moves it to MovementDragging. Within 3 s the second text replaces
        // the first, and one of five reward lines shows.
        Assert.Equal(global::Tutorial.TutorialState.MovementPressing, global::Tutorial.State);
        Assert.Null(GameObject.Find("ball"));
        Assert.Equal(0, GameObject.Find("HUDScore").GetComponent<Text>().color.a);
        Thumb(-1, 0);
        Thumb(1, 0);
        Wait(1);
        Assert.Equal(global::Tutorial.TutorialState.MovementDragging, global::Tutorial.State);
        Text first = GameObject.Find("MovementPressing").GetComponent<Text>();
        Text second = GameObject.Find("MovementDragging").GetComponent<Text>();
        Wait(3);
        Assert.Equal(0, first.color.a);
        Assert.Equal(1, second.color.a);
        Assert.Contains(GameObject.Find("RewardText").GetComponent<Text>().text, new[] { "Well done!", "Good job!", "Awesome!", "Nice job!", "Great!" });

        // Thumbs at opposite ends, 4.4 and -4.4, lead to CatchBall. Catching the ball then leads
        // to Angle.
        Thumb(-1, 4.4f);
        Thumb(1, -4.4f);
        Wait(0.1f);
        Assert.Equal(global::Tutorial.TutorialState.CatchBall, global::Tutorial.State);
        Wait(5);
        Assert.NotNull(CatchBall());
        Wait(0.1f);
        Assert.Equal(global::Tutorial.TutorialState.Angle, global::Tutorial.State);

        // N steps through the remaining states. At End, the end screen is in place after 3.9 s,
        // and a last N returns to MainScreen.
        while (global::Tutorial.State != global::Tutorial.TutorialState.End)
        {
            Press(KeyCode.N);
        }
        Wait(3.9f);
        Assert.Equal(Vector2.zero, GameObject.Find("EndScreen").GetComponent<Image>().rectTransform.anchoredPosition);
        Press(KeyCode.N);
        Assert.Equal("MainScreen", Application.loadedLevelName);
    }
}
