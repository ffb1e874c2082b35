/*
 * Kills the local player's ship when it touches this trigger, but only between GameStart and
 * GameOver, when the collider is enabled. Only the owning client sends the Explode RPC, with id
 * -1.
 */
using UnityEngine;

public class ShipBoundary : MonoBehaviour
{
    private Collider2D mCollider;

    private void Awake()
    {
        Game.Subscribe(Game.MessageType.GameStart, OnGameStart);
        Game.Subscribe(Game.MessageType.GameOver, OnGameEnd);

        mCollider = GetComponent<Collider2D>();
        mCollider.enabled = false;
    }

    private void OnGameStart(Game.GameMessage message)
    {
        mCollider.enabled = true;
    }

    private void OnGameEnd(Game.GameMessage message)
    {
        mCollider.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Ship ship = other.GetComponent<Ship>();
        if(ship && ship.photonView.isMine)
        {
            ship.photonView.RPC("Explode", PhotonTargets.All, -1);
        }
    }

    /// <summary>
    /// Also fires while the ship keeps overlapping, which catches a ship that was already inside
    /// when the collider was enabled.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        Ship ship = other.GetComponent<Ship>();
        if(ship && ship.photonView.isMine)
        {
            ship.photonView.RPC("Explode", PhotonTargets.All, -1);
        }
    }
}
