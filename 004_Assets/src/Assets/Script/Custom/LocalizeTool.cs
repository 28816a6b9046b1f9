/*
 * Converts hyphenated language tag strings to and from XmlLanguageTag values, whose names use
 * underscores.
 */
using CalraRio;
using UnityEngine;

public static class XmlLanguageHelper
{
	public static bool TryParseToXmlLanguageTag(this string tagstring, out XmlLanguageTag tag) {
		tag = XmlLanguageTag.en_us;
		// For example, "en-US" becomes "en_us", which matches the member name.
		tagstring = tagstring.ToLower().Replace('-', '_');
		return System.Enum.TryParse(tagstring, out tag);
	}

	public static string ToXmlLanguageTagString(this XmlLanguageTag tag) {
		return tag.ToString().Replace('_', '-');
	}
}
