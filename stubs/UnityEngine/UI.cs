// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): the widgets are plain
// components holding their state; nothing is drawn. Also the Unity Ads stand-in
// (UnityEngine.Advertisements: always supported and ready, a shown ad finishes at once) and the empty
// UnityEngine.SocialPlatforms.Impl namespace that a using names, and UnityEngine.Events' UnityEvent for a
// button's onClick.
using System;

namespace UnityEngine.Events
{
    /// <summary>
    /// Widgets keep their state in plain properties that callers set and read; a UnityEvent runs
    /// its added listeners on Invoke, and enabling an EventSystem makes it the current one.
    /// </summary>
    public class UnityEvent
    {
        Action listeners;

        public void AddListener(Action call) { listeners += call; }

        public void Invoke()
        {
            if (listeners != null)
                listeners();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>Takes the alpha at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Writes the alpha into color, unlike Unity, which fades the CanvasRenderer's alpha
            // and leaves color unchanged.
            Color c = color;
            c.a = alpha;
            color = c;
        }
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = string.Empty;
        [field: SerializeField] public Font font { get; set; }
        [field: SerializeField] public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        /// <summary>
        /// Looks up an Image on the same object, unlike Unity, where image is the Selectable's
        /// assigned target graphic.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }

    public class Toggle : Selectable { }

    public class InputField : Selectable
    {
        [field: SerializeField] public string text { get; set; } = string.Empty;
    }

    public class LayoutElement : MonoBehaviour
    {
        [field: SerializeField] public float preferredWidth { get; set; }
        [field: SerializeField] public float preferredHeight { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [field: SerializeField] public Vector2 referenceResolution { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>While disabled, the player's clicks are refused, as the engine takes no UI input then.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool IsReady(string zoneId = null) { return true; }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            Debug.Log("Unity Ads: showing an ad");
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespacePlaceholder { }
}
