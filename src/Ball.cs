/*
 * Moves the ball. It stays kinematic while a pad holds it, and Launch sends it off at the constant
 * Speed. It bounces off whatever it hits. On a BadBorder wall it plays a sound, may cost piques
 * through GameController and shakes objects. Its physics is switched off while the game is paused.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public float Speed = 10f;
    public AudioClip GemSound;
    public AudioClip BadBorderSound;

    GameController _controller;
    Rigidbody2D _body;
    AudioSource _audioSource;
    SpriteRenderer _spriteRenderer;
    Color _startColor;
    Color _superBallColor;

    void Awake()
    {
        _controller = GameController.GetController();
        _body = GetComponent<Rigidbody2D>();
        _audioSource = GetComponent<AudioSource>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _startColor = _spriteRenderer.color;
        // The super ball colour is a fixed red, the same hex as the side walls in Scenes;
        // _startColor is kept so that SetSuperBall(false) can restore the original colour.
        ColorUtility.TryParseHtmlString("#ED1B3E", out _superBallColor);
    }

    void Update()
    {
        _body.simulated = !GameController.IsPaused;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        Vector2 normal = col.contacts[0].normal;
        // Reflects only while moving into the surface, so a contact met while already moving away
        // does not turn the ball back. Example: velocity (3, -4) with normal (0, 1) gives a dot of
        // -4, which becomes (3, 4).
        if (Vector2.Dot(_body.velocity, normal) < 0)
        {
            _body.velocity = Vector2.Reflect(_body.velocity, normal);
        }

        if (col.gameObject.CompareTag("BadBorder"))
        {
            PlayBadBorderSound();
            if (_controller.ShouldDecreasePiques)
            {
                _controller.DecreasePiques(col.gameObject);
            }
            _controller.ShakeObjects();
        }
    }

    public void Launch(Vector2 direction)
    {
        transform.SetParent(null);
        _body.isKinematic = false;
        // Normalising keeps the speed at Speed whatever the aim; PadController passes (±1, aim)
        // with the aim limited to ±2.
        _body.velocity = direction.normalized * Speed;
    }

    public void SetSuperBall(bool enable)
    {
        _spriteRenderer.color = enable ? _superBallColor : _startColor;
    }

    public void PlayGemSound()
    {
        _audioSource.PlayOneShot(GemSound);
    }

    public void PlayBadBorderSound()
    {
        _audioSource.PlayOneShot(BadBorderSound);
    }
}
