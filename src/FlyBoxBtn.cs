/*
 * Moves this element each frame. It goes left and right between x = ±440 at 200 units per second,
 * and vertically with a velocity of 200·sin(angle), where the angle advances 90 degrees per
 * second. This makes it bob with a period of about four seconds: it rises at full speed near 90
 * degrees and falls near 270.
 */
using UnityEngine;

public class FlyBoxBtn : MonoBehaviour
{
    private float speedX = 200;
    private float maxSpeedY = 200;
    private const float flyRadius = 440;

    private RectTransform rtSelf;
    private float angleY;

    private void Start()
    {
        rtSelf = transform.GetComponent<RectTransform>();
    }

    private void Update()
    {
        Vector2 pos = rtSelf.anchoredPosition;
        pos.x += speedX * Time.deltaTime;
        if (pos.x < -flyRadius) {
            pos.x = -flyRadius;
            speedX = -speedX;
        } else if (pos.x > flyRadius) {
            pos.x = flyRadius;
            speedX = -speedX;
        }

        // The angle drops back to 0 just past 360, so the sine stays within one cycle.
        angleY += 90 * Time.deltaTime;
        if (angleY > 360)
        {
            angleY = 0;
        }
        float crtSpeedY = maxSpeedY * Mathf.Sin(angleY * Mathf.Deg2Rad);
        pos.y += crtSpeedY * Time.deltaTime;
        
        rtSelf.anchoredPosition = pos;
    }
}
