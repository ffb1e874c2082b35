/*
 * Chooses the startup language by matching the device's system language against an inspector
 * table, loads it through Localization, and keeps a static reference so GetReplacementFont can
 * serve per-language fonts to the localized text components. Until this component's Awake has run,
 * that method returns the font it was given.
 */
using UnityEngine;
using System;

public class LocalizationSetter : MonoBehaviour
{
	static LocalizationSetter mInstance;

	[Serializable]
	public struct LanguageAssignments
	{
		public string comment;
		public SystemLanguage[] systemLanguages;
		public Localization.Languages assignedLanguage;
	}

	[Serializable]
	public struct FontReplacement
	{
		public Localization.Languages language;
		public Font font;
	}

	public Localization.Languages language = Localization.Languages.English;

	public LanguageAssignments[] languageAssignments;
	public FontReplacement[] fontReplacements;

	void Awake()
	{
		mInstance = this;

		DetermineLanguage();

		SetLanguage(language);
	}

	private void DetermineLanguage()
	{
		SystemLanguage systemLanguage = Application.systemLanguage;

		Logger.Log(string.Format("Set system language: {0}", systemLanguage));

		// The break leaves only the inner loop, so a later assignment listing the same system
		// language overrides an earlier one; with no match the inspector value stays.
		for (int assignmentIndex = 0; assignmentIndex < languageAssignments.Length; assignmentIndex++)
		{
			for (int lIndex = 0; lIndex < languageAssignments[assignmentIndex].systemLanguages.Length; lIndex++)
			{
				if (languageAssignments[assignmentIndex].systemLanguages[lIndex] == systemLanguage)
				{
					Logger.Log(string.Format("Setting language override: {0}", languageAssignments[assignmentIndex].assignedLanguage));
					language = languageAssignments[assignmentIndex].assignedLanguage;
					break;
				}
			}
		}
	}

	public void SetLanguage(Localization.Languages language)
	{
		this.language = language;
		Localization.InitializeLanguage(language);
	}

	public void SetNextLanguage()
	{
		Array languages = Enum.GetValues(typeof(Localization.Languages));

		int startingLanguage = (int)Localization.Languages.English;
		int endingLanguage = 0;
		foreach (int lang in languages)
		{
			if (lang == (int)language)
				startingLanguage = lang;

			endingLanguage = lang;
		}

		// Enum.GetValues returns values in ascending order, so endingLanguage is the largest:
		// Spanish (9) steps to 10, and TraditionalChinese (10) wraps to English (0).
		if (startingLanguage + 1 > endingLanguage)
		{
			startingLanguage = (int)Localization.Languages.English;
		}
		else
		{
			startingLanguage++;
		}

		SetLanguage((Localization.Languages)startingLanguage);
	}

    public static Font GetReplacementFont(Font originalFont)
    {
        if (mInstance == null) return originalFont;

        // Syncs with Localization.currentLanguage so a language loaded through Localization
        // directly still gets its font; the first matching replacement wins.
        mInstance.language = Localization.currentLanguage;

        for (int fIndex = 0; fIndex < mInstance.fontReplacements.Length; fIndex++)
        {
            if (mInstance.fontReplacements[fIndex].language == mInstance.language)
                return mInstance.fontReplacements[fIndex].font;
        }

        return originalFont;
    }

}
