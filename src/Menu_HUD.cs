/*
 * Drives the in-game HUD. On Show it resets the score, subscribes to near-miss, flip and
 * score-update messages, and then either starts the run at once (online) or shows the help panel
 * and waits in Update for a key, joystick or touch. Score changes tick the score text with a
 * one-second tween and refresh the multiplier label. Near misses, flips and the start of a run all
 * reuse countdownText for the same pop-in, hold, pop-out animation. Each Show must be matched by a
 * Hide so the three subscriptions are removed, and the static ShowAlert works through the HUD
 * stored by the last Show.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Menu_HUD : Menu 
{
	/// <summary>
	/// Set in Show and read by ShowAlert, so ShowAlert is only usable after a HUD has been shown.
	/// </summary>
	static Menu_HUD instance;

	public Text scoreText;
	public Text scoreMultiplier;
	public Text countdownText;
	public Text leftBoosterText;
	public Text rightBoosterText;
	public Image warningImage;
	public GameObject helpPanel;
	
	private float shipAnimDelay;
	private bool showingHelp;
	private CanvasGroup helpPanelCanvas;

	protected override void Awake()
	{
		base.Awake();

		this.helpPanelCanvas = this.helpPanel.GetComponent<CanvasGroup>();
	}

	public override void Show()
	{
		base.Show();

		instance = this;

		this.scoreText.text = "0";

		// In offline mode the run waits for the player to dismiss the help panel; otherwise it
		// starts straight away.
		if(!PhotonNetwork.offlineMode)
		{
			this.OnScreenTouch();
		}
		else
		{
			this.ShowHelp(true);
		}

		Game.Subscribe(Game.MessageType.ShipNearMiss, OnCloseCall);
		Game.Subscribe(Game.MessageType.ShipFlip, OnFlip);
		Game.Subscribe(Game.MessageType.ScoreUpdate, OnScoreUpdate);

		this.warningImage.transform.localScale = Vector3.zero;
		this.countdownText.transform.localScale = Vector3.zero;
		this.scoreMultiplier.gameObject.SetActive(false);
		// Update ignores start input until half a second after Show.
		this.shipAnimDelay = Time.time + 0.5f;

		string left = Localization.LEFT_THRUSTER;
		string right = Localization.RIGHT_THRUSTER;

		// With inverted controls the two thruster labels swap sides.
		this.leftBoosterText.text = Game.Instance.controlsInverted ? right : left;
		this.rightBoosterText.text = Game.Instance.controlsInverted ? left : right;
	}

	public override void Hide()
	{
		base.Hide();

		// Stops the score count-up tween, which targets scoreText.
		this.scoreText.DOKill();

		Game.UnSubscribe(Game.MessageType.ShipNearMiss, OnCloseCall);
		Game.UnSubscribe(Game.MessageType.ShipFlip, OnFlip);
		Game.UnSubscribe(Game.MessageType.ScoreUpdate, OnScoreUpdate);
	}

	void ShowHelp(bool show)
	{
		this.showingHelp = show;

		if(show && !this.helpPanel.activeSelf)
		{
			this.helpPanel.gameObject.SetActive(true);
		}

		if(show)
		{
			// Toggling enabled off and on makes each visual manager go through its disable and
			// enable handling again every time help is shown.
			DOTweenVisualManager[] visuals = this.helpPanel.GetComponentsInChildren<DOTweenVisualManager>();

			for(int i=0; i < visuals.Length; i++)
			{
				visuals[i].enabled = false;
				visuals[i].enabled = true;
			}
		}

		// Visibility is switched through the CanvasGroup's alpha, interactability and raycast
		// blocking; the panel object itself is only ever activated here, never deactivated.
		this.helpPanelCanvas.alpha = show ? 1 : 0;
		this.helpPanelCanvas.interactable = show;
		this.helpPanelCanvas.blocksRaycasts = show;

		this.helpPanelCanvas.gameObject.SetLayersRecursively(show ? activeLayer : inActiveLayer);
	}
	
	public void OnScreenTouch()
	{
		this.ShowHelp(false);

		Game.SwitchState(Game.GameState.Running);

		this.countdownText.text = Localization.GO;

		this.countdownText.transform.DOKill();
		this.countdownText.transform.localScale = Vector3.zero;

		// Pop sequence: scale 0 to 1 over 0.25 s, hold 0.5 s, back to 0 over 0.25 s, one second in
		// total. Targeting the transform lets the DOKill above cancel a running pop when a new
		// message arrives.
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.countdownText.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetAutoKill(false));
		sequence.Append(this.countdownText.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetAutoKill(false).SetDelay(0.5f));
		sequence.SetTarget(this.countdownText.transform);
		sequence.Play();
	}
	
	void OnScoreUpdate(Game.GameMessage msg)
	{
		// The count-up starts from the value currently displayed, so the text must always hold an
		// integer string; Show sets it to "0".
		int cScore = int.Parse(this.scoreText.text);
		
		this.scoreText.DOKill();
		DOTween.To(()=> { return cScore; }, x=> { this.scoreText.text = x.ToString(); }, (int)msg.message, 1).SetEase(Ease.Linear).SetTarget(this.scoreText);
		this.scoreText.text = msg.message.ToString();

		// The label is shown whenever a multiplier other than 1 applies or the black hole danger
		// is active.
		this.scoreMultiplier.gameObject.SetActive(Game.scoreMult != 1f || Game.Instance.blackHole.inDanger);
		
		if(Game.Instance.blackHole.inDanger)
		{
			// In danger the factor shown is scoreMult plus one, e.g. scoreMult 1.5 gives "2.5x".
			this.scoreMultiplier.text = string.Format("{0} {1}x", Localization.DANGER, 2 + Game.scoreMult - 1); 
		}
		else
		{
			this.scoreMultiplier.text = string.Format("{0}x", Game.scoreMult); 
		}
	}

	void OnCloseCall(Game.GameMessage msg)
	{
		this.countdownText.text = Localization.NEAR_MISS;
		
		this.countdownText.transform.DOKill();
		this.countdownText.transform.localScale = Vector3.zero;
		
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.countdownText.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetAutoKill(false));
		sequence.Append(this.countdownText.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetAutoKill(false).SetDelay(0.5f));
		sequence.SetTarget(this.countdownText.transform);
		sequence.Play();
	}

	void OnFlip(Game.GameMessage msg)
	{
		// e.g. three recorded flips produce "3X " followed by the localized bonus text.
		int flips = Game.lastFlips.Count;
		
		this.countdownText.text = string.Format("{0}X " + Localization.FLIP_BONUS, flips);
		
		this.countdownText.transform.DOKill();
		this.countdownText.transform.localScale = Vector3.zero;
		
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.countdownText.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetAutoKill(false));
		sequence.Append(this.countdownText.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetAutoKill(false).SetDelay(0.5f));
		sequence.SetTarget(this.countdownText.transform);
		sequence.Play();
	}

	void Update()
	{
		// Runs only while help is showing, and OnScreenTouch hides help, so these checks stop
		// after the run starts.
		if(this.isMenuEnabled && Time.time > this.shipAnimDelay && this.showingHelp)
		{
			if(Input.GetKey(KeyCode.RightArrow))
			{
				this.OnScreenTouch();
			}
			if(Input.GetKey(KeyCode.LeftArrow))
			{
				this.OnScreenTouch();
			}
			if(Input.GetAxis("JoystickLeft") > 0)
			{
				this.OnScreenTouch();
			}
			if(Input.GetAxis("JoystickRight") > 0)
			{
				this.OnScreenTouch();
			}
			if(Input.touchCount > 0)
			{
				this.OnScreenTouch();
			}
		}
	}

	public static Sequence ShowAlert(Vector2 position)
	{
		CanvasScaler scaler = instance.GetComponentInParent<CanvasScaler>();

		// Converts the world position to screen pixels, then scales x into canvas reference units:
		// with a reference width of 1080 on a 540-pixel-wide screen, x 270 becomes 540. y keeps
		// the image's current anchored height, so the alert only moves sideways.
		position = Camera.main.WorldToScreenPoint(position);
		position.x *= scaler.referenceResolution.x / Screen.width;
		position.y = instance.warningImage.rectTransform.anchoredPosition.y;
		instance.warningImage.rectTransform.anchoredPosition = position;

		instance.warningImage.transform.localScale = Vector3.zero;
		
		Sequence sequence = DOTween.Sequence();
		sequence.Append(instance.warningImage.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
		sequence.Append(instance.warningImage.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetDelay(1f));
		// Pop in over 0.25 s, hold 1 s, pop out over 0.25 s; the sequence is returned so the
		// caller can chain onto it.
		return sequence;
	}
}
