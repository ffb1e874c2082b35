/*
 * Drives a physics ship that is pushed by two boosters and synced over Photon. The owning client
 * reads touch input in FixedUpdate, applies booster forces, counts accumulated spin to report
 * flips, and stores the input bits in currentState. Other clients receive currentState through
 * OnPhotonSerializeView and apply the same forces locally. UpdateSprites and SetThrusters turn
 * currentState into tilt, particles, lights and meshes. Game messages reset the ship, and Explode
 * and OnDestroy feed game-over and the multiplayer result order.
 */
using DG.Tweening;
using ExitGames.Client.Photon;
using UnityEngine;
using WonkyShip.Shared;

public class Ship : GravityObject
{
    public Transform leftBooster;
    public Transform rightBooster;
    public float boosterStrength;
    public Transform shipVisual;
    public Color[] shipPlayerColors;

    [HideInInspector]
    public GravityObject lastNearMiss;
    public MeshRenderer shipRenderer;
    public AudioSourceController leftBoosterAudio;
    public AudioSourceController rightBoosterAudio;
    public ParticleSystem leftBoosterParticles;
    public ParticleSystem rightBoosterParticles;
    public Light leftBoosterLight;
    public Light rightBoosterLight;
    public MeshRenderer[] leftBoosterObjects;
    public MeshRenderer[] rightBoosterObjects;
    public PlayerState currentState = PlayerState.NoInput;

    private GameObject playerIdentifier;
    private float angle;
    private bool leftThruster = true;
    private bool rightThruster = true;
    private float lastAngularVelocity;
    private Vector3 lastPoint;
    private float targetRot;
    private bool controlsInverted = false;

    /// <summary>
    /// True when the local client owns this ship's Photon view; it gates input, broadcasts and
    /// reset behaviour throughout.
    /// </summary>
    public bool isMine
    {
        get
        {
            return photonView.isMine;
        }
    }

    public Vector3 defaultPosition
    {
        get
        {
            return new Vector3(0, Game.Instance.positionY);
        }
    }

    /// <summary>
    /// Registering in clientShips here is what lets OnDestroy count the remaining ships to pick a
    /// winner.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Game.clientShips.Add(this);
        Game.Subscribe(Game.MessageType.GameReset, OnReset);

