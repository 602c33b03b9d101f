/// <summary>
/// The push server's packet encoding: the same plain encoding as the game server's.
/// </summary>
public static class TS_APIEncryptor
{
	public static string Encrypt(string text)
	{
		return PuzzlePacketEncryptor.Encrypt(text);
	}

	public static string Decrypt(string text)
	{
		return PuzzlePacketEncryptor.Decrypt(text);
	}
}
