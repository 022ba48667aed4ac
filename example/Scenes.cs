// The scenes "Game", "Tutorial" and "MainScreen", built in code from the names the scripts look up
// (no art: blank placeholders, colours only). The tests build their scenes here too.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Game and Tutorial share one builder and differ only in the tutorial flag.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Game", () => BuildGame(false));
        Engine.RegisterScene("Tutorial", () => BuildGame(true));
        Engine.RegisterScene("MainScreen", BuildMainScreen);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent);
        // With no parent, the local position is the world position.
        obj.transform.localPosition = new Vector3(x, y, 0);
        return obj;
    }

    static Color Html(string html)
    {
        // Only fixed hex strings are passed, so the parse result is not checked.
        ColorUtility.TryParseHtmlString(html, out Color color);
        return color;
    }

    static GameObject Sprite(string name, Color color, Transform parent = null, float x = 0, float y = 0)
    {
        GameObject obj = Make(name, parent, x, y);
        obj.AddComponent<SpriteRenderer>().color = color;
        return obj;
    }

    static void Box(GameObject obj, float width, float height)
    {
        obj.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
    }

    static CircleCollider2D Circle(GameObject obj, float radius, bool trigger = false)
    {
        var circle = obj.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = trigger;
        return circle;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static void Button(string name, Transform parent, Action onClick)
    {
        Make(name, parent).AddComponent<Button>().onClick.AddListener(onClick);
    }

    static GameObject Panel(string name, Transform parent)
    {
        GameObject panel = Make(name, parent);
        panel.AddComponent<Image>().rectTransform.anchoredPosition = new Vector2(0, 800);
        return panel;
    }

    static void MakeCamera()
    {
        GameObject camera = Make("Main Camera");
        // Camera.main finds the camera by this tag.
        camera.tag = "MainCamera";
        // A half-height of 5.5 matches PadController's 5.5 and the inner edges of the top and
        // bottom walls: 5.75 minus half of 0.5.
        camera.AddComponent<Camera>().orthographicSize = 5.5f;
        camera.AddComponent<Shaker>();
    }

    static void BuildMainScreen()
    {
        MakeCamera();
        GameObject canvas = Make("Canvas");
        // These buttons load scenes through GameScreensFunctions.
        Button("PlayButton", canvas.transform, GameScreensFunctions.GoToGame);
        Button("TutorialButton", canvas.transform, GameScreensFunctions.GoToTutorial);
    }

    static void BuildGame(bool tutorial)
    {
        MakeCamera();
        GameObject controllerObject = Make("GameController");
        var controller = controllerObject.AddComponent<GameController>();
        controllerObject.AddComponent<LerpFloat>();
        controllerObject.AddComponent<AudioSource>();

        GameObject ballObject = Sprite("ball", Html("#73C522"));
        // Ball, CircleBlock, PadController and SuperBallItem match the tag "ball"; PadController
        // and Program find the object by the name "ball".
        ballObject.tag = "ball";
        // Kinematic until a launch; Ball.Launch turns physics on.
        ballObject.AddComponent<Rigidbody2D>().isKinematic = true;
        Circle(ballObject, 0.25f);
        ballObject.AddComponent<AudioSource>();
        var ball = ballObject.AddComponent<Ball>();
        ball.GemSound = new AudioClip { name = "gem" };
        ball.BadBorderSound = new AudioClip { name = "bad border" };

        foreach (float side in new[] { -1f, 1f })
        {
            // Thumbs share the pads' x of ±8.5. The sign of x fixes each one's side, and
            // Program.PutThumb aims fingers at the same columns.
            var thumb = Sprite(side < 0 ? "thumbLeft" : "thumbRight", Html("#666666"), null, 8.5f * side).AddComponent<Thumb>();
            GameObject pad = Sprite(side < 0 ? "LeftPad" : "RightPad", Html("#00B4D1"), null, 8.5f * side);
            // A pad 1.6 tall has a half-height of 0.8, the 0.8 subtracted in PadController's
            // MAX_Y.
            Box(pad, 0.3f, 1.6f);
            pad.AddComponent<PadController>().Thumb = thumb;
        }

        GameObject borders = Make("Borders");
        foreach (float side in new[] { -1f, 1f })
        {
            // The side walls at x = ±9.5 carry the BadBorder tag that Ball reacts to. The top and
            // bottom walls carry no tag, so the ball only bounces off them.
            GameObject wall = Sprite(side < 0 ? "Left" : "Right", Html("#ED1B3E"), borders.transform, 9.5f * side);
            wall.tag = "BadBorder";
            Box(wall, 0.5f, 12);
            Box(Sprite(side < 0 ? "Bottom" : "Top", Color.white, borders.transform, 0, 5.75f * side), 20, 0.5f);
        }

        GameObject fade = Make("FadePanel");
        fade.AddComponent<Image>();
        fade.AddComponent<Fade>();

        Transform canvas = Make("Canvas").transform;
        GameObject gameOver = Panel("GameOverPanel", canvas);
        Make("Background", gameOver.transform).AddComponent<GrowOrShrink>();
        foreach (string name in new[] { "ScoreField", "LevelField", "FinalScoreField", "HighscoreField" })
        {
            Label(name, gameOver.transform);
        }
        Label("NewRecord", gameOver.transform, "NEW RECORD!");
        Label("Highscore", gameOver.transform, "HIGHSCORE");
        Button("GameOverPlay", gameOver.transform, controller.GoToGameFromGameOver);
        Button("GameOverMenu", gameOver.transform, controller.GoToMainScreenFromGameOver);

        GameObject pause = Panel("PauseScreen", canvas);
        // The listener ignores the new value and calls ToggleMute on every change; Program.Click
        // flips isOn to fire it.
        Make("ToggleSound", pause.transform).AddComponent<Toggle>().onValueChanged.AddListener(on => controller.ToggleMute());
        Button("PauseResume", pause.transform, controller.TogglePause);
        Button("PauseRestart", pause.transform, controller.GoToGameFromPause);
        Button("PauseMenu", pause.transform, controller.GoToMainScreenFromPause);
        Button("PauseTutorial", pause.transform, controller.GoToTutorial);
        GameObject pauseButton = Make("PauseButton", canvas);
        pauseButton.AddComponent<Button>().onClick.AddListener(controller.TogglePause);

        Transform hud = Make("CanvasHUD").transform;
        // HUD looks up its sibling HUDLevel under CanvasHUD, so both labels must share this
        // parent.
        Label("HUDScore", hud).gameObject.AddComponent<HUD>();
        Label("HUDLevel", hud);
        Make("PiquesProgressBack", hud).AddComponent<Image>().color = Html("#999999");
        var piques = Make("PiquesProgress", hud).AddComponent<Image>();
        piques.color = Html("#FF00D7");
        // The piques bar starts empty.
        piques.fillAmount = 0;
        var superball = Make("SuperballProgress", hud).AddComponent<Image>();
        // The super ball bar stays hidden until something activates it.
        superball.gameObject.SetActive(false);

        GameObject gem = Sprite("Gem", Html("#00B4D1"));
        // A trigger, so the ball passes through a gem instead of bouncing off it.
        Circle(gem, 0.4f, true);
        gem.AddComponent<LerpColor>();
        gem.AddComponent<GrowOrShrink>();
        gem.AddComponent<Gem>();

        GameObject block = Sprite("Block", Html("#ED1B3E"));
        // A solid collider, so the ball bounces off blocks.
        Circle(block, 0.5f);
        block.AddComponent<GrowOrShrink>();
        block.AddComponent<Shaker>();
        block.AddComponent<CircleBlock>();

        GameObject superBall = Sprite("SuperBall", Html("#ED1B3E"));
        superBall.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        // Radius 1 at a scale of 0.4 makes a trigger 0.4 world units across its radius.
        Circle(superBall, 1, true);
        superBall.AddComponent<GrowOrShrink>();
        superBall.AddComponent<SuperBallItem>();

        GameObject message = Make("MessageNotifier");
        message.AddComponent<Text>();

        // The scene's message object serves as the controller's notifier, and the same object is
        // also passed to MakePrefab below.
        controller.MessageNotifier = message.AddComponent<NewPointsHUD>();
        controller.Gem = Engine.MakePrefab(gem);
        controller.Block = Engine.MakePrefab(block);
        controller.SuperBall = Engine.MakePrefab(superBall);
        Engine.MakePrefab(message);
        controller.GameOverPanel = gameOver;
        controller.PauseScreen = pause;
        controller.PauseButton = pauseButton;
        controller.SuperballProgress = superball;
        controller.PiquesProgress = piques;

        if (tutorial)
        {
            // Only the tutorial variant gets the Tutorial script, the RewardText label and the end
            // screen.
            var lesson = controllerObject.AddComponent<Tutorial>();
            Label("RewardText", hud);
            GameObject end = Panel("EndScreen", canvas);
            Button("EndTutorialRepeat", end.transform, lesson.GoToTutorialFromEndTutorial);
            Button("EndTutorialPlay", end.transform, lesson.GoToGameFromEndTutorial);
            Button("EndTutorialMenu", end.transform, lesson.GoToMenuFromEndTutorial);
            Label("EndScreenInstructions", canvas);
            lesson.StateText = Engine.MakePrefab(Make("StateText"));
            // StateText starts fully transparent, so Program's show command skips it.
            lesson.StateText.AddComponent<Text>().color = Color.clear;
            lesson.ThumbIndicator = Engine.MakePrefab(Sprite("ThumbIndicator", Html("#FF9999")));
            lesson.ThumbIndicator.AddComponent<GrowOrShrink>();
        }
    }
}
