/*
 * Base class for UI panels, which are shown and hidden by driving a CanvasGroup (added on Awake if
 * missing) instead of deactivating the object. Show and Hide each set alpha, raycast blocking and
 * interactability together, update isMenuEnabled, fire the matching callback, move the whole
 * hierarchy onto the "UI" or "UI_Disabled" layer and broadcast a ShowMenu or HideMenu game message
 * carrying the menu. The scene's EventSystem is found lazily and cached statically.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Menu : MonoBehaviour 
{
	private static UnityEngine.EventSystems.EventSystem mEventSystem;
	public static UnityEngine.EventSystems.EventSystem eventSystem
	{
		get
		{
			// The scene is searched only while the cache is null, so if no EventSystem exists the
			// search repeats on every access.
			if(mEventSystem == null)
				mEventSystem = FindObjectOfType(typeof(UnityEngine.EventSystems.EventSystem)) as UnityEngine.EventSystems.EventSystem;

			return mEventSystem;
		}
	}

    public static int inActiveLayer { get; private set; }
    public static int activeLayer { get; private set; }
    protected bool isMenuEnabled { get; private set; }

    private CanvasGroup group;
    public Action<Menu> OnMenuEnabled = (a)=>{};
    public Action<Menu> OnMenuDisabled = (a)=>{};
    protected virtual void Awake()
    {
        // Every Menu's Awake writes these statics with the same results; NameToLayer gives -1 if
        // the layer is not defined.
        inActiveLayer = LayerMask.NameToLayer("UI_Disabled");
        activeLayer = LayerMask.NameToLayer("UI");
        group = GetComponent<CanvasGroup>( );

        if(!group)
            group = gameObject.AddComponent<CanvasGroup>();
    }

    public virtual void Show( )
    {
		// Show or Hide can arrive before Awake has run, for example on an inactive object, so the
		// CanvasGroup is set up here first.
		if(!group)
			Awake();

        // Hide never deactivates the object, so a hidden menu stays active but invisible and
        // non-interactive.
        if(!gameObject.activeSelf)
            gameObject.SetActive(true);

        group.alpha = 1f;
        group.blocksRaycasts = true;
        group.interactable = true;
        isMenuEnabled = true;
        OnMenuEnabled(this);
        gameObject.SetLayersRecursively(activeLayer);
        Game.BroadcastMessage( new Game.GameMessage( Game.MessageType.ShowMenu ){ message = this });
    }

    public virtual void Hide()
    {
		if(!group)
			Awake();

        group.alpha = 0f;
        group.blocksRaycasts = false;
        group.interactable = false;
        isMenuEnabled = false;
        OnMenuDisabled(this);
        gameObject.SetLayersRecursively(inActiveLayer);
        Game.BroadcastMessage( new Game.GameMessage( Game.MessageType.HideMenu ){ message = this });
    }
}
