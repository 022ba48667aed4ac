/*
 * Runs an in-game tutorial as a state machine over TutorialState, driving the scene's pads,
 * thumbs, ball, gem spawning and HUD while showing one instruction text per step. Awake flags
 * tutorial mode, and Start builds the instruction texts and looks up the scene objects. Update
 * then checks each frame whether the current step's goal is met, and GoToNextState slides the
 * texts, shows a reward message and calls GoToState, which resets the shared timer and flags and
 * starts that step's effects. Three FloatAnimators keep instruction-text, reward and other
 * animations apart so each group can be cancelled alone. Advancing past End loads the main screen,
 * and the three public end-screen methods fade the end screen out and close it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One instance is expected per tutorial scene; the current step lives in the static State
/// property, so other code can read it without a reference to this component.
/// </summary>
public class Tutorial : MonoBehaviour {

	/// <summary>
	/// Order matters: GoToNextState and GoToPreviousState move by adding or subtracting one, and
	/// the int values index _statesTexts, _texts and _maxAlphas, so all three arrays must follow
	/// this order.
	/// </summary>
	public enum TutorialState {
		MovementPressing,
		MovementDragging,
		CatchBall,
		Angle,
		Fire,
		ScoreLevel,
		LosePiques,
		PiquesCircle,
		End,

		/// <summary>
		/// Count marker rather than a real step; reaching it from GoToNextState ends the tutorial.
		/// </summary>
		TOTAL_STATES
	}

	public GameObject StateText;

	public GameObject DontTouchThisText;
	
	/// <summary>
	/// Prefab cloned twice per dragging or aiming step to mark the target heights; the prefab must
	/// carry a GrowOrShrink component, which the Update code fetches when a target is reached.
	/// </summary>
	public GameObject ThumbIndicator;

	/// <summary>
	/// Built once in Start with one Text per state; indexed by (int)TutorialState.
	/// </summary>
	private Text[] _statesTexts;
	private GameObject _ballObject;
	private Thumb _leftThumb;
	private Thumb _rightThumb;
	private PadController _leftPad;
	private PadController _rightPad;
	private GameController _gameController;

	private FloatAnimator _animator;
	private FloatAnimator _rewardAnimator;
	private FloatAnimator _multiUseAnimator;

	private Text _rewardText;
	/// <summary>
	/// Rich-text template whose {0} is filled with two hex digits, making the color an RGBA value
	/// so that only the "Good Luck!" part fades with the end-screen animation.
	/// </summary>
	private string _endText = "That cover the basics, and you should be ready to play now!\n<color=#00B4D1{0}>Good Luck!</color>";
	/// <summary>
	/// Instruction per state, same order as TutorialState. Each {n} completes a color tag with a
	/// two-digit hex alpha, and AnimateText fills them on every fade frame so the colored words
	/// fade with the text. The last entry is empty, so End shows no instruction.
	/// </summary>
	private string [] _texts = { 
		"Place each thumb on the <color=#666666{0}>circles</color> next to the <color=#00B4D1{1}>pads</color>.",
		"Drag your thumbs up and down to the indicated <color=#FF9999{0}>locations</color>\r\nto move its corresponding <color=#00B4D1{0}>pad</color>.",
		"Try to catch the <color=#73C522{0}>ball</color>!",
		"When the <color=#00B4D1{0}>pad</color> has the <color=#73C522{1}>ball</color>,\r\ndrag the thumb to change its direction.",
		"Release the thumb to throw the <color=#73C522{1}>ball</color>.\r\nHit the <color=#00B4D1{0}>gem</color> to advance!",
		"Hit <color=#00B4D1{0}>gems</color> to score <color=#FF9900{1}>points</color>.\r\nEach <color=#00B4D1{2}>gem</color> taken raises your <color=#FFCC00{3}>level</color> by one.",
		"When the <color=#73C522{0}>ball</color> hits a <color=#ED1B3E{1}>red object</color>, you lose piques.",
		"The <color=#999999{0}>big circle</color> indicates your remaining piques.\r\nWhen it <color=#FF00D7{1}>fills</color> up, the game is over!",
		string.Empty
	};
	/// <summary>
	/// Peak alpha, from 0 to 255, for each {n} placeholder of the matching _texts entry; the row
	/// length must equal that entry's placeholder count or string.Format fails. For example, 153
	/// fully shown becomes "99", which leaves the ScoreLevel points and level words partly
	/// transparent.
	/// </summary>
	private float[][] _maxAlphas = {
		new float[]{255, 255},
		new float[]{255, 255},
		new float[]{255, 255},
		new float[]{255, 255},
		new float[]{255, 255},
		new float[]{255, 153, 255, 153},
		new float[]{255, 255},
		new float[]{255, 204},
		new float[0]
	};

	/// <summary>
	/// Picked at random by AnimateReward on each rewarded step change.
	/// </summary>
	private string[] _rewards = {
		"Well done!",
		"Good job!",
		"Awesome!",
		"Nice job!",
		"Great!",
	};

	/// <summary>
	/// World-unit size of the orthographic view, set in Start; text positions are fractions of the
	/// height.
	/// </summary>
	private float _screenHeight;
	private float _screenWidth;

	//values used for different states
	//Measure in seconds
	private float[] _multiUseTimers = new float[10];
	/// <summary>
	/// Per-state flags reset by GoToState. In the dragging and aiming steps, index 0 marks the
	/// upper target as reached and index 1 the lower one.
	/// </summary>
	private bool[] _multiUseBooleans = new bool[10];
	private GameObject _leftIndicator;
	private GameObject _rightIndicator;

	//vars for scoring tutorial
	private HUD _hud;
	private Text _scoreText;
	private Text _levelText;
	private Image _piquesImage;
	private Image _piquesProgressImage;
	private float _piquesImageTotalAlpha;
	private float _piquesProgressImageTotalAlpha;

	private GameObject _endScreen;

	/// <summary>
	/// Static, so a new tutorial scene keeps the last value until Start calls GoToState.
	/// </summary>
	public static TutorialState State {
		get;
		set;
	}

	void Awake ()
	{
		// Set in Awake so the flag is already true before any Start method in the scene runs.
		GameController.IsTutorial = true;
	}

	// Use this for initialization
	void Start () {

		_animator = new FloatAnimator ();
		_rewardAnimator = new FloatAnimator ();
		_multiUseAnimator = new FloatAnimator ();

		// The orthographic size is half the view height, so with a size of 5 and a 16:9 aspect the
		// height is 10 and the width about 17.8 world units.
		_screenHeight = Camera.main.orthographicSize * 2;
		_screenWidth = Camera.main.orthographicSize * Camera.main.aspect * 2;

		_statesTexts = new Text[(int)TutorialState.TOTAL_STATES];
		
		var canvasObj = GameObject.Find ("CanvasHUD");
		for (int i = 0; i < (int)TutorialState.TOTAL_STATES; i++) {
			// One text object is built for every state, End included, so _statesTexts can be
			// indexed directly by the state value.
			var textObj = Instantiate (StateText);
			textObj.transform.SetParent (canvasObj.transform, false);
			// Moving the text to first sibling makes it draw behind the other HUD elements on the
			// canvas.
			textObj.transform.SetAsFirstSibling ();
			
			var text = textObj.GetComponent<Text>();
			// The start height of 0.8 times the view height is above the top edge, since the view
			// only reaches half its height above center; with a height of 10, the text sits at 8
			// while the edge is at 5.
			text.rectTransform.position = new Vector3(0.0f, _screenHeight * 0.8f, 90.0f);

			var texts = new List<string>();
			// Every placeholder gets alpha "00", so each text starts fully transparent even before
			// any fade runs.
			for(int j = 0; j < _maxAlphas[i].Length; j++)
				texts.Add("00");
			text.text = string.Format(_texts[i], texts.ToArray());
			text.name = ((TutorialState)i).ToString();
			_statesTexts[i] = text;
		}

		// RewardText must already exist under CanvasHUD; it starts at alpha zero below center and
		// only AnimateReward makes it visible.
		_rewardText = canvasObj.transform.FindChild ("RewardText").GetComponent<Text> ();
		_rewardText.rectTransform.position = new Vector3 (0.0f, (_screenHeight * -0.2f), 90.0f);
		_rewardText.color = new Color (_rewardText.color.r, _rewardText.color.g, _rewardText.color.b, 0);

		_ballObject = GameObject.Find ("ball");
		_leftThumb = GameObject.Find ("thumbLeft").GetComponent<Thumb> ();
		_rightThumb = GameObject.Find ("thumbRight").GetComponent<Thumb> ();
		_leftPad = GameObject.Find ("LeftPad").GetComponent<PadController> ();
		_rightPad = GameObject.Find ("RightPad").GetComponent<PadController> ();
		_gameController = GameObject.Find ("GameController").GetComponent<GameController> ();

		// The tutorial turns off block and gem spawning here and enables each again only when its
		// step calls for it: gems from Fire on, blocks from LosePiques.
		_gameController.ShouldSpawnBlocks = false;
		_gameController.ShouldSpawnGem = false;

		// Slides the first instruction from above the screen down to 0.43 of the view height and
		// fades it in.
		AnimateText (_screenHeight * 0.43f, 0, null, true);
		// This must come after the lookups above, because entering MovementPressing deactivates
		// the ball found there; the HUD lookups below are not needed until ScoreLevel.
		GoToState (TutorialState.MovementPressing);

		//get the hud stuff:
		_hud = GameObject.Find ("CanvasHUD").transform.FindChild ("HUDScore").GetComponent<HUD> ();
		// Score, level and piques widgets stay hidden until the ScoreLevel and PiquesCircle steps
		// fade them in.
		_scoreText = GameObject.Find ("CanvasHUD").transform.FindChild ("HUDScore").GetComponent<Text> ();
		_levelText = GameObject.Find ("CanvasHUD").transform.FindChild ("HUDLevel").GetComponent<Text> ();
		_piquesImage = GameObject.Find ("CanvasHUD").transform.FindChild ("PiquesProgressBack").GetComponent<Image> ();
		_piquesProgressImage = GameObject.Find ("CanvasHUD").transform.FindChild ("PiquesProgress").GetComponent<Image> ();
		_hud.ScoreAlpha = 0;
		_hud.LevelAlpha = 0;
		_piquesImageTotalAlpha = _piquesImage.color.a;
		// Multiplying by (1,1,1,0) zeroes only the alpha; the original alpha was saved just above
		// so PiquesCircle can fade back up to it instead of to full opacity.
		_piquesImage.color *= new Color (1, 1, 1, 0);
		_piquesProgressImageTotalAlpha = _piquesProgressImage.color.a;
		_piquesProgressImage.color *= new Color (1, 1, 1, 0);

		_endScreen = GameObject.Find ("Canvas").transform.FindChild("EndScreen").gameObject;
	}
	
	// Update is called once per frame
	void Update () {

		// All three animators are advanced before the state logic, so callbacks queued in the last
		// frame run before this frame's checks.
		_animator.Update ();
		_rewardAnimator.Update ();
		_multiUseAnimator.Update ();

		// Pressing N advances one step at any time, skipping that step's goal; pressing it in End
		// leaves the tutorial.
		if (Input.GetKeyDown (KeyCode.N)) {
			GoToNextState();
		}

		// Each case reads _multiUseTimers[0] as seconds since the step began, adding
		// Time.deltaTime until that step's threshold; GoToState resets it to zero on entry.
		switch (State) {

		case TutorialState.MovementPressing:

			_multiUseTimers [0] += Time.deltaTime;
			// Both thumbs must be on their pads, and at least one second must have passed, so the
			// step cannot be cleared instantly by thumbs that are already resting there.
			if (_leftThumb.PressingLeftPad && _rightThumb.PressingRightPad && _multiUseTimers[0] > 1.0) {
				GoToNextState ();
			}

			break;

		case TutorialState.MovementDragging:

			// For the first two seconds only the timer runs; on the frame it crosses 2.0 the two
			// target indicators are created, and the else branch below starts checking from the
			// next frame, once both indicators exist.
			if (_multiUseTimers [0] < 2.0) {
				_multiUseTimers [0] += Time.deltaTime;
				if (_multiUseTimers [0] >= 2.0) {

					// Makes an endless pulse for one indicator: shrink from 0.5 to 0.45, then grow
					// back, each animation restarting the other when it finishes, until
					// CancelAllAnimationsByTag removes both under the given tag.
					var scaleAndUnscaleIndicator = new System.Action<GameObject, string>((GameObject indicator, string tag) => {
						// Starts as null so the first lambda can capture the variable; it is
						// assigned below, before the first shrink can finish and read it.
						FloatAnimation scaleIndicatorAnimation = null;
						var unscaleIndicatorAnimation = new FloatAnimation(0.5f, 0.45f, 600, 
						(float v) => {
							indicator.gameObject.transform.localScale = new Vector3 (v, v, indicator.gameObject.transform.localScale.z);
						},
						() => {
							//start scaling up
							scaleIndicatorAnimation.Reset();
							_multiUseAnimator.Animate(scaleIndicatorAnimation);
						}, 
						FloatAnimation.EaseInOutQuad, 0, tag);

						scaleIndicatorAnimation = new FloatAnimation(0.45f, 0.5f, 600, 
						(float v) => {
							indicator.gameObject.transform.localScale = new Vector3 (v, v, indicator.gameObject.transform.localScale.z);
						},
						() => {
							//start scaling down
							unscaleIndicatorAnimation.Reset();
							_multiUseAnimator.Animate(unscaleIndicatorAnimation);
						}, 
						FloatAnimation.EaseInOutQuad, 0, tag);

						//start the animations
						_multiUseAnimator.Animate(unscaleIndicatorAnimation);
					});

					//activate indicators
					_leftIndicator = Instantiate(ThumbIndicator);
					// The left target is near the top edge and the right one near the bottom, at
					// 80% of the half-height, so the two thumbs must move in opposite directions.
					_leftIndicator.transform.position = new Vector3 (-8.0f, Camera.main.orthographicSize * 0.8f, 1.0f);

					_rightIndicator = Instantiate(ThumbIndicator);
					_rightIndicator.transform.position = new Vector3 (8.0f, -Camera.main.orthographicSize * 0.8f, 1.0f);

					//animate the indicators
					scaleAndUnscaleIndicator(_leftIndicator, "LeftIndicator");
					scaleAndUnscaleIndicator(_rightIndicator, "RightIndicator");
				}
			} 
			else {
				// The left thumb counts as arrived within 0.5 units below the top target. The flag
				// makes the shrink and cancel run once, and reaching the target once is enough
				// even if the thumb moves away later.
				if(!_multiUseBooleans[0] && _leftThumb.gameObject.transform.position.y >= _leftIndicator.transform.position.y - 0.5f) {
					_multiUseBooleans[0] = true; //left thumb up flag
					_leftIndicator.GetComponent<GrowOrShrink>().Shrink(0.5f); //will stop automatically

					//cancel scale animations
					_multiUseAnimator.CancelAllAnimationsByTag("LeftIndicator");
				}
				// Mirror of the left check: the right thumb must come within 0.5 units above the
				// bottom target.
				if(!_multiUseBooleans[1] && _rightThumb.gameObject.transform.position.y <= _rightIndicator.transform.position.y + 0.5f) {
					_multiUseBooleans[1] = true; //right thumb down flag
					_rightIndicator.GetComponent<GrowOrShrink>().Shrink(0.5f); //will stop automatically

					//cancel scale animations
					_multiUseAnimator.CancelAllAnimationsByTag("RightIndicator");
				}
				// The step ends only after both flags are set; they may be set in different
				// frames.
				if(_multiUseBooleans[0] && _multiUseBooleans[1]) {
					GoToNextState();
				}
			}
			break;

		case TutorialState.CatchBall:
			// The ball is launched once, on the frame the timer passes 5 seconds; after that the
			// step only waits for either pad to report IsCannon.
			if(_multiUseTimers[0] > 5.0f) {
				if(_leftPad.IsCannon || _rightPad.IsCannon) {
					GoToNextState();
				}
			} else {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] > 5.0f) {
					// The ball was deactivated in the movement steps, so it is switched back on
					// and moved to the origin before the launch.
					_ballObject.SetActive(true);
					_ballObject.transform.position = Vector3.zero;
					// The angle lies between -45 and +45 degrees, so the launch direction always
					// has a positive x part; for example, an angle of 0 gives the direction (1,
					// 0).
					var ballAngle = Random.Range(Mathf.PI/4.0f, -Mathf.PI/4.0f);
					_ballObject.GetComponent<Ball>().Launch(new Vector2(Mathf.Cos(ballAngle), Mathf.Sin(ballAngle)));
				}
			}
			break;

		case TutorialState.Angle:

			// The thumb of whichever pad reports IsCannon is the one the player must move; if the
			// left pad does not, the right thumb is used.
			var controlledThumb = _leftPad.IsCannon ? _leftThumb : _rightThumb;

			// Same two-second delay and indicator pulse as MovementDragging, but both targets are
			// placed in the controlled thumb's column, so one thumb must reach both the top and
			// the bottom.
			if (_multiUseTimers [0] < 2.0) {
				_multiUseTimers [0] += Time.deltaTime;
				
				if (_multiUseTimers [0] >= 2.0) {
					
					var scaleAndUnscaleIndicator = new System.Action<GameObject, string>((GameObject indicator, string tag) => {
						FloatAnimation scaleIndicatorAnimation = null;
						var unscaleIndicatorAnimation = new FloatAnimation(0.5f, 0.45f, 600, 
						(float v) => {
							indicator.gameObject.transform.localScale = new Vector3 (v, v, indicator.gameObject.transform.localScale.z);
						},
						() => {
							//start scaling up
							scaleIndicatorAnimation.Reset();
							_multiUseAnimator.Animate(scaleIndicatorAnimation);
						}, 
						FloatAnimation.EaseInOutQuad, 0, tag);
						
						scaleIndicatorAnimation = new FloatAnimation(0.45f, 0.5f, 600, 
						(float v) => {
							indicator.gameObject.transform.localScale = new Vector3 (v, v, indicator.gameObject.transform.localScale.z);
						},
						() => {
							//start scaling down
							unscaleIndicatorAnimation.Reset();
							_multiUseAnimator.Animate(unscaleIndicatorAnimation);
						}, 
						FloatAnimation.EaseInOutQuad, 0, tag);
						
						//start the animations
						_multiUseAnimator.Animate(unscaleIndicatorAnimation);
					});

					//activate indicators
					_leftIndicator = Instantiate(ThumbIndicator);
					_leftIndicator.transform.position = new Vector3 (controlledThumb.transform.position.x, Camera.main.orthographicSize * 0.8f, 1.0f);
					
					_rightIndicator = Instantiate(ThumbIndicator);
					_rightIndicator.transform.position = new Vector3 (controlledThumb.transform.position.x, -Camera.main.orthographicSize * 0.8f, 1.0f);
					
					//animate the indicators
					scaleAndUnscaleIndicator(_leftIndicator, "LeftIndicator");
					scaleAndUnscaleIndicator(_rightIndicator, "RightIndicator");
				}
			} 
			else {
				// Flag 0 marks the top target as reached and flag 1 the bottom one; the order of
				// reaching them does not matter.
				if(!_multiUseBooleans[0] && controlledThumb.gameObject.transform.position.y >= _leftIndicator.transform.position.y - 0.5f) {
					_multiUseBooleans[0] = true; //thumb up flag
					_leftIndicator.GetComponent<GrowOrShrink>().Shrink(0.5f); //will stop automatically
					
					//cancel scale animations
					_multiUseAnimator.CancelAllAnimationsByTag("LeftIndicator");
				}
				if(!_multiUseBooleans[1] && controlledThumb.gameObject.transform.position.y <= _rightIndicator.transform.position.y + 0.5f) {
					_multiUseBooleans[1] = true; //thumb down flag
					_rightIndicator.GetComponent<GrowOrShrink>().Shrink(0.5f); //will stop automatically
					
					//cancel scale animations
					_multiUseAnimator.CancelAllAnimationsByTag("RightIndicator");
				}
				if(_multiUseBooleans[0] && _multiUseBooleans[1]) {
					GoToNextState();
				}
			}
			break;

		case TutorialState.Fire:
			// A single gem is spawned three seconds after the step begins; the timer stops at 3,
			// so no further gem is spawned here.
			if(_multiUseTimers[0] < 3.0f) {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] >= 3.0f) {
					_gameController.SpawnGem();
				}
			}

			// Entering ScoreLevel, LosePiques, PiquesCircle and End needs GameController.Level to
			// reach 1, 2, 3 and 4 in turn, one gem per step, so the level must start below 1 when
			// the tutorial begins.
			if(GameController.Level >= 1) {
				GoToNextState();
			}
			break;

		case TutorialState.ScoreLevel:
			if(_multiUseTimers[0] < 3.0f) {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] >= 3.0f) {
					_gameController.SpawnGem();
				}
			}

			if(GameController.Level >= 2) {
				// This stops the score and level pulses started by GoToState, and any other
				// animation on this animator, before moving on without a reward message.
				_multiUseAnimator.CancelAllAnimations();
				GoToNextState(false);
			}
			break;

		case TutorialState.LosePiques:
			if(_multiUseTimers[0] < 3.0f) {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] >= 3.0f) {
					_gameController.SpawnGem();
				}
			}
			
			// At level 3, the pulsing walls are stopped and their x scale is set to 1.0; otherwise
			// they would keep whatever scale the animation last left them at.
			if(GameController.Level >= 3) {
				_multiUseAnimator.CancelAllAnimations();

				//revert damage done to walls
				var leftWall = GameObject.Find ("Borders").transform.FindChild ("Left");
				leftWall.transform.localScale = new Vector3 (1.0f, leftWall.transform.localScale.y, leftWall.transform.localScale.z);
				var rightWall = GameObject.Find ("Borders").transform.FindChild ("Right");
				rightWall.transform.localScale = new Vector3 (1.0f, rightWall.transform.localScale.y, rightWall.transform.localScale.z);
				GoToNextState(false);
			}
			break;

		case TutorialState.PiquesCircle:
			if(_multiUseTimers[0] < 3.0f) {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] >= 3.0f) {
					_gameController.SpawnGem();
				}
			}

			if(GameController.Level >= 4) {
				GoToNextState();
			}
			break;

		case TutorialState.End:
			// Three seconds into End the end screen opens once, and its instructions fade in.
			if(_multiUseTimers[0] < 3.0f) {
				_multiUseTimers[0] += Time.deltaTime;
				if(_multiUseTimers[0] >= 3.0f) {
					_gameController.OpenPanel(GameObject.Find ("Canvas").transform.FindChild("EndScreen").gameObject);
					Text endScreenInstructions = GameObject.Find ("Canvas").transform.FindChild("EndScreenInstructions").GetComponent<Text> ();
					endScreenInstructions.text = string.Format(_endText, "00");
					var showEndInstructions = new FloatAnimation(0.0f, 1.0f, 600,
					                                           (float v) => {
						endScreenInstructions.color = new Color (endScreenInstructions.color.r, endScreenInstructions.color.g, endScreenInstructions.color.b, v);
						// The color alpha and the hex alpha inside the rich-text tag are both
						// driven by v, so the highlighted words fade with the rest; for example, v
						// = 0.5 gives (int)127.5 = 127, which is "7F".
						endScreenInstructions.text = string.Format(_endText, ((int)(v * 255)).ToString("X").PadLeft(2, '0'));
					}, null, FloatAnimation.EaseInOutQuad, 0);
					_multiUseAnimator.Animate(showEndInstructions);
				}
			}
			break;

		}
	}

	#region FUNCTIONS
	void GoToPreviousState() {

		// Mirror of GoToNextState without a reward: the current text fades and the previous one
		// slides back to 0.43 of the height. No range check is made here.
		var prevState = State - 1;
		//hide current text
		AnimateText(_screenHeight * 0.8f, (int)State, null, false);
		//and show previous text
		AnimateText(_screenHeight * 0.43f, (int)prevState, null, true);
		
		GoToState (prevState);
	}

	/// <summary>
	/// Moves the text, the optional reward and the state one step forward. animateReward decides
	/// whether the reward text plays and how long the next instruction waits: 2000 with the reward,
	/// 1000 without.
	/// </summary>
	void GoToNextState(bool animateReward = true) {

		var nextState = State + 1;
		// Advancing from End leaves the tutorial: the flag is cleared before the main screen
		// loads, and the texts and state are left untouched.
		if (nextState == TutorialState.TOTAL_STATES) {
			//end tutorial
			GameController.IsTutorial = false;
			Application.LoadLevel("MainScreen");
			return;
		}

		//hide current text
		AnimateText(_screenHeight * -0.8f, (int)State, null, false);
		//and show next text

		AnimateText(_screenHeight * 0.43f, (int)nextState, null, true, animateReward ? 2000 : 1000);
		// The reward plays at the same time as the text change; AnimateReward cancels any reward
		// animation still running, so quick steps restart it instead of stacking.
		if (animateReward) {
			//show reward text
			AnimateReward ();
		}

		// The state changes only after the text animations are queued; GoToState then resets the
		// shared timer and starts this step's effects.
		GoToState (nextState);
	}

	/// <summary>
	/// Sets State and prepares the new step. Most cases reset _multiUseTimers[0], and some also
	/// clear the two flags, change pad or game-controller switches, or start looping animations on
	/// _multiUseAnimator.
	/// </summary>
	void GoToState(TutorialState state) {
		State = state;
		
		switch (State) {
		case TutorialState.MovementPressing:
			_multiUseTimers[0] = 0;
			_ballObject.SetActive(false);
			break;

		case TutorialState.MovementDragging:
			_multiUseBooleans[0] = _multiUseBooleans[1] = false;
			_multiUseTimers[0] = 0;
			_ballObject.SetActive(false);
			break;

		case TutorialState.CatchBall:
			_multiUseTimers[0] = 0;
			// Losing the ball does not cost piques until LosePiques turns this back on.
			_gameController.ShouldDecreasePiques = false;
			break;

		case TutorialState.Angle:
			// Throwing is turned off while the player practices aiming, so releasing the thumb
			// keeps the ball; Fire turns it back on.
			_leftPad.CanReleaseBall = false;
			_rightPad.CanReleaseBall = false;
			_multiUseBooleans[0] = _multiUseBooleans[1] = false;
			_multiUseTimers[0] = 0;
			break;

		case TutorialState.Fire:
			_leftPad.CanReleaseBall = true;
			_rightPad.CanReleaseBall = true;
			_gameController.ShouldSpawnSuperBall = false;
			_multiUseTimers[0] = 0;
			break;

		case TutorialState.ScoreLevel:
			_multiUseTimers[0] = 0;
			_hud.ScoreAlpha = 0;
			_hud.LevelAlpha = 0;
			// Fade-ins run with a delay of 1000 while the pulses below start at once, so the score
			// and level words scale while still turning visible.
			_multiUseAnimator.Animate (new FloatAnimation(0.0f, 1.0f, 1000,
			(float v) => {
				_hud.ScoreAlpha = v;
			}, null, FloatAnimation.EaseInOutQuad, 1000));

			// Same paired-loop pattern as the indicators: the score text pulses between scales 1.0
			// and 1.15 until ScoreLevel's exit calls CancelAllAnimations.
			FloatAnimation scoreScaleAnimation = null;
			var scoreScaleUnscaleAnimation = new FloatAnimation(1.15f, 1.0f, 600, 
			(float v) => {
				_scoreText.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling up
				scoreScaleAnimation.Reset();
				_multiUseAnimator.Animate(scoreScaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			
			scoreScaleAnimation = new FloatAnimation(1.0f, 1.15f, 600, 
			(float v) => {
				_scoreText.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling down
				scoreScaleUnscaleAnimation.Reset();
				_multiUseAnimator.Animate(scoreScaleUnscaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			_multiUseAnimator.Animate (scoreScaleAnimation);

			// The level text fades in and pulses the same way, but up to 1.2.
			_multiUseAnimator.Animate (new FloatAnimation(0.0f, 1.0f, 1000,
			(float v) => {
				_hud.LevelAlpha = v;
			}, null, FloatAnimation.EaseInOutQuad, 1000));

			FloatAnimation levelScaleAnimation = null;
			var levelScaleUnscaleAnimation = new FloatAnimation(1.2f, 1.0f, 600, 
			(float v) => {
				_levelText.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling up
				levelScaleAnimation.Reset();
				_multiUseAnimator.Animate(levelScaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			
			levelScaleAnimation = new FloatAnimation(1.0f, 1.2f, 600, 
			(float v) => {
				_levelText.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling down
				levelScaleUnscaleAnimation.Reset();
				_multiUseAnimator.Animate(levelScaleUnscaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			_multiUseAnimator.Animate (levelScaleAnimation);
			break;

		case TutorialState.LosePiques:
			_multiUseTimers[0] = 0;
			// From here the game controller may spawn blocks and reduce piques, which is what this
			// step teaches.
			_gameController.ShouldDecreasePiques = true;
			_gameController.ShouldSpawnBlocks = true;

			var leftWall = GameObject.Find ("Borders").transform.FindChild ("Left");
			var rightWall = GameObject.Find ("Borders").transform.FindChild ("Right");

			FloatAnimation wallScaleAnimation = null;
			// The pulse ranges from the left wall's current x scale to 1.4 times it, and both
			// walls are set from that range. The values are read once on entry, so a wall that is
			// already scaled sets a larger base.
			var wallScaleUnscaleAnimation = new FloatAnimation(leftWall.transform.localScale.x * 1.4f, leftWall.transform.localScale.x, 600, 
			(float v) => {
				leftWall.transform.localScale = new Vector3 (v, leftWall.transform.localScale.y, leftWall.transform.localScale.z);
				rightWall.transform.localScale = new Vector3 (v, rightWall.transform.localScale.y, rightWall.transform.localScale.z);
			}, 
			() => {
				//start scaling back
				wallScaleAnimation.Reset();
				_multiUseAnimator.Animate(wallScaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			
			wallScaleAnimation = new FloatAnimation(leftWall.transform.localScale.x, leftWall.transform.localScale.x * 1.4f, 600, 
			(float v) => {
				leftWall.transform.localScale = new Vector3 (v, leftWall.transform.localScale.y, leftWall.transform.localScale.z);
				rightWall.transform.localScale = new Vector3 (v, rightWall.transform.localScale.y, rightWall.transform.localScale.z);
			}, 
			() => {
				//start scaling up
				wallScaleUnscaleAnimation.Reset();
				_multiUseAnimator.Animate(wallScaleUnscaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			_multiUseAnimator.Animate (wallScaleAnimation);
			break;

		case TutorialState.PiquesCircle:
			_multiUseTimers[0] = 0;
			// Fades both piques images from zero up to the alpha saved in Start, so their own
			// transparency is kept.
			_multiUseAnimator.Animate (new FloatAnimation(0.0f, 1.0f, 1000,
			(float v) => {
				_piquesImage.color = new Color (_piquesImage.color.r, _piquesImage.color.g, _piquesImage.color.b, v * _piquesImageTotalAlpha);
				_piquesProgressImage.color = new Color (_piquesProgressImage.color.r, _piquesProgressImage.color.g, _piquesProgressImage.color.b, v * _piquesProgressImageTotalAlpha);
			}, null, FloatAnimation.EaseInOutQuad, 1000));

			FloatAnimation piquesScaleAnimation = null;
			// The piques circle pulses between scales 1.0 and 1.05; nothing in this component
			// cancels this loop when End begins.
			var piquesScaleUnscaleAnimation = new FloatAnimation(1.05f, 1.0f, 600, 
			(float v) => {
				_piquesImage.rectTransform.localScale = new Vector3 (v, v, 1.0f);
				_piquesProgressImage.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling up
				piquesScaleAnimation.Reset();
				_multiUseAnimator.Animate(piquesScaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			
			piquesScaleAnimation = new FloatAnimation(1.0f, 1.05f, 600, 
			(float v) => {
				_piquesImage.rectTransform.localScale = new Vector3 (v, v, 1.0f);
				_piquesProgressImage.rectTransform.localScale = new Vector3 (v, v, 1.0f);
			}, 
			() => {
				//start scaling down
				piquesScaleUnscaleAnimation.Reset();
				_multiUseAnimator.Animate(piquesScaleUnscaleAnimation);
			}, 
			FloatAnimation.EaseInOutQuad, 0);
			_multiUseAnimator.Animate (piquesScaleAnimation);
			break;

		case TutorialState.End:
			_multiUseTimers[0] = 0;
			break;
		}
	}

	/// <summary>
	/// Shows a random praise line: after a delay of 400 the alpha rises from 0 to 1, and when that
	/// ends a fade-out waits 1000 and then drops it back to 0. A separate scale from 0.1 to 1 with
	/// elastic easing runs alongside the fade-in.
	/// </summary>
	void AnimateReward() {
		// Random.Range with int arguments excludes the upper bound, so any of the entries can be
		// chosen and the index stays inside the array.
		_rewardText.text = _rewards [Random.Range (0, _rewards.Length)];

		_rewardAnimator.CancelAllAnimations ();
		var rewardShowAnimation = new FloatAnimation (0.0f, 1.0f, 500, 
		                                               (float v) => {
			_rewardText.color = new Color (_rewardText.color.r, _rewardText.color.g, _rewardText.color.b, v);
		}, () => {
			//start hiding after 1s
			var hideAnimation = new FloatAnimation(1.0f, 0.0f, 500, 
			                                             (float v) => {
				_rewardText.color = new Color (_rewardText.color.r, _rewardText.color.g, _rewardText.color.b, v);
			}, () => {
				
			}, FloatAnimation.EaseInQuad, 1000);
			// The fade-out is queued on the same animator, so a later CancelAllAnimations in
			// AnimateReward also stops it.
			_rewardAnimator.Animate (hideAnimation);
		}, FloatAnimation.EaseOutQuad, 400);

		var scaleRewardAnimation = new FloatAnimation (0.1f, 1.0f, 1000, 
		                                              (float v) => {
			_rewardText.rectTransform.localScale = new Vector3(v,v,1.0f);
		}, () => {
		}, FloatAnimation.EaseOutElastic, 400);
		
		_rewardAnimator.Animate (rewardShowAnimation);
		_rewardAnimator.Animate (scaleRewardAnimation);
	}

	/// <summary>
	/// Slides and fades one instruction text. Both animations are tagged with the text's index, so
	/// a later call for the same text replaces them. When show is false, targetY is not used: the
	/// text only fades out where it is. finishedCallback is attached only to the slide, so it never
	/// runs on a hide.
	/// </summary>
	void AnimateText(float targetY, int textIndex, System.Action finishedCallback, bool show, int delay = 0) {

		var text = _statesTexts [textIndex];

		// Cancels only this text's animations, so hiding one text and showing the next run together.
		_animator.CancelAllAnimationsByTag (textIndex.ToString ());
		if (show) {
			// The slide starts from the text's current height, so a text that was never shown
			// comes down from above the screen.
			var showingAnimation = new FloatAnimation (text.rectTransform.position.y, targetY, 1000, 
			                                       (float v) => {
				text.rectTransform.position = new Vector3 (text.rectTransform.position.x, v, text.rectTransform.position.z);
			}, finishedCallback, delay: delay, tag: textIndex.ToString ());
			_animator.Animate (showingAnimation);
		}
		
		// The fade runs for both show and hide, from 0 to 1 or from 1 to 0, with the same delay as
		// the slide.
		var fadeAnimation = new FloatAnimation (show ? 0 : 1, show ? 1: 0, 1000, 
		                                       (float v) => {
			text.color = new Color (text.color.r, text.color.g, text.color.b, v);
			var texts = new List<string>();
			// On every frame, each placeholder's alpha is the fade value times its entry in
			// _maxAlphas, written as two hex digits; for example, v = 1 with 153 gives "99".
			for(int i = 0; i < _maxAlphas[textIndex].Length; i++) {
				texts.Add(((int)(v * _maxAlphas[textIndex][i])).ToString("X").PadLeft(2, '0'));
			}
			text.text = string.Format(_texts[textIndex], texts.ToArray());
		}, null, delay: delay, tag: textIndex.ToString ());
		
		_animator.Animate (fadeAnimation);
	}

	/// <summary>
	/// Does anything only during LosePiques. It sets flag 0 and starts a pulse on every child of
	/// the game controller that has a non-Unbreakable CircleBlock, scaling it between its current x
	/// scale and 1.1 times it on both axes.
	/// </summary>
	public void HiMyNameIsGameControllerAndImHereToTellYouThatIJustSpawnedNewBlocksThankYouByeBye() {

		if(State == TutorialState.LosePiques) {
			_multiUseBooleans[0] = true; // New block
			// The loop walks the game controller's direct children, so any block parented
			// elsewhere is not highlighted.
			for(int i = 0; i < _gameController.gameObject.transform.childCount; i++) {
				var block = _gameController.gameObject.transform.GetChild(i);
				var circle = block.GetComponent<CircleBlock>();
				if(circle == null || circle.Unbreakable)
					continue;

				FloatAnimation blockScaleAnimation = null;
				var blockScaleUnscaleAnimation = new FloatAnimation(block.localScale.x * 1.1f, block.localScale.x, 600, 
				(float v) => {
					// A block can be destroyed mid-pulse; Unity reports a destroyed object as
					// equal to null, so the update returns instead of touching it.
					if(block == null) {
						return;
					}
					block.transform.localScale = new Vector3 (v, v, 1.0f);
				}, 
				() => {
					//start scaling back
					blockScaleAnimation.Reset();
					_multiUseAnimator.Animate(blockScaleAnimation);
				}, 
				FloatAnimation.EaseInOutQuad, 0);
				
				blockScaleAnimation = new FloatAnimation(block.localScale.x, block.localScale.x * 1.1f, 600, 
				(float v) => {
					// When the block is gone, the grow animation cancels both halves of the loop,
					// so the pair is not restarted after the block is destroyed.
					if(block == null) {
						_multiUseAnimator.CancelAnimation(blockScaleAnimation);
						_multiUseAnimator.CancelAnimation(blockScaleUnscaleAnimation);
						return;
					}
					block.transform.localScale = new Vector3 (v, v, 1.0f);
				}, 
				() => {
					//start scaling up
					blockScaleUnscaleAnimation.Reset();
					_multiUseAnimator.Animate(blockScaleUnscaleAnimation);
				}, 
				FloatAnimation.EaseInOutQuad, 0);
				_multiUseAnimator.Animate (blockScaleAnimation);
			}
		}
	}


	/// <summary>
	/// Fades out the end instructions and the music, then closes the end screen with GoToTutorial.
	/// The two methods below differ only in the screen function passed to ClosePanel.
	/// </summary>
	public void GoToTutorialFromEndTutorial() {
		Text endScreenInstructions = GameObject.Find ("Canvas").transform.FindChild("EndScreenInstructions").GetComponent<Text> ();
		endScreenInstructions.text = string.Format(_endText, "00");
		var hideEndInstructions = new FloatAnimation(1.0f, 0.0f, 600,
		(float v) => {
			endScreenInstructions.color = new Color (endScreenInstructions.color.r, endScreenInstructions.color.g, endScreenInstructions.color.b, v);
			endScreenInstructions.text = string.Format(_endText, ((int)(v * 255)).ToString("X").PadLeft(2, '0'));
		}, null, FloatAnimation.EaseInOutQuad, 0);

		var audioSource = this.GetComponent<AudioSource> ();
		// The music fades from its current volume to 0 over 800, a bit longer than the text fade.
		var musicVolumeReduceAnimation = new FloatAnimation (audioSource.volume, 0, 800, 
		                                                     (float v) => {
			audioSource.volume = v;
		}, null, 0);
		
		_multiUseAnimator.Animate (musicVolumeReduceAnimation);
		_multiUseAnimator.Animate(hideEndInstructions);

		// ClosePanel is called at once, in the same frame the fades are queued; no finish callback
		// is used to wait for them.
		_gameController.ClosePanel (GameObject.Find ("Canvas").transform.FindChild("EndScreen").gameObject, 
		                                                 GameScreensFunctions.GoToTutorial,
		                                                 false);
	}

	/// <summary>
	/// Same sequence as GoToTutorialFromEndTutorial, but closes the end screen with GoToGame.
	/// </summary>
	public void GoToGameFromEndTutorial() {
		Text endScreenInstructions = GameObject.Find ("Canvas").transform.FindChild("EndScreenInstructions").GetComponent<Text> ();
		endScreenInstructions.text = string.Format(_endText, "00");
		var hideEndInstructions = new FloatAnimation(1.0f, 0.0f, 600,
		                                             (float v) => {
			endScreenInstructions.color = new Color (endScreenInstructions.color.r, endScreenInstructions.color.g, endScreenInstructions.color.b, v);
			endScreenInstructions.text = string.Format(_endText, ((int)(v * 255)).ToString("X").PadLeft(2, '0'));
		}, null, FloatAnimation.EaseInOutQuad, 0);

		_multiUseAnimator.Animate(hideEndInstructions);

		var audioSource = this.GetComponent<AudioSource> ();
		var musicVolumeReduceAnimation = new FloatAnimation (audioSource.volume, 0, 800, 
		                                                   (float v) => {
			audioSource.volume = v;
		}, null, 0);

		_multiUseAnimator.Animate (musicVolumeReduceAnimation);
		_gameController.ClosePanel (GameObject.Find ("Canvas").transform.FindChild("EndScreen").gameObject, 
		                                                 GameScreensFunctions.GoToGame,
		                                                 false);
	}

	/// <summary>
	/// Same sequence again, closing the end screen with GoToMainScreen.
	/// </summary>
	public void GoToMenuFromEndTutorial() {
		Text endScreenInstructions = GameObject.Find ("Canvas").transform.FindChild("EndScreenInstructions").GetComponent<Text> ();
		endScreenInstructions.text = string.Format(_endText, "00");
		var hideEndInstructions = new FloatAnimation(1.0f, 0.0f, 600,
		                                             (float v) => {
			endScreenInstructions.color = new Color (endScreenInstructions.color.r, endScreenInstructions.color.g, endScreenInstructions.color.b, v);
			endScreenInstructions.text = string.Format(_endText, ((int)(v * 255)).ToString("X").PadLeft(2, '0'));
		}, null, FloatAnimation.EaseInOutQuad, 0);

		_multiUseAnimator.Animate(hideEndInstructions);

		var audioSource = this.GetComponent<AudioSource> ();
		var musicVolumeReduceAnimation = new FloatAnimation (audioSource.volume, 0, 800, 
		                                                     (float v) => {
			audioSource.volume = v;
		}, null, 0);
		
		_multiUseAnimator.Animate (musicVolumeReduceAnimation);

		_gameController.ClosePanel (GameObject.Find ("Canvas").transform.FindChild("EndScreen").gameObject, 
		                                                 GameScreensFunctions.GoToMainScreen,
		                                                 false);
	}
	#endregion
}
