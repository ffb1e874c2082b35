/*
 * Swaps a Text's font and size for the current language, reapplying on enable and on every
 * language change, since Awake subscribes OnEnable to the event; the text itself is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
	public class LocalizedFont : MonoBehaviour 
	{
		private Text text;
		public LocalizedText.FontSizeOverride[] sizeOverrrides;

		private Font originalFont;
		private int originalSize;

		void Awake()
		{			
			Localization.OnLanguageChanged += OnEnable;
			text = GetComponent<Text>();
			originalFont = text.font;
			originalSize = text.fontSize;
		}

		void OnDestroy()
		{
			Localization.OnLanguageChanged -= OnEnable;
		}

		/// <summary>
		/// Always starts from the font and size captured in Awake, so repeated switches never
		/// compound; the first size override for the language wins, otherwise the original size
		/// returns.
		/// </summary>
		void OnEnable()
		{
			text.font = LocalizationSetter.GetReplacementFont(originalFont);

			for (int sizeIndex = 0; sizeIndex < sizeOverrrides.Length; sizeIndex++)
			{
				if (sizeOverrrides[sizeIndex].language == Localization.currentLanguage)
				{
					text.fontSize = sizeOverrrides[sizeIndex].size;
					return;
				}
			}

			text.fontSize = originalSize;
		}
	}
