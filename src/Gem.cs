/*
 * A collectible the ball picks up: on contact it stops colliding, shrinks over 0.35 s and is then
 * removed through GameController.DestroyObject. In normal mode it scores 100 at its screen
 * position, while in super ball mode it costs a pique instead. Either way it cancels a pending
 * super ball pickup, counts toward the gem chain and raises the level. Its color lerps to a super
 * ball tint whenever the controller switches modes.
 */
using UnityEngine;

public class Gem : MonoBehaviour
{
    private GameController _gameController;
    private LerpColor _lerpColor;

    private SpriteRenderer _spriteRenderer;
    private Color _startColor;
    private Color _superballColor;

    void Start()
    {
        this._gameController = GameController.GetController();
        this.GetLerpColor();
        this._spriteRenderer = this.GetComponent<SpriteRenderer>();
        this._startColor = _spriteRenderer.color;

        // Get super ball color
        ColorUtility.TryParseHtmlString("#ED1B3EFF", out _superballColor);
        // Matches the controller's current mode at spawn.
        SetSuperBall(_gameController.IsSuperBall);
    }

    void GetLerpColor()
    {
        if (this._lerpColor == null)
        {
            _lerpColor = this.GetComponent<LerpColor>();
        }
    }

    void Update()
    {
        if (_lerpColor.IsLerping)
        {
            this._spriteRenderer.color = _lerpColor.DoLerp();
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("ball"))
        {
            // Disabled at once so the ball cannot trigger the gem again while it shrinks.
            this.GetComponent<Collider2D>().enabled = false;
            this.GetComponent<GrowOrShrink>().Shrink(0.35f, 0, 0.35f);
            Invoke("DestroyObject", 0.35f);
            if (!_gameController.IsSuperBall)
            {
                col.GetComponent<Ball>().PlayGemSound();
                if (_gameController.CanScore())
                {
                    _gameController.RegisterPoint(100, Camera.main.WorldToScreenPoint(transform.position));
                }
            }
            else
            {
                col.GetComponent<Ball>().PlayBadBorderSound();
                _gameController.DecreasePiques();
            }
            _gameController.ResetTimeToCreateSuperBall();
            _gameController.SetGemTaken(true);
            _gameController.IncreaseLevel();
        }
    }

    public void SetSuperBall(bool enable)
    {
        _lerpColor.StartLerp(0.5f,
            enable ? this._startColor : _superballColor,
            enable ? _superballColor : _startColor);
    }

    void DestroyObject()
    {
        _gameController.DestroyObject(this.gameObject);
    }
}
