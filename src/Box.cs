/*
 * Slides rtFlyBox left and right between x = -80 and 80 at 160 units per second while
 * SetRunning(true) is in effect. It turns back at each edge.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    private float boxSpeed = 160;
    private const float boxFlyRadius = 80f;

    public RectTransform rtFlyBox;

    private bool isRunning;

    public void SetRunning(bool running) {
        isRunning = running;
    }

    void Update()
    {
        if (!isRunning) {
            return;
        }
        Vector2 pos = rtFlyBox.anchoredPosition;
        pos.x += Time.deltaTime * boxSpeed;
        // The box is clamped to the edge before the speed is flipped, so a long frame that
        // overshoots still leaves it inside the range.
        if (pos.x < -boxFlyRadius) {
            pos.x = -boxFlyRadius;
            boxSpeed = -boxSpeed;
        } else if (pos.x > boxFlyRadius) {
            pos.x = boxFlyRadius;
            boxSpeed = -boxSpeed;
        }
        rtFlyBox.anchoredPosition = pos;
    }

}
