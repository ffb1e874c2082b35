/*
 * Runs the leaderboard window with three tabs. Tabs 0 and 1 page through server scores ten rows at
 * a time (weekly and overall queries) and fetch the player's rank, while tab 2 reads friends'
 * scores through the Facebook Graph API after login. Every fetch captures a fresh Guid that is
 * also stored in currentRequest, and every callback drops its result unless the ids still match,
 * so answers for a tab or page the player has already left are discarded. Players without a name
 * get a name field instead: ValidateInput screens the name against a word list, authenticates or
 * registers it, stores it and reloads the current tab. Show and Hide slide and resize the window,
 * and base.Hide runs only when the closing tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Facebook;

public class Menu_Leaderboard : Menu
{
	public LeaderBoardItem[] items;
	public Button[] leaderboards;
	public CanvasGroup leadersCanvas;
	public GameObject fbLogin;
	public GameObject loadingImage;
	public InputField nameInput;
	public Button previousPageButton;
	public Button nextPageButton;
	public Text currentRank;
	public string nameFormat = "{0}. {1}";
	public string scoreFormat = "{0}";

	/// <summary>
	/// Id of the only request whose callbacks may still update the UI; assigning a new Guid without
	/// sending a request cancels all pending ones.
	/// </summary>
	Guid currentRequest;
	/// <summary>
	/// Zero-based page of ten rows, kept within 0 to 99.
	/// </summary>
	int currentPage;
	/// <summary>
	/// -1 means no tab, so the next SetLeaderboard call treats any tab as changed.
	/// </summary>
	int currentLeaderboard = -1;
	/// <summary>
	/// Zero-based rank from the last rank callback; OnClickCurrentRank turns it into a page.
	/// </summary>
	int currentLeaderboardPosition;

	static Dictionary<string, Texture2D> leaderboardCache = new Dictionary<string, Texture2D>();
	
	public override void Show()
	{
		base.Show();

		Game.Subscribe(Game.MessageType.FacebookLoginSuccess, this.OnFacebookLoginSuccess);

		// Resetting to -1 makes SetLeaderboard(0) restart at page 0 and fetch the player's rank
		// again.
		this.currentLeaderboard = -1;
		this.SetLeaderboard(0);

		RectTransform window = (RectTransform)this.transform;

		window.DOAnchorPos(new Vector2(0, -200), 0.25f).SetEase(Ease.OutBack);
		window.DOSizeDelta(new Vector2(0, -600), 0.25f).SetEase(Ease.OutBack);
	}

	public override void Hide()
	{
		Game.UnSubscribe(Game.MessageType.FacebookLoginSuccess, this.OnFacebookLoginSuccess);

		RectTransform window = (RectTransform)this.transform;

		window.DOAnchorPos(new Vector2(0, -405), 0.25f).SetEase(Ease.InBack);
		// base.Hide is deferred to the end of the closing tween so the window stays visible while
		// it shrinks.
		window.DOSizeDelta(new Vector2(0, -1190), 0.25f).SetEase(Ease.InBack).OnComplete(base.Hide);

		this.fbLogin.SetActive(false);
	}

	public void ChallengeFriend()
	{
		EventSystem system = EventSystem.current;
		// Input through this EventSystem stays off until the feed callback turns it back on,
		// whatever the result.
		system.enabled = false;

		FB.Feed(string.Empty,
		        string.Format("http://apps.facebook.com/{0}/?challenge_brag={1}", FB.AppId, FB.IsLoggedIn ? FB.UserId : "guest"),
		        "Play Wonky Ship",
		        "Download Wonky Ship!",
		        "See how long you can survive in the most poorly designed ship ever!",
		        "http://www.wonkyship.example/wonky_ship.png",
		        string.Empty,
		        string.Empty,
		        string.Empty,
		        string.Empty,
		        null,
		        delegate(FBResult result) {
			system.enabled = true;
		});
	}

	public void LoginToFacebook()
	{
		this.fbLogin.transform.DOPunchScale(Vector3.one * 0.75f, 0.25f, 5, 0.25f);
		MenuManager.Instance.LoginToFacebook(delegate(FBResult r) {
			// Menu.eventSystem is re-enabled in every outcome; the friends tab loads only when the
			// login result has no error.
			eventSystem.enabled = true;
			
			if(string.IsNullOrEmpty(r.Error))
			{
				this.SetFriendsLeaderboard();
			}
		});
	}

	public void SetLeaderboard(int leaderboard)
	{
		bool leaderboardChanged = false;

		// Switching tabs starts at page 0. Calling again with the same tab keeps the page, which
		// is how SetPage and OnClickCurrentRank reload.
		if(this.currentLeaderboard != leaderboard)
		{
			this.currentPage = 0;
			leaderboardChanged = true;
		}
		
		this.currentLeaderboard = leaderboard;

		// The selected tab button becomes non-interactive and plays its animation from the start
		// with white text; every other button is rewound and stays clickable.
		for(int i=0; i < this.leaderboards.Length; i++)
		{
			CanvasGroup canvas = this.leaderboards[i].GetComponent<CanvasGroup>();
			canvas.interactable = i != leaderboard; 
			canvas.blocksRaycasts = i != leaderboard;

			this.leaderboards[i].interactable = i != leaderboard;
			this.leaderboards[i].enabled = i != leaderboard;
			this.leaderboards[i].GetComponentInChildren<ColorFlash>().enabled = i != leaderboard;
			this.leaderboards[i].GetComponent<DOTweenAnimation>().DORewind();

			if(i == leaderboard)
			{
				this.leaderboards[i].GetComponent<DOTweenAnimation>().DOPlay();
				this.leaderboards[i].GetComponentInChildren<Text>().color = Color.white;
			}
		}

		this.ResetLeaderboard();

		switch(leaderboard)
		{
			case 0:
			case 1:
			{
				// With no stored name there is nothing to rank, so the name field is shown and the
				// new Guid cancels any pending fetch.
				if(string.IsNullOrEmpty(Game.playerData.name))
				{
					this.currentRequest = Guid.NewGuid();
					this.nameInput.gameObject.SetActive(true);
					this.loadingImage.SetActive(false);
					this.leadersCanvas.interactable = true;
					this.leadersCanvas.alpha = 0;
					this.fbLogin.SetActive(false);
					this.previousPageButton.gameObject.SetActive(false);
					this.nextPageButton.gameObject.SetActive(false);
					this.currentRank.text = string.Empty;
					break;
				}
				else
				{
					this.nameInput.gameObject.SetActive(false);
					this.loadingImage.SetActive(true);
					this.leadersCanvas.interactable = true;
					this.leadersCanvas.alpha = 0;
					this.fbLogin.SetActive(false);
					this.previousPageButton.gameObject.SetActive(this.currentPage > 0);
					// Page 99 is the last, so at most 1000 rows can be browsed.
					this.nextPageButton.gameObject.SetActive(this.currentPage < 99);
					this.currentRank.transform.parent.gameObject.SetActive(true);

					if(leaderboardChanged)
					{
						this.currentRank.text = string.Format(Localization.RANK, Localization.LOADING);
					}

					Guid requestId = Guid.NewGuid();
					this.currentRequest = requestId;

					// Tab 0 uses the weekly queries and tab 1 the overall ones. Both request ten
					// rows starting at currentPage * 10, e.g. page 3 starts at row 30, and the
					// rank is only requested when the tab changed.
					if(leaderboard == 0)
					{
						Game.GetLeaderboardScoresWeekly(10, this.currentPage * 10, response => this.OnGlobalLeaderboardCallback(response, requestId), error => this.OnGlobalLeaderboardError(error, requestId));

						if(leaderboardChanged)
						{
							Game.GetLeaderboardPositionWeekly(Game.playerData.name, response => this.OnGetCurrentRankCallback(response, requestId), response => this.OnGetCurrentRankError(response, requestId));
						}
					}
					else if(leaderboard == 1)
					{
						Game.GetLeaderboardScores(10, this.currentPage * 10, response => this.OnGlobalLeaderboardCallback(response, requestId), error => this.OnGlobalLeaderboardError(error, requestId));

						if(leaderboardChanged)
						{
							Game.GetLeaderboardPosition(Game.playerData.name, response => this.OnGetCurrentRankCallback(response, requestId), response => this.OnGetCurrentRankError(response, requestId));
						}
					}
					break;
				}
			}
			case 2:
			{
				this.currentRank.transform.parent.gameObject.SetActive(false);
				this.currentRank.text = string.Empty;
				this.previousPageButton.gameObject.SetActive(false);
				this.nextPageButton.gameObject.SetActive(false);
				this.SetFriendsLeaderboard();
			}
			break;
		}
	}

	void SetFriendsLeaderboard()
	{
		this.nameInput.gameObject.SetActive(false);

		if(!FB.IsLoggedIn)
		{
			// When not logged in, the login button replaces the list and the new Guid cancels
			// pending fetches.
			this.currentRequest = Guid.NewGuid();
			this.leadersCanvas.interactable = false;
			this.leadersCanvas.alpha = 0;
			this.fbLogin.SetActive(true);
			this.loadingImage.SetActive(false);
		}
		else
		{
			this.fbLogin.SetActive(false);
			this.loadingImage.SetActive(true);
			this.leadersCanvas.interactable = true;
			this.leadersCanvas.alpha = 0;

			Dictionary<string, string> urlParams = new Dictionary<string, string>();
			urlParams.Add("access_token", FB.AccessToken);
			
			Guid id = Guid.NewGuid();
			this.currentRequest = id;
			// Queries the app's scores endpoint with the access token; the response is handled by
			// OnGetFriendsScores under this request's id.
			FB.API(string.Format("{0}/scores", FB.AppId), HttpMethod.GET, result => this.OnGetFriendsScores(result, id), urlParams);
		}
	}

	public void InputToUpper(string text)
	{
		this.nameInput.text = text.ToUpper();
	}

	/// <summary>
	/// Called with the entered name; an empty value just returns focus to the field.
	/// </summary>
	public void ValidateInput(string text)
	{
		if(string.IsNullOrEmpty(text))
		{
			Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
			return;
		}
		
		text = text.ToUpper();
		text = text.Trim();
		
		TextAsset badWords = Resources.Load<TextAsset>("badwords");
		string rawWords = badWords.text;
		rawWords = rawWords.ToUpper();
		
		// Each line of the word list is added both as read and trimmed, so lines ending in a
		// carriage return still match. A name is rejected only when the whole upper-cased, trimmed
		// name equals a listed entry.
		string[] words = rawWords.Split('\n');
		
		HashSet<string> wordSet = new HashSet<string>(words);
		
		for(int i=0; i < words.Length; i++)
		{
			wordSet.Add(words[i].Trim());
		}
		
		if(wordSet.Contains(text))
		{
			this.nameInput.text = string.Empty;
			MenuManager.Instance.ShowPopup(Localization.CANNOT_USE_NAME, "ERROR!");
			Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
			return;
		}
		
		Resources.UnloadUnusedAssets();

		// Valid username, so create user
		this.nameInput.interactable = false;

		// The field stays locked until a result arrives; each failure path unlocks, clears and
		// refocuses it.
		Game.GetUser(text, 
		             userExists => {
						// An existing name must authenticate, and an unknown one is registered.
						// Either success copies the best score into Game.score, saves the name in
						// playerData, broadcasts PostScore and reloads the tab.
						if(userExists)
						{
							Game.AuthenticateUser(text, authOkay=>{
								if(authOkay)
								{
									Game.score = Game.bestScore;

									PlayerGameData data = Game.playerData;
									data.name = text;
									Game.playerData = data;

									Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));

									// Marks the tab as changed, so SetLeaderboard also fetches the new name's rank.
									int leaderboard = this.currentLeaderboard;
									this.currentLeaderboard = -1;
									this.SetLeaderboard(leaderboard);
								}
								else
								{
									this.nameInput.interactable = true;
									this.nameInput.text = string.Empty;
									MenuManager.Instance.ShowPopup(Localization.NAME_ALREADY_TAKEN, "ERROR!");
									Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);			
								}
							}, ex=>{
								this.nameInput.interactable = true;
								this.nameInput.text = string.Empty;
								MenuManager.Instance.ShowPopup(Localization.NAME_ALREADY_TAKEN, "ERROR!");
								Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
							});
						}
						else
						{
							Game.RegisterUser(text, 
							                  accountCreated => {
								if(accountCreated)
								{
									Game.score = Game.bestScore;

									PlayerGameData data = Game.playerData;
									data.name = text;
									Game.playerData = data;

									Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));

									// Marks the tab as changed, so SetLeaderboard also fetches the new name's rank.
									int leaderboard = this.currentLeaderboard;
									this.currentLeaderboard = -1;
									this.SetLeaderboard(leaderboard);
								}
								else
								{
									this.nameInput.interactable = true;
									this.nameInput.text = string.Empty;
									MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED, "ERROR!");
									Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
								}
							}, 
							                  creationError => {
								// This error path restores the field only while no name has been
								// stored.
								if(string.IsNullOrEmpty(Game.playerData.name))
								{
									this.nameInput.interactable = true;
									this.nameInput.text = string.Empty;
									MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED, "ERROR!");
									Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
								}
							});
						}
						}, 
						exception => { 
							this.nameInput.interactable = true;
							this.nameInput.text = string.Empty;
							MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED, "ERROR!");
							Menu.eventSystem.SetSelectedGameObject(this.nameInput.gameObject);
		});
	}

	void ResetLeaderboard()
	{
		// Each row shows its one-based index with the loading text through nameFormat, e.g. the
		// third row shows 3.
		for(int a=0; a < this.items.Length; a++)
		{
			this.items[a].transform.DOKill();
			this.items[a].playerName.text = string.Format(this.nameFormat, a+1, Localization.LOADING);
			this.items[a].score.text = string.Empty;
		}
	}

	/// <summary>
	/// DOComplete jumps any running tweens on the row straight to their end state.
	/// </summary>
	void AnimateItem(int index)
	{
		this.items[index].transform.DOComplete();
	}

	public void SetPage(int direction)
	{
		// Moves past page 0 or page 99 are ignored, and the clamp keeps larger steps in range.
		if(this.currentPage == 0 && direction < 0)
		{
			return;
		}

		if(this.currentPage == 99 && direction > 0)
		{
			return;
		}

		this.currentPage += direction;
		this.currentPage = Mathf.Clamp(this.currentPage, 0, 99);
		this.SetLeaderboard(this.currentLeaderboard);
	}

	public void OnClickCurrentRank()
	{
		if(this.currentLeaderboard == 2)
		{
			return;
		}

		int lastPage = this.currentPage;

		// Integer division turns a zero-based rank into its page, e.g. rank 57 gives page 5, and a
		// negative error rank gives page 0. No reload happens when that page is already showing.
		this.currentPage = Mathf.FloorToInt(this.currentLeaderboardPosition / 10);
		this.currentPage = Mathf.Clamp(this.currentPage, 0, 99);

		if(this.currentPage == lastPage)
		{
			return;
		}

		this.SetLeaderboard(this.currentLeaderboard);
	}

	void OnFacebookLoginSuccess(Game.GameMessage msg)
	{
		this.SetFriendsLeaderboard();
	}

	void OnGetFriendsScores(FBResult result, Guid requestId)
	{
		if (requestId != this.currentRequest) {
			return;
		}

		this.loadingImage.SetActive(false);
		this.leadersCanvas.alpha = 1;
		
		this.StopAllCoroutines();
		
		for (int i=0; i<this.items.Length; i++)
		{
			this.AnimateItem(i);
		}
		
		int index = 0;
		bool failed = false;
		
		if(string.IsNullOrEmpty(result.Error))
		{
			// Each top-level value of the JSON response is read as a list of entries holding
			// user.name and score, and rows fill in response order.
			var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
			
			foreach (KeyValuePair<string, object> entry in dict)
			{
				var list = (List<object>)entry.Value;
				
				foreach(object obj in list)
				{
					Dictionary<string, object> entryData = (Dictionary<string, object>)obj;
					Dictionary<string, object> userData = (Dictionary<string, object>)entryData["user"];
					string name = (string)userData["name"];
					name = name.ToUpper();
					long score = (long)entryData["score"];
					
					this.items[index].playerName.text = string.Format(this.nameFormat, index+1, name);
					this.items[index].score.text = string.Format(this.scoreFormat, score);
					this.items[index].playerName.gameObject.SetActive(true);
					
					index += 1;
					
					// Once every row is filled the method returns, because no rows are left to
					// clear.
					if(index >= this.items.Length)
					{
						return;
					}
				}
			}
		}
		else
		{
			Debug.LogError(result.Error);
			failed = true;
		}
		
		// Rows past the last result are blanked; on error the first row shows the failure text.
		for(int i=index; i < this.items.Length; i++)
		{
			this.items[i].playerName.text = string.Empty;
			this.items[i].score.text = string.Empty;
		}
		
		if(failed)
		{
			this.items[0].playerName.text = Localization.LEADERBOARD_FAILED;
		}
	}

	void OnGlobalLeaderboardCallback(string[] response, Guid requestId)
	{
		if (requestId != this.currentRequest) {
			return;
		}

		this.loadingImage.SetActive(false);
		this.leadersCanvas.alpha = 1;
		
		this.StopAllCoroutines();
		
		for (int i=0; i<this.items.Length; i++)
		{
			this.AnimateItem(i);
		}
		
		for(int i=0; i < response.Length; i++)
		{
			if(i >= this.items.Length)
			{
				break;
			}
			
			// Each line is read as "name,score". The number shown is the overall position, e.g.
			// page 2 with line index 3 shows 24.
			string[] data = response[i].Split(',');
			
			string name = data[0].ToUpper();

			this.items[i].playerName.text = string.Format(this.nameFormat, this.currentPage * 10 + i+1, name);
			this.items[i].score.text = string.Format(this.scoreFormat, data[1]);
			this.items[i].playerName.gameObject.SetActive(true);
		}
		
		for(int i=response.Length; i < this.items.Length; i++)
		{
			this.items[i].playerName.text = string.Empty;
			this.items[i].score.text = string.Empty;
		}
		
		// An empty page is reported through the error handler with the current id, so its id check
		// passes. Fewer than ten lines means this is the last page, so the next button is hidden.
		if(response.Length == 0)
		{
			this.OnGlobalLeaderboardError("No players in leaderboard.", this.currentRequest);
		}
		else if(response.Length < 10) 
		{
			this.nextPageButton.gameObject.SetActive(false);
		}
	}

	void OnGlobalLeaderboardError(string error, Guid requestId)
	{
		if (requestId != this.currentRequest) {
			return;
		}

		this.leadersCanvas.alpha = 1;
		this.loadingImage.SetActive(false);
		
		for(int i=0; i < this.items.Length; i++)
		{
			this.items[i].playerName.text = i == 0 ? Localization.LEADERBOARD_FAILED : string.Empty;
			this.items[i].score.text = string.Empty;
		}
		
		Logger.LogError(error, this);
	}

	void OnGetCurrentRankCallback(int position, Guid requestId)
	{
		if (this.currentRequest != requestId) {
			return;
		}

		this.currentLeaderboardPosition = position;
		
		// The position is zero-based and shown one-based; a negative position is shown as an
		// error.
		if(position >= 0)
		{
			this.currentRank.text = string.Format(Localization.RANK, position +1); 
		}
		else
		{
			this.currentRank.text = string.Format(Localization.RANK, Localization.ERROR); 
		}
	}

	void OnGetCurrentRankError(string error, Guid requestId)
	{
		if (this.currentRequest != requestId) {
			return;
		}
		
		this.currentRank.text = string.Format(Localization.RANK, Localization.ERROR); 
	}
}
