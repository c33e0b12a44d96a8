/*
 * Pushes any body with a 2D rigidbody upward by fountainPower on every physics step while it stays
 * inside the trigger.
 */
using UnityEngine;

public class Fountain : BaseTrigger
{
    [SerializeField]
    float fountainPower = 10.0f;

    protected override void FixedUpdateTriggered2D(Collider2D other)
    {
        var body = other.rigidbody2D;

        if (body != null)
        {
            body.AddForce(Vector2.up * fountainPower);
        }
    }
}
