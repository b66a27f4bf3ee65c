/*
 * Keeps one encrypted string per PlayerPrefs key, with entries joined by '|'. AddLog decrypts,
 * appends and re-encrypts, and restarts the log with the new text if decryption throws. GetLog
 * returns null for a missing or undecryptable key and deletes the latter.
 */
using UnityEngine;

public class GameLog
{
	public static void AddLog(string key, string text)
	{
		if (PlayerPrefs.HasKey(key))
		{
			try
			{
				PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt(GameSecurity.StringCipher.Decrypt(PlayerPrefs.GetString(key))+'|'+text));
			}
			catch
			{
				PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt(text));
			}
		}
		else
		{
			PlayerPrefs.SetString(key, GameSecurity.StringCipher.Encrypt(text));
		}
	}

	public static string GetLog(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			try
			{
				return GameSecurity.StringCipher.Decrypt(PlayerPrefs.GetString(key));
			}
			catch
			{
				//clear log
				PlayerPrefs.DeleteKey(key);
			}
		}
		return null;
	}

	public static void ClearLog(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.DeleteKey(key);
		}
	}
}
