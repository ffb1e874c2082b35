using UnityEngine;

/// <summary>
/// Pulls every GravityObject towards itself each physics step, harder the closer it is, and takes in the
/// obstacles that reach its core. inDanger is set while the local ship is within dangerRadius.
/// </summary>
public class BlackHole : MonoBehaviour
{
    public float strength = 30f;
    public float dangerRadius = 9f;
    public float coreRadius = 1.5f;
    public bool inDanger;

    void FixedUpdate()
    {
        Vector2 center = transform.position;
        bool danger = false;

        foreach (GravityObject gravityObject in GravityObject.all.ToArray())
        {
            Rigidbody2D body = gravityObject.body;
            Vector2 toHole = center - body.position;
            float distance = toHole.magnitude;

            if (gravityObject.tag == "Obstacle" && distance < coreRadius)
            {
                gravityObject.gameObject.SetActive(false);
                continue;
            }

            // The pull falls off with the distance, so a ship high up hovers with less thrust.
            body.AddForce(toHole / distance * (strength * body.mass / Mathf.Max(distance, coreRadius)));

            Ship ship = gravityObject as Ship;
            if (ship && ship.isMine && distance < dangerRadius)
            {
                danger = true;
            }
        }

        inDanger = danger;
    }
}
