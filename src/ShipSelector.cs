/*
 * A horizontal ship carousel for the menus. Dragging pushes the row sideways. On release it snaps
 * to the child nearest world x = 0, which becomes the selected ship, is saved to player data and
 * is scaled up. SetInfo refreshes lock icons, price labels and ship tint from the unlocked list
 * and store purchases. It runs on Awake, once more after the store initializes, and whenever a
 * menu that shows the ships opens. UnlockShip spends in-game currency, or starts an in-app
 * purchase when the player has too little. The static selectedShip is a child index and holds -1
 * while a drag is in progress.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShipSelector : MonoBehaviour,IDragHandler, IBeginDragHandler, IEndDragHandler {
	public float shipRadius = 2;
	public float smoothSpeed = 10;
	public float scrollSpeed = 1;
	public float minMaxScroll;
	private Dictionary<int, Color> defaultShipColors = new Dictionary<int, Color>();
	public static int selectedShip = 0;
	public Camera noBloomCamera;
	public Image[] lockIcons;
	public Text[] unlockText;
	private float xDrag;
	private Transform mTransform;
	public void Awake(){
		mTransform = transform;
		Game.Subscribe(Game.MessageType.ShowMenu,OnShowMenu);
		SetInfo();
		selectedShip = Game.playerData.selectedShip;
		// With a saved selection other than -1, this only applies the selected and unselected
		// scales; it does not re-pick a ship.
		OnEndDrag(null);
        ThreadedDelegate.ExecuteUpdateLoop(()=>{
            // The delegate returns true until the store reports initialized, then refreshes the
            // labels once with prices and returns false.
            if(!SoomlaStore.Initialized) return true;
            SetInfo();
            return false;
        });
	}
    /// <summary>
    /// Slot i in lockIcons and unlockText stands for ship id i + 1 and for child i + 1, so child 0
    /// has no slot here.
    /// </summary>
    public void SetInfo(){

		VirtualGood[] items = new WonkyShipStoreAssets().GetGoods();
		PlayerGameData playerData = Game.playerData;
		List<int> unlockedShips = playerData.unlockedShips;

		if(SoomlaStore.Initialized){
			foreach(KeyValuePair<string,int> pair in Game.ShipItems){
				// Ship ids bought through the store are added to the player's unlocked list, so
				// purchases count as unlocks below.
				if(Game.HasPurchasedItem(pair.Key)){
					unlockedShips.Add(pair.Value);
				}
			}
		}
		Dictionary<int, int> playCount = playerData.shipPlayCount;
		for(int i = 0;i < unlockText.Length; i++){
			if(unlockedShips.Contains(i + 1)){
				// An unlocked ship that has been played hides its label; one never played shows
				// the new-ship subtext with the label's first child hidden.
				if(playCount.ContainsKey(i + 1) && playCount[i + 1] > 0){
					unlockText[i].gameObject.SetActive(false);
				}else{
					unlockText[i].text = Localization.NEW_SHIP_SUBTEXT;
					unlockText[i].transform.GetChild(0).gameObject.SetActive(false);
				}
				lockIcons[i].enabled = false;
				MeshRenderer renderer = mTransform.GetChild(i + 1).GetComponentInChildren<MeshRenderer>();
				if(renderer && renderer.material.HasProperty("_Color")){
					// The material colour is cached the first time a slot is seen, so a ship
					// tinted as locked can get its real colour back once unlocked.
					if(!defaultShipColors.ContainsKey(i)){
						defaultShipColors.Add(i,renderer.material.color);
					}
					renderer.material.color = defaultShipColors[i];
				}
				lockIcons[i].color = Color.white;
				unlockText[i].color = Color.white;
			}else{
				unlockText[i].transform.GetChild(0).gameObject.SetActive(true);
				unlockText[i].gameObject.SetActive(true);
				lockIcons[i].enabled = true;
				string itemID = string.Empty;
				switch(i + 1){
					case 1:
					{
						itemID = "com.torlanex.wonkyship.ship01";
					}
					break;
					case 2:
					{
						itemID = "com.torlanex.wonkyship.ship02";
					}
					break;
					case 3:
					{
						itemID = "com.torlanex.wonkyship.ship03";
					}
					break;
					case 4:
					{
						itemID = "com.torlanex.wonkyship.ship04";
					}
					break;
					case 5:
					{
						itemID = "com.torlanex.wonkyship.ship05";
					}
					break;
					case 6:
					{
						itemID = "com.torlanex.wonkyship.ship06";
					}
					break;
				}
				Text unlockGUIText = unlockText[i];
				int cost = Game.Instance.shipUnlockPoints[i + 1];
				string playerCurrencyColour = "white";
				string IAPCurrencyColor = "grey";
				// Whichever way the player can pay is drawn white. For example, with cost 500 and
				// currency 300, the coin price turns grey and the store price white.
				if(cost > playerData.currency){
					playerCurrencyColour = "grey";
					IAPCurrencyColor = "white";
				}
				if(SoomlaStore.Initialized){
					unlockGUIText.text = string.Format("{0}\n{1}",string.Format("{0:n0}",cost).UIColorString(playerCurrencyColour),Game.GetItemCost(itemID).UIColorString(IAPCurrencyColor));
				}
				MeshRenderer lockedRenderer = mTransform.GetChild(i + 1).GetComponentInChildren<MeshRenderer>();
				if(lockedRenderer && lockedRenderer.material.HasProperty("_Color")){
					if(!defaultShipColors.ContainsKey(i)){
						defaultShipColors.Add(i,lockedRenderer.material.color);
					}
					lockedRenderer.material.color = new Color(1,1,1,0.25f);
				}
				lockIcons[i].color = new Color(0.5f,0.5f,0.5f,0.75f);
			}
		}
    }

	public void Update(){
		if(Game.State == Game.GameState.Running) return;
		// The drag velocity eases toward zero each frame, so the row keeps gliding for a moment
		// after the finger lifts.
		xDrag = Mathf.Lerp(xDrag,0,Time.deltaTime * smoothSpeed);
		mTransform.localPosition += new Vector3(xDrag * Time.deltaTime * scrollSpeed,0);

		if(selectedShip > -1){
			Transform t = mTransform.GetChild(selectedShip);
			Vector3 p = -t.localPosition;
			p.y = 0;
			// Moves the row toward the negative of the selected child's local x, which brings that
			// child to the centre.
			mTransform.localPosition = Vector3.Lerp(mTransform.position,p,Time.deltaTime * smoothSpeed);
		}
	}

	public void OnDrag(PointerEventData eventData) {	
		if(Game.State != Game.GameState.MainMenu) return;
		if(MenuManager.Instance.CurrentMenu != MenuManager.Menus.Main) return;
		xDrag = eventData.delta.x;
		// Clearing the selection stops Update from pulling the row back while the user drags.
		selectedShip = -1;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if(Game.State != Game.GameState.MainMenu) return;
		if(MenuManager.Instance.CurrentMenu != MenuManager.Menus.Main) return;
		selectedShip = -1;
	}

	public void OnEndDrag (PointerEventData eventData) {
		if(selectedShip == -1){
			// Picks the child closest to x = 0. For example, children at world x -3, 0.5 and 4
			// give index 1.
			float minimum = 999999;
			for(int i = 0;i < mTransform.childCount;i++){
				float distance = Mathf.Abs(mTransform.GetChild(i).position.x);
				if(distance < minimum){
					minimum = distance;
					selectedShip = i;
				}
			}
			PlayerGameData playerData = Game.playerData;
			playerData.selectedShip = selectedShip;
			Game.playerData = playerData;
		}
		for(int i = 0;i < mTransform.childCount;i++){
			// Tweens already running are killed first, so a new scale tween does not fight an
			// older one.
			DOTween.Kill(mTransform.GetChild(i),false);
			mTransform.GetChild(i).DOScale(i == selectedShip ? 1.25f : 0.8f, 0.5f).SetEase(Ease.OutBack);
		}
	}

	public void OnShowMenu(Game.GameMessage msg){
		// Ships are shown only behind the leaderboard, main and credits menus; the no-bloom camera
		// is used only on the main menu.
		bool unpaused = msg.message is Menu_Leaderboard || msg.message is Menu_Main || msg.message is Menu_Credits;

		for(int i = 0;i < mTransform.childCount;i++){
			Transform t = mTransform.GetChild(i);
			t.gameObject.SetActive(unpaused);
			if(unpaused){
				DOTween.Kill(t,false);
				t.DOScale(i == selectedShip ? 1.25f : 0.8f, 0.5f).SetEase(Ease.OutBack);
			}
		}
		if(unpaused){
			SetInfo();
		}
		noBloomCamera.enabled = msg.message is Menu_Main;
	}

	public void OnJoinedRoom () {
		for(int i = 0;i < mTransform.childCount;i++){
			mTransform.GetChild(i).gameObject.SetActive(false);
		}
		PlayerGameData playerData = Game.playerData;
		if(selectedShip == -1) OnEndDrag(null);
		// Steps down to the nearest unlocked index and stops at 0. For example, selection 4 with
		// unlocked {2} goes 4, 3, 2.
		while(!playerData.unlockedShips.Contains(selectedShip) && selectedShip > 0 && selectedShip < mTransform.childCount){
			selectedShip--;
		}
		playerData.selectedShip = selectedShip;
		Game.playerData = playerData;
	}

	public void UnlockShip(int id){
		// Ids already unlocked are ignored, so currency is never charged twice for the same ship.
		if(Game.playerData.unlockedShips.Contains(id)) return;
		int score = Game.playerData.currency;
		int cost = Game.Instance.shipUnlockPoints[id];
		string itemId = string.Empty;
		switch(id){
			case 1:
			{
				itemId = "com.torlanex.wonkyship.ship01";
			}
			break;
			case 2:
			{
				itemId = "com.torlanex.wonkyship.ship02";
			}
			break;
			case 3:
			{
				itemId = "com.torlanex.wonkyship.ship03";
			}
			break;
			case 4:
			{
				itemId = "com.torlanex.wonkyship.ship04";
			}
			break;
			case 5:
			{
				itemId = "com.torlanex.wonkyship.ship05";
			}
			break;
			case 6:
			{
				itemId = "com.torlanex.wonkyship.ship06";
			}
			break;
		}
		// Enough currency unlocks the ship at once. Otherwise a store purchase starts, and the
		// ship is unlocked only if the purchase callback reports it complete.
		if(score >= cost){
			PlayerGameData playerData = Game.playerData;
			playerData.currency -= cost;
			playerData.unlockedShips.Add(id);
			Game.playerData = playerData;
			Menu_NewShipMenu.unlockedShips = new List<int>(new int[]{id});
			Game.GiveItem(itemId);
			MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
			MenuManager.Instance.UpdateCurrency();
			UniversalAnalytics.LogEvent("Gameplay","Ship Unlocked","Ship " + id,id);
		}else{
			Game.InitializePurchase(itemId,(bool complete, string item) => {
                if(complete){
                    PlayerGameData newPlayerData = Game.playerData;
                    newPlayerData.unlockedShips.Add(id);
                    Game.playerData = newPlayerData;
                    Menu_NewShipMenu.unlockedShips = new List<int>(new int[]{id});
                    MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
                    UniversalAnalytics.LogEvent("Gameplay","Ship Purchased","Ship " + id,id);
                }
			});
		}
	}
}
