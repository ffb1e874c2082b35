using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A body the black hole pulls while it is enabled: the ships and the asteroids. An obstacle that
/// touches the local ship explodes it through the RPC.
/// </summary>
public class GravityObject : Photon.MonoBehaviour
{
    /// <summary>Every enabled GravityObject, for the BlackHole.</summary>
    public static readonly List<GravityObject> all = new List<GravityObject>();

    public GameObject explosionPrefab;

    protected Transform mTransform;
    protected Rigidbody2D mRigidbody;

    public Rigidbody2D body { get { return mRigidbody; } }

    protected virtual void Awake()
    {
        mTransform = transform;
        mRigidbody = GetComponent<Rigidbody2D>();
    }

    protected virtual void OnEnable()
    {
        all.Add(this);
    }

    protected virtual void OnDisable()
    {
        all.Remove(this);
    }

    /// <summary>Leaves an explosion and goes back to the Recycler's pool.</summary>
    public virtual void Explode(int id)
    {
        if (explosionPrefab)
        {
            Recycler.Instantiate(explosionPrefab, mTransform.position, Quaternion.identity);
        }

        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (tag != "Obstacle")
        {
            return;
        }

        Ship ship = other.GetComponent<Ship>();
        if (ship && ship.isMine)
        {
            ship.photonView.RPC("Explode", PhotonTargets.All, -1);
        }
    }
}
