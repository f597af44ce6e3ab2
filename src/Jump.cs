/*
 * Per-frame bounce. Action sets a vertical speed, a sideways speed and gravity; Update subtracts
 * gravity, moves the object, and when it drops below the ground height it snaps back, reflects and
 * damps the speeds, and zeroes each one once it is small. IsMove turns false when both speeds are
 * zero. Speeds are per frame and not scaled by deltaTime.
 */
using UnityEngine;

public class Jump : MonoBehaviour
{
    private float dy;
    private float dx;
    private float groundYpos;
    private float gravity;

    public bool IsMove { get; private set; }

    private void Awake()
    {
        this.IsMove = false;
        this.groundYpos = this.transform.position.y;
    }

    /// <summary>
    /// The ground becomes the current y at each call, so a jump always lands where it started.
    /// </summary>
    public void Action(float jumpPower, float gravity, float movePower = 0)
    {
        this.IsMove = true;
        this.groundYpos = this.transform.position.y;
        this.dy = jumpPower;
        this.dx = movePower;
        this.gravity = gravity;
    }

    private void Update()
    {
        // This also runs before Action is called; the ground is then the y position at Awake.
        this.dy += -this.gravity;
        this.transform.SetPositionX(this.transform.position.x + this.dx);
        this.transform.SetPositionY(this.transform.position.y + this.dy);
        if (this.transform.position.y < this.groundYpos)
        {
            this.transform.SetPositionY(this.groundYpos);
            // Each bounce keeps 90% of the vertical speed and 80% of the sideways speed.
            this.dy = -this.dy * 0.9f;
            this.dx *= 0.8f;
            // A rebound smaller than one frame of gravity is zeroed; with gravity 8, a speed of
            // 7.2 stops here.
            if (-this.gravity < this.dy && this.dy < this.gravity)
            {
                this.dy = 0;
            }
            if (-1 < this.dx && this.dx < 1)
            {
                this.dx = 0;
            }
            // Update keeps running afterwards: each frame gravity pulls the object just below the
            // ground, it snaps back, and the rebound, for example 8 times 0.9 = 7.2, is zeroed
            // again, so it stays put.
            if (this.dx == 0 && this.dy == 0)
            {
                this.IsMove = false;
            }
        }
    }
}
