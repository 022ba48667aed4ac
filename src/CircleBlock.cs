/*
 * A round obstacle that reacts only to the ball. While the super ball is on, any block breaks.
 * Otherwise an ordinary block breaks and may cost piques, and an Unbreakable one stays. Breaking
 * shrinks the block for 0.35 s, after which GameController destroys it.
 */
using UnityEngine;

public class CircleBlock : MonoBehaviour
{
    const float BREAK_DURATION = 0.35f;

    public bool Unbreakable;

    SpriteRenderer _spriteRenderer;
    Color _blockColor;

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Read before GameController greys an unbreakable block.
        _blockColor = _spriteRenderer.color;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (!col.gameObject.CompareTag("ball"))
        {
            return;
        }

        GameController controller = GameController.GetController();
        if (controller.IsSuperBall)
        {
            Break();
        }
        else if (!Unbreakable)
        {
            col.gameObject.GetComponent<Ball>().PlayBadBorderSound();
            if (controller.ShouldDecreasePiques)
            {
                controller.DecreasePiques(gameObject);
            }
            Break();
        }
    }

    public void SetSuperBall(bool enable)
    {
        if (Unbreakable)
        {
            // Unbreakable blocks are grey in normal play and show their own colour only while the
            // super ball can break them.
            _spriteRenderer.color = enable ? _blockColor : Color.gray;
        }
    }

    void Break()
    {
        // The collider goes off first, so the shrinking block cannot be hit a second time.
        GetComponent<Collider2D>().enabled = false;
        // A delay of -1 makes the shrink start at once.
        GetComponent<GrowOrShrink>().Shrink(-1, 0, BREAK_DURATION);
        Invoke("Remove", BREAK_DURATION);
    }

    void Remove()
    {
        GameController.GetController().DestroyObject(gameObject);
    }
}
