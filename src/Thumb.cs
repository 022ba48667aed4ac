/*
 * Follows one finger on its own half of the screen, with the side fixed by the sign of its x. Each
 * frame the first touch on that half that has not ended or been cancelled moves the thumb to the
 * finger's world height and sets the pressing flag for its side. Otherwise both flags end up
 * false.
 */
using UnityEngine;

public class Thumb : MonoBehaviour
{
    public bool PressingLeftPad
    {
        get; private set;
    }

    public bool PressingRightPad
    {
        get; private set;
    }

    void Update()
    {
        bool isLeft = transform.position.x < 0;
        bool pressing = false;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            // Example: on a screen 800 wide, a touch at x = 399 counts as left and one at x = 400
            // as right.
            bool fingerLeft = touch.position.x < Screen.width / 2;
            if (fingerLeft != isLeft || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                continue;
            }

            Vector3 world = Camera.main.ScreenToWorldPoint(touch.position);
            transform.position = new Vector3(transform.position.x, world.y, transform.position.z);
            pressing = true;
            break;
        }

        PressingLeftPad = pressing && isLeft;
        PressingRightPad = pressing && !isLeft;
    }
}
