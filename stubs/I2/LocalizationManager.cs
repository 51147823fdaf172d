// Stand-in for I2 Localization (namespace I2.Loc): LocalizationManager and the [LocalizationTermPopup]
// attribute. No translation asset is loaded, so a term's text is the term itself; when parameters
// are applied, each {[NAME]} in it is filled from LocalizationParameters.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public delegate void OnLocalizeCallback();

		public static event OnLocalizeCallback OnLocalizeEvent;

		private static readonly Regex parameterPattern = new Regex(@"\{\[(.*?)\]\}");

		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation;
			TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
			return translation;
		}

		public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			Translation = Term;
			if (string.IsNullOrEmpty(Term))
			{
				return false;
			}
			if (applyParameters)
			{
				ApplyLocalizationParams(ref Translation);
			}
			return true;
		}

		// Replaces each {[NAME]} whose NAME LocalizationParameters knows; others are left as they are.
		public static void ApplyLocalizationParams(ref string translation)
		{
			if (string.IsNullOrEmpty(translation))
			{
				return;
			}
			translation = parameterPattern.Replace(translation, match => LocalizationParameters.GetParameterValue(match.Groups[1].Value) ?? match.Value);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizationTermPopupAttribute : Attribute
	{
		public LocalizationTermPopupAttribute(string filter = null)
		{
		}
	}
}
