/*
 * Fills a Text with the string for its key, with an optional case change, then applies the same
 * font and size rules as LocalizedFont. It reruns on enable and on each language change, because
 * Awake subscribes OnEnable to the event.
 */
using UnityEngine;
using UnityEngine.UI;

	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour 
	{
		public Localization.Keys localizationKey;

		public enum TextOperation
		{
			None,
			ToUpper,
			ToLower
		}

		[System.Serializable]
		public struct FontSizeOverride
		{
			public Localization.Languages language;
			public int size;
		}

		public TextOperation textOperation = TextOperation.None;

		public FontSizeOverride[] sizeOverrrides;

		private Text text;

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

		void OnEnable()
		{
			string result = Localization.GetString(localizationKey);
			// A missing key already throws inside GetString, so only an empty value from the file
			// reaches this warning, which leaves text, font and size as they were.
			if (string.IsNullOrEmpty(result))
			{
				Debug.LogWarning("Null localization key", this);
				return;
			}

			switch (textOperation)
			{
				// ToLower and ToUpper without arguments follow the current culture.
				case TextOperation.ToLower: result = result.ToLower(); break;
				case TextOperation.ToUpper: result = result.ToUpper(); break;
			}
			text.text = result;
			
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