        SetColor();
        AnimateShip();
        controlsInverted = Game.Instance.controlsInverted;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Restarting the spin tracking from the current facing keeps rotation made while disabled
        // out of the flip count.
        lastPoint = mTransform.up;
        lastAngularVelocity = 0;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if(playerIdentifier)
        {
            Destroy(playerIdentifier);
        }
    }

    /// <summary>
    /// Remove runs before the count check, so a count of 1 means exactly one other ship is still
    /// alive.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Game.clientShips.Remove(this);
        Game.UnSubscribe(Game.MessageType.GameReset, OnReset);

        if(playerIdentifier)
        {
            Destroy(playerIdentifier);
        }

        if(isMine)
        {
            Hashtable customProperties = new Hashtable();
            customProperties.Add("ready", false);
            PhotonNetwork.player.SetCustomProperties(customProperties);
        }

        // Each destroyed ship's owner is pushed to the front, so the last ship destroyed ends up
        // first in the win order.
        if(!PhotonNetwork.offlineMode)
        {
            Menu_MultiplayerResultMenu.playerWinOrder.Insert(0, photonView.owner.name);
        }

        // In a running online game, the surviving ship's owner is placed at the front and named
        // winner before the results menu opens.
        if(Game.State == Game.GameState.Running && !PhotonNetwork.offlineMode && Game.clientShips.Count == 1)
        {
            if(Game.clientShips.Count == 0)
            {
                Menu_MultiplayerResultMenu.winner = Game.playerData.name;
            }
            else
            {
                foreach(var ship in Game.clientShips)
                {
                    Menu_MultiplayerResultMenu.playerWinOrder.Insert(0, ship.photonView.owner.name);
                    Menu_MultiplayerResultMenu.winner = ship.photonView.owner.name;
                    break;
                }
            }

            MenuManager.Instance.ShowMenu(MenuManager.Menus.MultiplayerResults);
        }
    }

    /// <summary>
    /// Owned ships act on fresh input; remote ships replay the last synced currentState so their
    /// physics matches between network updates.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        if(isMine)
        {
            var input = GetInput();

            if((input & PlayerState.LeftInput) == PlayerState.LeftInput)
            {
                mRigidbody.AddForceAtPosition(mTransform.up * boosterStrength, leftBooster.position);
            }

            if((input & PlayerState.RightInput) == PlayerState.RightInput)
            {
                mRigidbody.AddForceAtPosition(mTransform.up * boosterStrength, rightBooster.position);
            }

            // Sums the signed angle between successive up vectors, so turning back cancels out.
            // For example, 5 degrees per step crosses 300 after 60 steps and reports a flip.
            var newPoint = mTransform.up;
            var currentAngularVelocity = Vector3.Angle(lastPoint, newPoint);

            // A negative z on the cross product marks the opposite turning direction, which makes
            // that step's angle negative.
            if(Vector3.Cross(lastPoint, newPoint).z < 0)
            {
                currentAngularVelocity *= -1;
            }

            lastAngularVelocity += currentAngularVelocity;
            lastPoint = newPoint;
            if(Mathf.Abs(lastAngularVelocity) >= 300)
            {
                FullRotation();
                lastAngularVelocity = 0;
                lastPoint = Vector3.up;
            }

            currentState = input;
        }
        else
        {
            if((currentState & PlayerState.LeftInput) == PlayerState.LeftInput)
            {
                mRigidbody.AddForceAtPosition(mTransform.up * boosterStrength, leftBooster.position);
            }

            if((currentState & PlayerState.RightInput) == PlayerState.RightInput)
            {
                mRigidbody.AddForceAtPosition(mTransform.up * boosterStrength, rightBooster.position);
            }
        }

        UpdateSprites(currentState);
    }

    /// <summary>
    /// Tilts the visual 45 degrees away from the one firing booster and levels it when both or
    /// neither fire. With a 0.02 s step the lerp covers 20% of the remaining angle each call.
    /// </summary>
    protected virtual void UpdateSprites(PlayerState input)
    {
        if((input & PlayerState.RightInput) == PlayerState.RightInput && (input & PlayerState.LeftInput) != PlayerState.LeftInput)
        {
            targetRot = -45;
        }
        else if((input & PlayerState.LeftInput) == PlayerState.LeftInput && (input & PlayerState.RightInput) != PlayerState.RightInput)
        {
            targetRot = 45;
        }
        else
        {
            targetRot = 0;
        }

        shipVisual.localRotation = Quaternion.Lerp(shipVisual.localRotation, Quaternion.Euler(0, 0, targetRot), Time.fixedDeltaTime * 10);

        if((input & PlayerState.LeftInput) == PlayerState.LeftInput)
        {
            SetThrusters(true, 0);
        }
        else
        {
            SetThrusters(false, 0);
        }

        if((input & PlayerState.RightInput) == PlayerState.RightInput)
        {
            SetThrusters(true, 1);
        }
        else
        {
            SetThrusters(false, 1);
        }
    }

    /// <summary>
    /// A touch on the right half sets the right-side bit, and any other touch sets the left-side
    /// bit. Inverted controls swap which bit each half sets.
    /// </summary>
    protected virtual PlayerState GetInput()
    {
        if(!isMine)
        {
            return currentState;
        }

        var state = PlayerState.NoInput;
        var leftSide = controlsInverted ? PlayerState.RightInput : PlayerState.LeftInput;
        var rightSide = controlsInverted ? PlayerState.LeftInput : PlayerState.RightInput;

        foreach(var touch in Input.touches)
        {
            if(touch.position.x > Screen.width * 0.5f)
            {
                state = state | rightSide;
            }
            else if((state & leftSide) == 0)
            {
                state = state | leftSide;
            }
        }

        return state;
    }

    public virtual void NearMiss(GravityObject other)
    {
        if(isMine)
        {
            lastNearMiss = other;
            Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShipNearMiss)
            {
                message = other
            });
        }
    }

    public virtual void FullRotation()
    {
        if(isMine)
        {
            Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.ShipFlip));
        }
    }

    /// <summary>
    /// Remote ships are hidden. The owned ship is disabled, placed 20 units above its start with
    /// motion cleared, then tweened down over 1 s. Its collider and thrusters come back on only
    /// when the tween completes.
    /// </summary>
    public virtual void OnReset(Game.GameMessage msg)
    {
        if(!isMine)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        enabled = false;
        mRigidbody.position = (Vector3.up * 20) + defaultPosition;
        mRigidbody.velocity = Vector2.zero;
        mRigidbody.angularVelocity = 0;
        mRigidbody.rotation = 0;

        // Passing both inputs levels the tilt target before the thrusters are switched off.
        UpdateSprites(PlayerState.LeftInput | PlayerState.RightInput);
        SetThrusters(false, 0);
        SetThrusters(false, 1);

        GetComponent<Collider2D>().enabled = false;

        SetColor();
        mTransform.DOMove(defaultPosition, 1.0f).OnComplete(() =>
        {
            SetThrusters(true, 0);
            SetThrusters(true, 1);
            GetComponent<Collider2D>().enabled = true;
        });
    }

    /// <summary>
    /// leftRight 0 is the left booster and 1 the right. The cached flag skips work when the state
    /// is unchanged, so per-step calls only touch components on a change.
    /// </summary>
    public virtual void SetThrusters(bool onOff, int leftRight)
    {
        if(leftRight == 0 && leftThruster != onOff)
        {
            leftThruster = onOff;
            leftBoosterParticles.enableEmission = onOff;
            leftBoosterLight.enabled = onOff;
            leftBoosterAudio.Mute(onOff);

            var count = leftBoosterObjects.Length;
            for(int i = 0; i < count; i++)
            {
                leftBoosterObjects[i].enabled = onOff;
            }
        }
        else if(leftRight == 1 && rightThruster != onOff)
        {
            rightThruster = onOff;
            rightBoosterParticles.enableEmission = onOff;
            rightBoosterLight.enabled = onOff;
            rightBoosterAudio.Mute(onOff);

            var count = rightBoosterObjects.Length;
            for(int i = 0; i < count; i++)
            {
                rightBoosterObjects[i].enabled = onOff;
            }
        }
    }

    /// <summary>
    /// Online only, it creates the name label once and makes it follow the ship. The label shows
    /// the owner's name, and its sprite is visible only on the local player's ship.
    /// </summary>
    public virtual void SetColor()
    {
        shipRenderer.material.color = Color.white;

        if(!PhotonNetwork.offlineMode)
        {
            if(playerIdentifier == null)
            {
                playerIdentifier = GameObject.Instantiate(Resources.Load<GameObject>("PlayerIdentifier"));
            }

            playerIdentifier.GetComponent<PointConstraint>().target = mTransform;
            playerIdentifier.GetComponent<SpriteRenderer>().enabled = isMine;
            playerIdentifier.GetComponentInChildren<TextMesh>().text = photonView.owner.name;
        }
    }

    public virtual void AnimateShip()
    {
        var endPos = Game.Instance.positionY;
        // Stops earlier tweens on the transform so this drop does not fight them. Online ships end
        // 1 unit below positionY.
        mTransform.DOKill();
        mTransform.DOMoveY(PhotonNetwork.offlineMode ? endPos : endPos - 1, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                if(isMine)
                {
                    GetComponent<Collider2D>().enabled = true;
                    MenuManager.Instance.ShowSpeechBubble(mTransform, string.Empty);
                }
            });
    }

    [PhotonRPC]
    public override void Explode(int id)
    {
        if(Game.State != Game.GameState.Running)
        {
            return;
        }

        Destroy(gameObject);

        if(explosionPrefab)
        {
            Recycler.Instantiate(explosionPrefab, mRigidbody.position, Quaternion.identity);
        }

        if(isMine)
        {
            Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.GameOver));
        }
        else
        {
            Game.scoreMult += 0.1f;
        }
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting)
        {
            stream.SendNext(currentState);
        }
        else
        {
            // The received object is unboxed as byte before the enum conversion, so the sender's
            // value has to arrive boxed as a byte.
            currentState = (PlayerState)(byte)stream.ReceiveNext();
        }
    }
}
