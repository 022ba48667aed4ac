/*
 * A pickup trigger. When the ball enters it, GameController turns on the super ball and then
 * destroys the item. Disabling the collider first stops the item from triggering again before it
 * is removed.
 */
using UnityEngine;

public class SuperBallItem : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("ball"))
        {
            GameController controller = GameController.GetController();
            controller.SetSuperBall(true);
            GetComponent<Collider2D>().enabled = false;
            controller.DestroyObject(gameObject);
        }
    }
}
