using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The client's settings, read from "name=value" lines of a Resources text asset (config-defaults
/// unless another file was made the preferred one). SetString overrides a value for this run, or
/// across runs when persisted in PlayerPrefs; Reset drops the override. Reading an unknown name
/// throws KeyNotFoundException.
/// </summary>
public static class Config
{
	private const string kDefaultFile = "config-defaults";
	private const string kPreferredFileKey = "config_file";
	private const string kPersistedPrefix = "config.";

	private static Dictionary<string, string> sFileValues;
	private static readonly Dictionary<string, string> sOverrides = new Dictionary<string, string>();

	private static Dictionary<string, string> FileValues
	{
		get
		{
			if (sFileValues == null)
			{
				SetConfigValuesFromFile(PlayerPrefs.GetString(kPreferredFileKey, kDefaultFile));
			}
			return sFileValues;
		}
	}

	/// <summary>
	/// The file read at the next start.
	/// </summary>
	public static void SetPreferredConfigFile(string fileName)
	{
		PlayerPrefs.SetString(kPreferredFileKey, fileName);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Replaces the file values with those of the named Resources text asset; lines without '=' are
	/// skipped.
	/// </summary>
	public static void SetConfigValuesFromFile(string fileName)
	{
		sFileValues = new Dictionary<string, string>();
		TextAsset file = Resources.Load(fileName) as TextAsset;
		foreach (string line in file.text.Split('\n'))
		{
			int separator = line.IndexOf('=');
			if (separator > 0)
			{
				sFileValues[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
		}
	}

	public static string GetString(string name)
	{
		string value;
		if (sOverrides.TryGetValue(name, out value))
		{
			return value;
		}
		if (PlayerPrefs.HasKey(kPersistedPrefix + name))
		{
			return PlayerPrefs.GetString(kPersistedPrefix + name);
		}
		return FileValues[name];
	}

	public static bool GetBool(string name)
	{
		return bool.Parse(GetString(name));
	}

	public static bool GetBool(string name, bool defaultValue)
	{
		return HasKey(name) ? GetBool(name) : defaultValue;
	}

	public static bool HasKey(string name)
	{
		return sOverrides.ContainsKey(name) || PlayerPrefs.HasKey(kPersistedPrefix + name) || FileValues.ContainsKey(name);
	}

	public static void SetString(string name, string value)
	{
		SetString(name, value, false);
	}

	/// <summary>
	/// A persisted value is kept in PlayerPrefs and still holds after a restart.
	/// </summary>
	public static void SetString(string name, string value, bool persist)
	{
		sOverrides[name] = value;
		if (persist)
		{
			PlayerPrefs.SetString(kPersistedPrefix + name, value);
			PlayerPrefs.Save();
		}
	}

	public static void SetBool(string name, bool value)
	{
		SetString(name, value ? "true" : "false");
	}

	/// <summary>
	/// Back to the file value, dropping the run-time and the persisted override.
	/// </summary>
	public static void Reset(string name)
	{
		sOverrides.Remove(name);
		PlayerPrefs.DeleteKey(kPersistedPrefix + name);
	}

	/// <summary>
	/// A new list each call, so callers may Reset while going through it.
	/// </summary>
	public static IEnumerable<string> GetAllValueNames()
	{
		List<string> names = new List<string>(FileValues.Keys);
		foreach (string name in sOverrides.Keys)
		{
			if (!names.Contains(name))
			{
				names.Add(name);
			}
		}
		return names;
	}
}
