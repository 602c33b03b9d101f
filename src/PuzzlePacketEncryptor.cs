using System;
using System.Text;

/// <summary>
/// The game server packet encoding, shared with the server stand-in: base64 of the UTF-8 text.
/// </summary>
public static class PuzzlePacketEncryptor
{
	public static string Encrypt(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	public static string Decrypt(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(text));
	}
}
