/*
 * Static helpers over PlayerPrefs. Each getter returns its default when the key is absent. Bools
 * are stored as ints 1 and 0, and longs as decimal strings because PlayerPrefs has no long type.
 * Writes are not flushed to disk until Sync or ClearAllData calls Save.
 */
using UnityEngine;

/**
 * Abstraction of PlayerPrefs, for improved painlessness
 */

public class PersistantStore
{
	public static void ClearAllData()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	public static void ClearKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
	
	public static void Sync()
	{
		PlayerPrefs.Save();
	}
	
	public static void SaveFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}
	
	public static void SaveAdditiveInt(string key, int value)
	{
		// Read-modify-write: a missing key counts as 0, so stored 5 plus 3 saves 8; the int sum
		// wraps on overflow under C#'s default unchecked arithmetic.
		int currentInt = PersistantStore.GetInt(key, 0);
		PersistantStore.SaveInt(key, currentInt + value);
	}
	
	public static void SaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
	
	public static void SaveBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
	
	public static void SaveString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
	
	public static void SaveLong(string key, long value)
	{
		string stringValue = value.ToString();
		PersistantStore.SaveString(key, stringValue);
	}
	
	public static long GetLong(string key, long defaultValue = 0)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Throws if the stored text is not a valid long, for example when the key holds a
			// value not written by SaveLong.
			return long.Parse(PlayerPrefs.GetString(key));
		}
		else
		{
			return defaultValue;
		}
	}
	
	public static float GetFloat(string key, float defaultValue = 0.0f)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetFloat(key);
		}
		else
		{
			return defaultValue;
		}
	}
	
	public static int GetInt(string key, int defaultValue = 0)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetInt(key);
		}
		else
		{
			return defaultValue;
		}
	}
	
	public static bool GetBool(string key, bool defaultValue = false)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Any stored int other than 1 reads as false.
			return PlayerPrefs.GetInt(key) == 1 ? true : false;
		}
		else
		{
			return defaultValue;
		}
	}
	
	public static string GetString(string key, string defaultValue = "")
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetString(key);
		}
		else
		{
			return defaultValue;
		}
	}
}
