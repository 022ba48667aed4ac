/*
 * Moves one pad from its Thumb. While the thumb is pressed, a free pad follows the thumb's height,
 * but a pad holding the ball (IsCannon) takes the thumb's offset from the pad as its aim. Lifting
 * the thumb then launches the ball. When the ball touches a free pad, HoldBall parks it beside the
 * pad and tells GameController, and it spawns new objects if a gem was taken.
 */
using UnityEngine;

public class PadController : MonoBehaviour
{
    // Half the board height minus half the pad's height.
    const float MAX_Y = 5.5f - 0.8f;
    /// <summary>
    /// The aim is the y of the launch direction (±1, aim), so the steepest shot is one across to
    /// two up or down.
    /// </summary>
    const float MAX_AIM = 2f;
    const float BALL_OFFSET = 0.6f;

    public Thumb Thumb;

    Ball _ball;
    GameController _controller;
    float _aim;
    bool _wasPressing;

    public bool IsCannon
    {
        get; private set;
    }

    public bool CanReleaseBall
    {
        get; set;
    } = true;

    // +1 for the left pad, -1 for the right one.
    float TowardsOtherSide
    {
        get
        {
            // The pads sit at x = ±8.5, so the sign of x gives the side.
            return transform.position.x < 0 ? 1f : -1f;
        }
    }

    void Awake()
    {
        _ball = GameObject.Find("ball").GetComponent<Ball>();
        _controller = GameController.GetController();
    }

    void Update()
    {
        if (GameController.Tilt || GameController.IsPaused)
        {
            // Cleared so that a thumb lifted during pause or tilt does not fire a launch
            // afterwards.
            _wasPressing = false;
            return;
        }

        // Each Thumb sets only the flag of its own side, so either flag means this pad's thumb is
        // down.
        bool pressing = Thumb.PressingLeftPad || Thumb.PressingRightPad;
        if (pressing)
        {
            float thumbY = Thumb.transform.position.y;
            if (IsCannon)
            {
                _aim = thumbY - transform.position.y;
            }
            else
            {
                Vector3 position = transform.position;
                // Example: a thumb at y = 5 puts the pad at 4.7, so the pad's ends stay within
                // ±5.5.
                transform.position = new Vector3(position.x, Mathf.Clamp(thumbY, -MAX_Y, MAX_Y), position.z);
            }
        }
        else if (_wasPressing && IsCannon && CanReleaseBall)
        {
            // Fires only in the first frame after the thumb is lifted, and only while
            // CanReleaseBall allows it.
            LaunchBall();
        }
        _wasPressing = pressing;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (!IsCannon && col.gameObject.CompareTag("ball"))
        {
            HoldBall();
        }
    }

    public void HoldBall()
    {
        _ball.transform.SetParent(transform);
        // Puts the ball 0.6 from the pad's centre, on the side facing the middle of the board.
        _ball.transform.localPosition = new Vector3(TowardsOtherSide * BALL_OFFSET, 0, 0);
        Rigidbody2D body = _ball.GetComponent<Rigidbody2D>();
        body.velocity = Vector2.zero;
        // Kinematic, so physics no longer moves the ball while it rides on the pad.
        body.isKinematic = true;

        IsCannon = true;
        _aim = 0;
        _controller.RegisterBallHoldStatus(true);

        if (_controller.GemTaken)
        {
            _controller.SetGemTaken(false);
            _controller.SpawnObjects();
        }
    }

    public void LaunchBall()
    {
        _ball.Launch(new Vector2(TowardsOtherSide, Mathf.Clamp(_aim, -MAX_AIM, MAX_AIM)));
        IsCannon = false;
        _controller.RegisterBallHoldStatus(false);
    }
}
