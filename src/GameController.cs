/*
 * Runs one round of the ball game. It lays out random blocks, a gem and sometimes a super ball
 * pickup on fixed grids. It pools scored points and shows them as floating messages, and it counts
 * piques toward game over. It also drives super ball mode, the pause and game-over panels, and the
 * background music. Awake resets the static score state, loads the high score and queues the first
 * board; SpawnObjects shrinks the blocks, and CreateObjects, invoked after the fade delay,
 * replaces them. Score, level, multipliers and piques are static, so they outlive this component;
 * ResetGame restores them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the best final score, read by LoadHighscore and written by
    /// SaveHighscore.
    /// </summary>
    const string HIGHSCORE_VAR = "HighScoreV2";
    /// <summary>
    /// Piques count up from zero, and reaching this many ends the game in DecreasePiques; the pique
    /// bar shows Piques divided by it.
    /// </summary>
    public const int MAX_PIQUES_PER_GAME = 50;
    /// <summary>
    /// Bonus per displayed level added at game over: finalScore = Score + LevelFake * 50.
    /// </summary>
    const int LEVEL_MULTIPLIER = 50;
    const int MAX_BLOCKS_COLUMNS = 8;
    /// <summary>
    /// Blocks sit on a staggered grid: columns are 1.0 apart, rows are 0.5 apart, and odd rows
    /// shift right by 0.5.
    /// </summary>
    const float BLOCKS_DIST = 0.5f;
    const float BLOCKS_DIST_2 = 1.0f;
    /// <summary>
    /// Base super ball duration in seconds, to which UpdateSuperBallMaxTimer adds the level;
    /// RegisterPoint also scales its pique term by it.
    /// </summary>
    const float BASE_SUPER_BALL_MAX_TIMER = 15;

    public NewPointsHUD MessageNotifier;
    public GameObject Gem;
    public GameObject Block;
    public GameObject SuperBall;

    public GameObject GameOverPanel;
    public GameObject PauseScreen;
    public GameObject PauseButton;

    public Image SuperballProgress;
    public Image PiquesProgress;

    Ball _ball;
    /// <summary>
    /// Holds every block, gem and super ball pickup spawned here. Entries can turn null once Unity
    /// destroys them, so every loop over the list skips nulls.
    /// </summary>
    List<GameObject> _objects = new List<GameObject>();

    /// <summary>
    /// Window in seconds within which consecutive gems count toward the three-gem reward in
    /// SetGemTaken.
    /// </summary>
    float _gemTakenTimer = 5;
    LerpFloat _lerpBackgroundMusicVolume = null;
    AudioSource _audioSource;
    LerpFloatController _lerpBackgroundMusicPitch;

    float _lastBallLaunch = 0;
    /// <summary>
    /// Time at which the pending super ball pickup appears; -1 (set by ResetTimeToCreateSuperBall)
    /// or 0 means none is pending.
    /// </summary>
    float _timeToCreateSuperBall = 0;
    Vector2 _superBallPosition = Vector2.zero;
    float _lastGemTaken = 0;

    /// <summary>
    /// True while the opening music fade runs; Update clears it once the volume lerp ends.
    /// </summary>
    bool _fadeInScene = true;
    bool _fadeOutScene;

    int _gemCount;
    bool _updatingMuteButton;

    float _fadeDuration = 0.35f;

    /// <summary>
    /// Kept in step by RegisterBallHoldStatus; a counted shake launches the ball while it is held.
    /// </summary>
    bool _holdingBall = true;
    float _lastScoreTime;
    /// <summary>
    /// Points registered closer together than this many seconds are pooled and shown as one
    /// message.
    /// </summary>
    float _scoreRate = 0.2f;

    public bool GemTaken
    {
        get; private set;
    }

    public static int BonusMultiplier
    {
        get; set;
    }

    public static int Multiplier
    {
        get; set;
    }

    public static int Piques
    {
        get; set;
    }

    public static int Score
    {
        get; set;
    }

    public static int Level
    {
        get; set;
    }

    /// <summary>
    /// Level shown to the player, one above the zero-based Level; it also scales points and the
    /// game-over bonus.
    /// </summary>
    public static int LevelFake
    {
        get
        {
            return Level + 1;
        }
    }

    public static int HighScore
    {
        get; set;
    }

    public static bool IsGameActive
    {
        get; set;
    }

    static bool _isPaused = false;
    public static bool IsPaused
    {
        get
        {
            return _isPaused;
        }
    }

    /// <summary>
    /// Row count of the block grid. Awake adds rows on narrower aspect ratios and Start removes
    /// four in the tutorial, both before the first CreateObjects runs.
    /// </summary>
    int MAX_BLOCKS_ROWS = 16;

    static bool _isTutorial = false;

    public static bool IsTutorial
    {
        get
        {
            return _isTutorial;
        }
        // Setting this refreshes _tutorial by finding the object named GameController, so that
        // object must exist whenever this is set, including from ResetGame.
        set
        {
            _isTutorial = value;
            // Refresh reference to the tutorial
            _tutorial = GameObject.Find("GameController").GetComponent<Tutorial>();
        }
    }

    public static Tutorial _tutorial;

    public static bool IsMute = false;

    public bool IsSuperBall
    {
        get; private set;
    }

    /// <summary>
    /// Shake rules used by HandleShake: counted shakes must be more than 0.5 s apart, a gap of 5 s
    /// restarts the chain, and more than 3 in a chain tilts for 5 s.
    /// </summary>
    float _maxShakes = 3;
    float _shakeCheckRate = 0.5f;
    float _shakeRate = 5;
    float _maxTiltTime = 5;

    float _lastShake = 0;
    /// <summary>
    /// Number of counted shakes in the current chain.
    /// </summary>
    public static float _currentShake = 0;

    FloatAnimator _floatAnimator;

    /// <summary>
    /// Super ball progress from 0 to 1; the bar shows 1 minus this.
    /// </summary>
    public float LerpTimerSuperball
    {
        get; private set;
    }
    float _superBallStart = 0;
    public float SuperBallMaxTimer
    {
        get; set;
    }

    public static bool Tilt
    {
        get; set;
    }

    /// <summary>
    /// Awake turns all four switches on; CreateObjects reads the three spawn switches.
    /// </summary>
    public bool ShouldSpawnBlocks
    {
        get; set;
    }

    public bool ShouldSpawnGem
    {
        get; set;
    }

    public bool ShouldSpawnSuperBall
    {
        get; set;
    }

    public bool ShouldDecreasePiques
    {
        get; set;
    }

    void Awake()
    {
        ShouldSpawnBlocks = true;
        ShouldSpawnGem = true;
        ShouldSpawnSuperBall = true;
        ShouldDecreasePiques = true;

        // Examples: 16:9 gives 1.78, so no rows are added and the grid keeps 16; 3:2 gives 1.5, so
        // 18 rows; 4:3 gives 1.33, both checks pass, so 20 rows.
        float ratio = (float)Screen.width / Screen.height;
        bool phablet = (ratio <= 1.55f);
        bool ipadpro = ratio <= 1.35f;

        if (phablet)
        {
            MAX_BLOCKS_ROWS += 2;
        }

        if (ipadpro)
        {
            MAX_BLOCKS_ROWS += 2;
        }

        // Initialize all game elements
        _ball = GameObject.Find("ball").GetComponent<Ball>();

        // Both components come from this same object and must be read before PlayBGMusic and the
        // fade below use them.
        _lerpBackgroundMusicVolume = GetComponent<LerpFloat>();
        _audioSource = GetComponent<AudioSource>();
        PlayBGMusic();

        // ResetGame zeroes Level before the board is built, so the first board uses the level-0
        // block count.
        ResetGame();
        LoadHighscore();
        SpawnObjects();

        // Start music and scene lerps
        _lerpBackgroundMusicVolume.StartLerp(_fadeDuration, 0, 1); // Music fade in
        GameObject.Find("FadePanel").GetComponent<Fade>().FadeOut(1, 0, _fadeDuration); // Background scene fade out

        _lerpBackgroundMusicPitch = new LerpFloatController();
    }

    void Start()
    {
        if (!IsTutorial)
        {
            // Only outside the tutorial is the ball served from a random pad at start.
            ResetBall(first: true);
        }
        else
        {
            MAX_BLOCKS_ROWS -= 4;
        }

        _floatAnimator = new FloatAnimator();

        // Clears any pause left in the static flag from an earlier scene and shows the pause
        // button.
        SetIsPaused(false);
    }

    void PlayBGMusic()
    {
        if (IsMute)
        {
            _audioSource.Stop();
        }
        else
        {
            _audioSource.Play();
        }
    }

    public void ToggleMute()
    {
        if (_updatingMuteButton)
        {
            return;
        }

        // ToggleMute ignores calls while UpdateMuteButton is assigning the toggle.
        IsMute = !IsMute;
        UpdateMuteButton();
        PlayBGMusic();
    }

    void Update()
    {
        // Runs before the pause check, so panel slides and volume fades keep animating while
        // paused.
        _floatAnimator.Update();

        // Keyboard keys control
        if (Input.GetKeyUp(KeyCode.Return))
        {
            // The color is picked once, so the whole Return batch shares it. The other keys spawn
            // a gem (G), end the game (PageDown), add a pique (Delete), start super ball (Insert)
            // or raise Level without updating the super ball timer (Home).
            Color color = ColorUtils.GetRandomColor();
            for (int i = 0; i < UnityEngine.Random.Range(5, 30); i++)
            {
                SpawnBlock(color);
            }
        }
        if (Input.GetKeyUp(KeyCode.G))
        {
            SpawnGem();
        }
        if (Input.GetKeyUp(KeyCode.PageDown))
        {
            GameOver();
        }
        if (Input.GetKeyUp(KeyCode.Delete))
        {
            DecreasePiques(_ball.gameObject);
        }
        if (Input.GetKeyUp(KeyCode.Insert))
        {
            SetSuperBall(true);
        }
        if (Input.GetKeyUp(KeyCode.Home))
        {
            Level++;
        }

        // Verify if need to lerp the background music, when faded in or faded out
        if (_fadeOutScene || _fadeInScene)
        {
            // The fade-in ends when its lerp stops; the fade-out flag, once set by
            // TransitionScene, stays set for the rest of this controller's life.
            if (!_lerpBackgroundMusicVolume.IsLerping)
            {
                _fadeInScene = false;
            }
            _audioSource.volume = _lerpBackgroundMusicVolume.DoLerp();
        }

        if (IsPaused)
        {
            return;
        }

        // Everything below freezes while paused.
        HandleShake();

        // Pooled points are flushed once 0.2 s pass with no new RegisterPoint. For example, three
        // hits 0.1 s apart worth 114 each show as one "+342" at the last hit's position.
        if (_sumPoints != 0 && Time.time > _lastScoreTime + _scoreRate)
        {
            string text = "+" + _sumPoints;
            if (!string.IsNullOrEmpty(_extraMsg))
            {
                text = _extraMsg + "\r\n" + text;
            }
            Score += _sumPoints;
            ShowMessage(text, Color.clear, _lastPointPosition);
            _sumPoints = 0;
            // Marks a point as registered, so CanScore stops skipping in the tutorial.
            _firstPointRegistered = true;
        }

        // For example, 10 piques fill the bar to 0.2.
        PiquesProgress.fillAmount = Piques / (float)MAX_PIQUES_PER_GAME;

        if (IsSuperBall)
        {
            // Grows by deltaTime over SuperBallMaxTimer and reaches 1 after that many seconds; at
            // Level 0, a 15 s run drains the bar by one fifteenth each second.
            LerpTimerSuperball += Time.deltaTime / SuperBallMaxTimer;
            SuperballProgress.fillAmount = 1 - LerpTimerSuperball;
            // The end is measured from the time SetSuperBall(true) ran. SuperBallMaxTimer is read
            // live, so each IncreaseLevel during a run adds a second.
            if (Time.time > _superBallStart + SuperBallMaxTimer)
            {
                SetSuperBall(false);
            }
        }

        if (_lerpBackgroundMusicPitch.IsLerping)
        {
            _audioSource.pitch = _lerpBackgroundMusicPitch.DoLerp();
        }

        // Fires once the scheduled time passes; InstantiateSuperball sets the time back to -1, so
        // it fires only once.
        if (_timeToCreateSuperBall > 0 && Time.time > _timeToCreateSuperBall)
        {
            InstantiateSuperball();
        }

        // After 5 s without a gem, the three-gem chain restarts.
        if (Time.time >= _lastGemTaken + _gemTakenTimer)
        {
            _gemCount = 0;
        }
    }

    public void CheckBlocksCleared()
    {
        // Only in super ball mode does clearing the board pay. FindObjectsOfType returns only
        // active objects, which is why DestroyObject deactivates an object before calling this.
        if (IsSuperBall)
        {
            CircleBlock[] blocks = FindObjectsOfType<CircleBlock>();
            if (blocks.Length == 0)
            {
                // The 1000 is multiplied and level-adjusted in RegisterPoint like any hit;
                // -Vector2.one keeps the message at the prefab's default place.
                RegisterPoint(1000, -Vector2.one, extraText: "Blocks cleared bonus");
            }
        }
    }

    void ResetTilt()
    {
        Tilt = false;
    }

    void HandleShake()
    {
        // In the editor PageUp simulates a shake. On a device, any acceleration event of magnitude
        // 6 or more counts, and the scan stops at the first one.
        bool shaked = Application.isEditor && Input.GetKeyUp(KeyCode.PageUp);
        for (int i = 0; i < Input.accelerationEventCount; i++)
        {
            AccelerationEvent accEvent = Input.GetAccelerationEvent(i);
            if (accEvent.acceleration.magnitude >= 6.0f)
            {
                ShowMessage("Shake!");
                shaked = true;
                break;
            }
        }
        if (!shaked)
        {
            return;
        }

        // Shakes within 0.5 s of the last counted one are ignored. Shakes at 0, 1, 2 and 3 s count
        // 1, 2, 3 and 4, and the fourth exceeds _maxShakes and tilts.
        if (Time.time > _lastShake + _shakeCheckRate)
        {
            if (Time.time < _lastShake + _shakeRate)
            {
                _currentShake += 1;
            }
            else
            {
                _currentShake = 1;
            }
            _lastShake = Time.time;

            if (_currentShake > _maxShakes)
            {
                Tilt = true;
                ShowMessage("TILT!", Color.red);
                Invoke("ResetTilt", _maxTiltTime);
            }
            else
            {
                // Each counted shake below the limit rebuilds the board.
                SpawnObjects();
            }

            if (_holdingBall)
            {
                // The held ball is parented to its pad, so the pad is read from the ball's parent.
                PadController pad = _ball.transform.parent.GetComponent<PadController>();
                pad.LaunchBall();
            }
        }
    }

    void SaveHighscore()
    {
        PlayerPrefs.SetInt(HIGHSCORE_VAR, HighScore);
        PlayerPrefs.Save();
    }

    void LoadHighscore()
    {
        // Defaults to 0 when no score was ever saved.
        HighScore = PlayerPrefs.GetInt(HIGHSCORE_VAR, 0);
    }

    NewPointsHUD CreateMessage(Vector2 position)
    {
        GameObject canvas = GameObject.Find("Canvas");
        var message = Instantiate(MessageNotifier);
        message.gameObject.transform.SetParent(canvas.transform, false);

        var text = message.GetComponent<Text>();

        // -Vector2.one means no position, so the prefab's own layout is kept; otherwise the
        // anchors move to the top-left corner and the screen-space position is applied.
        if (position != -Vector2.one)
        {
            text.rectTransform.anchorMin = text.rectTransform.anchorMax = new Vector2(0, 1);
            text.transform.position = position;
        }

        return message;
    }

    public void ShowMessage(string message)
    {
        this.ShowMessage(message, Color.clear);
    }

    public void ShowMessage(string message, Color color)
    {
        this.ShowMessage(message, color, -Vector2.one);
    }

    public void ShowMessage(string message, Color color, Vector2 position)
    {
        NewPointsHUD notifier = this.CreateMessage(position);
        notifier.Show(message, color);
    }

    bool _firstPointRegistered;
    /// <summary>
    /// In the tutorial the first scoring hit is swallowed and returns false, and every later call
    /// returns true; ResetGame clears the flag.
    /// </summary>
    public bool CanScore()
    {
        if (IsTutorial && !_firstPointRegistered)
        {
            _firstPointRegistered = true;
            return false;
        }
        return true;
    }

    int _sumPoints;
    string _extraMsg;
    Vector2 _lastPointPosition;
    /// <summary>
    /// Adds to the pool that Update flushes; only the last position and extra text of a pooled
    /// burst are shown.
    /// </summary>
    public void RegisterPoint(int points, Vector2 position, bool multiply = true, string extraText = null)
    {
        if (multiply)
        {
            points *= (GameController.Multiplier + GameController.BonusMultiplier);
        }

        // Extra points shrink as piques grow. For 100 points, multiplier 1, bonus 0, 10 piques and
        // Level 0, the percent is 80 and the tax is 12. The level term is (100 + 12) * 0.01 =
        // 1.12, so the result is 100 + ceil(13.12) = 114.
        var piquesPercent = (1 - (Piques / (float)MAX_PIQUES_PER_GAME)) * 100;
        var superBallTax = piquesPercent * BASE_SUPER_BALL_MAX_TIMER / 100;
        var level = ((points + superBallTax) * (LevelFake / 100.0f));
        points += Mathf.CeilToInt(level + superBallTax);

        _sumPoints += points;
        _lastPointPosition = position;
        _extraMsg = extraText;
        _lastScoreTime = Time.time;
    }

    public void SpawnObjects()
    {
        // Shrinks the current objects before respawning
        // Powerups and gems are kept; only the blocks shrink and are later replaced.
        foreach (GameObject obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            if (IsPowerup(obj))
            {
                continue;
            }

            if (IsGem(obj))
            {
                continue;
            }

            var growOrShrink = obj.GetComponent<GrowOrShrink>();
            if (growOrShrink == null)
            {
                continue;
            }

            // The shrink lasts _fadeDuration, matching the Invoke below, so blocks have vanished
            // before CreateObjects destroys them.
            growOrShrink.Shrink(delay: -1, currentSize: 0, duration: _fadeDuration);
        }
        // CreateObjects runs by name after the shrink; calling SpawnObjects again inside that
        // window queues another CreateObjects.
        Invoke("CreateObjects", _fadeDuration);
    }

    void CreateObjects()
    {
        foreach (GameObject obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            if (IsPowerup(obj))
            {
                continue;
            }

            if (IsGem(obj))
            {
                continue;
            }

            // Destroy is deferred to the end of the frame, so these objects are still non-null for
            // the RemoveAll below.
            Destroy(obj);
        }
        // Removes the destroyed blocks; powerups and gems that are still alive stay in the list.
        _objects.RemoveAll(obj => (obj != null && !IsPowerup(obj) && !IsGem(obj)));

        // A gem still on the board is kept, so only a taken one is replaced.
        if (ShouldSpawnGem && FindObjectOfType<Gem>() == null)
        {
            SpawnGem();
        }

        if (ShouldSpawnBlocks)
        {
            SpawnBlocks();
        }

        if (ShouldSpawnSuperBall)
        {
            SpawnSuperBall();
        }

        if (IsTutorial)
        {
            _tutorial.HiMyNameIsGameControllerAndImHereToTellYouThatIJustSpawnedNewBlocksThankYouByeBye();
        }
    }

    public void SpawnGem()
    {
        // Picks another random cell until one is free of tracked objects, comparing exact
        // coordinates.
        Vector2 position = GetGemRandomPosition();
        if (HasObjectInPosition(position))
        {
            this.SpawnGem();
            return;
        }

        GameObject gem = Instantiate(this.Gem, position, Quaternion.identity) as GameObject;
        _objects.Add(gem);
    }

    void SpawnBlocks()
    {
        int maxBlocks = 50;

        // Level / 2 is integer division: Level 7 gives 10 + 3 = 13 blocks, and the cap of 50 is
        // reached at Level 80.
        int blocksToSpawn = Mathf.Min(10 + Mathf.FloorToInt(GameController.Level / 2), maxBlocks);
        for (int i = 0; i < blocksToSpawn; i++)
        {
            Color color = ColorUtils.GetRandomColor();
            this.SpawnBlock(color);
        }
    }

    void SpawnBlock(Color color)
    {
        int xRandPosition = UnityEngine.Random.Range(0, MAX_BLOCKS_COLUMNS);
        int yRandPosition = UnityEngine.Random.Range(0, MAX_BLOCKS_ROWS);

        // With 8 columns, column 0 on row 0 gives x = -3.75, and column 7 on an odd row gives 7 +
        // 0.5 - 3.75 = 3.75, so the grid is centred on zero. With 16 rows, y runs from -3.75 to
        // 3.75 in steps of 0.5.
        float x = ((xRandPosition * BLOCKS_DIST_2) + ((yRandPosition % 2) * BLOCKS_DIST)) - (((MAX_BLOCKS_COLUMNS - 1) * BLOCKS_DIST_2) + BLOCKS_DIST) / 2;
        Vector2 v = new Vector2(
            x,
            (yRandPosition * BLOCKS_DIST) - ((MAX_BLOCKS_ROWS - 1) * BLOCKS_DIST) / 2
        );

        if (HasObjectInPosition(v))
        {
            this.SpawnBlock(color);
            return;
        }
        GameObject block = Instantiate(Block, v, Quaternion.identity) as GameObject;
        block.transform.SetParent(transform);

        // The same random size is written to StartSize and to the scale.
        float size = UnityEngine.Random.Range(0.2f, 0.6f);
        block.GetComponent<GrowOrShrink>().StartSize = size;
        block.transform.localScale = new Vector2(size, size);

        // Range(0, 101) yields 0 to 100, so 20 of the 101 values mark a block unbreakable and
        // gray.
        block.GetComponent<CircleBlock>().Unbreakable = UnityEngine.Random.Range(0, 101) < 20;
        if (block.GetComponent<CircleBlock>().Unbreakable)
        {
            block.GetComponent<SpriteRenderer>().color = Color.gray;
        }

        // Blocks go on the list so that HasObjectInPosition, SetSuperBall and the next
        // SpawnObjects find them.
        _objects.Add(block);
    }

    void SpawnSuperBall()
    {
        // Any pending pickup is cancelled first, before the checks below can return.
        ResetTimeToCreateSuperBall();

        // No pickup appears before Level 5. After that it is skipped when the 0–100 roll is at
        // most 10 + Level: at Level 5, rolls 0–15 skip, and from Level 90 every roll skips.
        if (GameController.Level < 5)
        {
            return;
        }
        if (UnityEngine.Random.Range(0, 101) <= 10 + GameController.Level)
        {
            return;
        }

        Vector2 position = GetGemRandomPosition();
        if (HasObjectInPosition(position))
        {
            SpawnSuperBall();
            return;
        }

        _superBallPosition = position;
        // The integer Range(-1, 6) gives an offset of -1 to 5 seconds; a negative offset makes
        // Update create the pickup on the next unpaused frame.
        _timeToCreateSuperBall = Time.time + UnityEngine.Random.Range(-1, 6);
    }

    void InstantiateSuperball()
    {
        ResetTimeToCreateSuperBall();
        GameObject superball = (GameObject)Instantiate(SuperBall, _superBallPosition, Quaternion.identity);
        _objects.Add(superball);
    }

    /// <summary>
    /// Super ball pickups are recognized by a SuperBallItem component.
    /// </summary>
    bool IsPowerup(GameObject obj)
    {
        SuperBallItem item = obj.GetComponent<SuperBallItem>();
        return item != null;
    }

    bool IsGem(GameObject obj)
    {
        Gem gem = obj.GetComponent<Gem>();
        return gem != null;
    }

    /// <summary>
    /// Exact Vector2 equality works because blocks and gems are placed by fixed grid formulas.
    /// </summary>
    bool HasObjectInPosition(Vector2 v)
    {
        foreach (GameObject obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            if ((Vector2)obj.transform.position == v)
            {
                return true;
            }
        }
        return false;
    }

    Vector2 GetGemRandomPosition()
    {
        int MAX_GEM_COLUMNS = 10;
        // With 16 block rows this gives 10 gem rows, so y = row - 4.75 runs from -4.75 to 4.25;
        // likewise x = column - 4.75 across 10 columns.
        int MAX_GEM_ROWS = Mathf.CeilToInt(MAX_BLOCKS_ROWS * 0.5f) + 2;

        int xRandPosition = UnityEngine.Random.Range(0, MAX_GEM_COLUMNS);
        int yRandPosition = UnityEngine.Random.Range(0, MAX_GEM_ROWS);

        float x = (xRandPosition * BLOCKS_DIST_2) - (((MAX_GEM_COLUMNS - 1) * BLOCKS_DIST_2) + BLOCKS_DIST) / 2;
        float y = (yRandPosition * BLOCKS_DIST_2) - ((this.MAX_BLOCKS_ROWS + 3) * BLOCKS_DIST) / 2;

        return new Vector2(x, y);
    }

    /// <summary>
    /// Enabling restarts the timer, and disabling empties the bar. The ball, the first Gem found
    /// and every tracked CircleBlock are switched, and the music pitch lerps between 1.0 and 1.3
    /// over 0.5 s.
    /// </summary>
    public void SetSuperBall(bool enable)
    {
        IsSuperBall = enable;
        _ball.SetSuperBall(enable);

        SuperballProgress.gameObject.SetActive(enable);
        if (enable)
        {
            LerpTimerSuperball = 0;
            _superBallStart = Time.time;
        }
        else
        {
            SuperballProgress.fillAmount = 0;
        }

        Gem gem = FindObjectOfType<Gem>();
        if (gem != null)
        {
            gem.SetSuperBall(enable);
        }

        foreach (GameObject obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            CircleBlock block = obj.GetComponent<CircleBlock>();
            if (block == null)
            {
                continue;
            }
            block.SetSuperBall(enable);
        }

        float duration = 0.5f;
        float pitchA = 1.0f;
        float pitchB = 1.3f;

        if (enable)
        {
            _lerpBackgroundMusicPitch.StartLerp(duration, pitchA, pitchB);
        }
        else
        {
            _lerpBackgroundMusicPitch.StartLerp(duration, pitchB, pitchA);
        }
    }

    public void ShakeObjects(float duration = 0.2f, float offset = 0.04f)
    {
        Camera.main.GetComponent<Shaker>().Shake(duration, offset);

        foreach (GameObject obj in _objects)
        {
            if (obj == null)
            {
                continue;
            }

            Shaker shaker = obj.GetComponent<Shaker>();
            if (shaker == null)
            {
                continue;
            }

            shaker.Shake(duration, offset);
        }
    }

    public void ResetBall(bool first = false)
    {
        string padName = "RightPad";
        if (UnityEngine.Random.value >= 0.5f)
        {
            padName = "LeftPad";
        }

        // After the first serve, the ball goes to the pad on the side of the screen where the ball
        // currently is.
        if (!first && _ball != null)
        {
            var screenX = (int)Camera.main.WorldToScreenPoint(_ball.transform.position).x;
            padName = screenX > Screen.width / 2 ? "RightPad" : "LeftPad";
        }

        PadController pad = GameObject.Find(padName).GetComponent<PadController>();
        pad.HoldBall();
    }

    public void ResetGame()
    {
        // Static state survives scene loads, so each new game sets it explicitly.
        GameController.IsGameActive = true;

        GameController.Score = 0;
        ResetBonusMultiplier();
        ResetPiques();
        ResetMultiplier();
        GameController.Level = 0;

        UpdateSuperBallMaxTimer();

        this._firstPointRegistered = false;
        // Assigning IsTutorial runs its setter, which looks up the Tutorial component.
        GameController.IsTutorial = false;
    }

    void UpdateSuperBallMaxTimer()
    {
        this.SuperBallMaxTimer = BASE_SUPER_BALL_MAX_TIMER + Level;
    }

    public void GameOver()
    {
        // This guard makes GameOver run once per game, even when DecreasePiques keeps calling it.
        if (!GameController.IsGameActive)
        {
            return;
        }

        // Reset ball
        ResetBall(first: false);
        GameController.IsGameActive = false;

        // Points still pooled count in the final score.
        GameController.Score += _sumPoints;
        _sumPoints = 0;

        // For example, a Score of 1200 at Level 3 gives 1200 + 4 * 50 = 1400.
        int finalScore = GameController.Score + (GameController.LevelFake * GameController.LEVEL_MULTIPLIER);
        bool isHighScore = finalScore > GameController.HighScore;
        if (isHighScore)
        {
            GameController.HighScore = finalScore;
            SaveHighscore();
        }

        _floatAnimator.Animate(new FloatAnimation(
            from: _audioSource.volume, to: 0.2f, duration: 800, act: (float v) => { _audioSource.volume = v; }));

        OpenPanel(GameOverPanel);
        // These fields are found by name, so the objects must be active when the panel opens.
        GameObject.Find("ScoreField").GetComponent<Text>().text = "" + GameController.Score;
        GameObject.Find("LevelField").GetComponent<Text>().text = LevelFake + " <color=yellow>x" + GameController.LEVEL_MULTIPLIER + "</color>";
        GameObject.Find("FinalScoreField").GetComponent<Text>().text = "" + finalScore;
        GameObject.Find("HighscoreField").GetComponent<Text>().text = "BEST " + GameController.HighScore;
        GameObject.Find("NewRecord").SetActive(isHighScore);
        GameObject.Find("Highscore").SetActive(!isHighScore);
    }

    public void RegisterBallHoldStatus(bool holding)
    {
        // Called with false when the ball leaves the pad, which records the launch time.
        this._holdingBall = holding;
        if (!this._holdingBall)
        {
            this._lastBallLaunch = Time.time;
        }
    }

    public void ResetTimeToCreateSuperBall()
    {
        // -1 is the value Update treats as nothing pending.
        this._timeToCreateSuperBall = -1;
    }

    public static GameController GetController()
    {
        return GameObject.Find("GameController").GetComponent<GameController>();
    }

    public void DestroyObject(GameObject gameObject)
    {
        _objects.Remove(gameObject);
        // Hidden first: Destroy is deferred, and CheckBlocksCleared counts the active blocks now.
        gameObject.SetActive(false);
        Destroy(gameObject);

        CheckBlocksCleared();
    }

    public void ResetBonusMultiplier()
    {
        GameController.BonusMultiplier = 0;
    }

    public void SetBonusMultiplier(int value)
    {
        // Negative values fall back to 0; Multiplier itself starts at 1 on reset.
        GameController.BonusMultiplier = value;
        if (GameController.BonusMultiplier < 0)
        {
            ResetBonusMultiplier();
        }
    }

    public void ResetMultiplier()
    {
        GameController.Multiplier = 1;
    }

    public void DecreasePiques(GameObject obj = null)
    {
        // Reaching MAX_PIQUES_PER_GAME (50) ends the game.
        GameController.Piques++;
        if (GameController.Piques >= MAX_PIQUES_PER_GAME)
        {
            this.GameOver();
        }
    }

    public void ResetPiques()
    {
        GameController.Piques = 0;
    }

    public void SetGemTaken(bool taken)
    {
        if (taken)
        {
            _lastGemTaken = Time.time;
            _gemCount++;
            // Three gems, each within 5 s of the previous one, give back one pique, and Piques
            // never goes below zero.
            if (_gemCount >= 3)
            {
                _gemCount = 0;
                GameController.Piques--;
                if (Piques < 0)
                {
                    Piques = 0;
                }
                ShowMessage("+1 pique");
            }
        }
        GemTaken = taken;
    }

    void TransitionScene(string action)
    {
        // Starts music and scene lerps
        _lerpBackgroundMusicVolume.StartLerp(_fadeDuration, 1, 0); // Music fade out
        // Uses the GameOverPanel child named Background; after _fadeDuration, the method named by
        // action is invoked on this component.
        GameOverPanel.transform.FindChild("Background").GetComponent<GrowOrShrink>().Shrink(1, 0, _fadeDuration);
        GameObject.Find("FadePanel").GetComponent<Fade>().FadeOut(0, 1, _fadeDuration); // Background scene fadein
        _fadeOutScene = true;
        Invoke(action, _fadeDuration);
    }

    public void GoToGameFromPause()
    {
        // Each of these four handlers slides the panel out without fading the background, runs the
        // scene change when the slide ends and ramps the music volume to zero meanwhile.
        ClosePanel(PauseScreen, GameScreensFunctions.GoToGame, false);
        _floatAnimator.Animate(new FloatAnimation(
            from: _audioSource.volume, to: 0, duration: 800, act: (float v) => { _audioSource.volume = v; }));
    }

    public void GoToMainScreenFromPause()
    {
        ClosePanel(PauseScreen, GameScreensFunctions.GoToMainScreen, false);
        _floatAnimator.Animate(new FloatAnimation(
            from: _audioSource.volume, to: 0, duration: 800, act: (float v) => { _audioSource.volume = v; }));
    }

    public void GoToGameFromGameOver()
    {
        ClosePanel(GameOverPanel, GameScreensFunctions.GoToGame, false);
        _floatAnimator.Animate(new FloatAnimation(
                from: _audioSource.volume, to: 0, duration: 800, act: (float v) => { _audioSource.volume = v; }));
    }

    public void GoToMainScreenFromGameOver()
    {
        ClosePanel(GameOverPanel, GameScreensFunctions.GoToMainScreen, false);
        _floatAnimator.Animate(new FloatAnimation(
                from: _audioSource.volume, to: 0, duration: 800, act: (float v) => { _audioSource.volume = v; }));
    }

    public void GoToTutorial()
    {
        GameScreensFunctions.GoToTutorial();
    }

    public void TogglePause()
    {
        if (!_isPaused)
        {
            OpenPanel(PauseScreen);
            SetIsPaused(true);
        }
        else
        {
            // Unpausing waits until the panel has slid away, so the game stays frozen during the
            // slide.
            ClosePanel(PauseScreen, () => SetIsPaused(false));
        }
    }

    void SetIsPaused(bool value)
    {
        // If no pause button is assigned, the pause flag is left unchanged.
        if (PauseButton == null)
        {
            return;
        }

        _isPaused = value;
        PauseButton.SetActive(!_isPaused);
        if (_isPaused)
        {
            // Syncs the sound toggle with IsMute when the pause screen opens.
            UpdateMuteButton();
        }
    }

    public void OpenPanel(GameObject panel)
    {
        var fadePanel = GameObject.Find("FadePanel").GetComponent<Image>();
        // p runs from 1 to 0 with quadratic easing, so the panel slides down from 800 units above
        // to its place while the fade panel goes from clear to opaque white.
        FloatAnimation animation = new FloatAnimation(from: 1f, to: 0f, duration: 800, act: (float p) =>
        {
            panel.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2(0, 800 * p);
            fadePanel.color = new Color(1f, 1f, 1f, 1 - p);
        }, easer: FloatAnimation.EaseInOutQuad);
        _floatAnimator.Animate(animation);
    }

    public void ClosePanel(GameObject panel, Action finishedAction, bool fadeBackground = true)
    {
        var fadePanel = GameObject.Find("FadePanel").GetComponent<Image>();
        // The reverse slide; finishedAction is passed as the animation's finished callback.
        FloatAnimation animation = new FloatAnimation(from: 0f, to: 1f, duration: 800, act: (float p) =>
        {
            panel.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2(0, 800 * p);
            if (fadeBackground)
            {
                fadePanel.color = new Color(1f, 1f, 1f, 1 - p);
            }
        }, finished: finishedAction, easer: FloatAnimation.EaseInOutQuad);
        _floatAnimator.Animate(animation);
    }

    private void UpdateMuteButton()
    {
        if (_updatingMuteButton)
        {
            return;
        }

        // Assigning isOn raises the Toggle's value-changed event. While this flag is set
        // ToggleMute returns early, so a call from that event cannot flip IsMute back.
        _updatingMuteButton = true;
        var muteButton = GameObject.Find("ToggleSound");
        if (muteButton != null)
        {
            muteButton.GetComponent<Toggle>().isOn = !IsMute;
        }
        _updatingMuteButton = false;
    }

    internal void IncreaseLevel()
    {
        Level++;
        // Each level adds one second to the super ball duration.
        UpdateSuperBallMaxTimer();
    }
}
