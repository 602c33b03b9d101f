using UnityEngine;

namespace GalnevexCommon
{
	// The resource patch's server kind, cast from the version check reply; no member is named in code.
	public enum eServerType
	{
	}

	public static class GalnevexServerLanguageCode
	{
		// Takes (int)Application.systemLanguage; the game's five languages, else English.
		public static string ConvertToLanguageCode(int language)
		{
			switch ((SystemLanguage)language)
			{
			case SystemLanguage.Spanish: return "es";
			case SystemLanguage.Korean: return "ko";
			case SystemLanguage.German: return "de";
			case SystemLanguage.French: return "fr";
			}
			return "en";
		}
	}

	/// <summary>
	/// Stands in for the maker's table cipher, which is not rebuilt: the tables ship as plain XML,
	/// so the bytes come back as they are.
	/// </summary>
	public static class Galnevex_Xts
	{
		public static byte[] Decrypt(byte[] data)
		{
			return data;
		}
	}
}
