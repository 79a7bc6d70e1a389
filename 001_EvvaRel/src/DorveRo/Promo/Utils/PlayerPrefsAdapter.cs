using DorveRo.Promo.Factories;
using UnityEngine;

namespace DorveRo.Promo.Utils
{
/// <summary>
/// Thin wrapper over Unity PlayerPrefs behind an interface, so promo code can be given a different
/// preference store in its place.
/// </summary>
public class PlayerPrefsAdapter:IPlayerPrefsAdapter
{
    public PlayerPrefsAdapter()
    {
    }

	/// <summary>
	/// Determines whether the preference exists by the specified key.
	/// </summary>
    public bool KeyExists(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

	/// <summary>
	/// Gets the preference by key.
	/// </summary>
    public int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

	/// <summary>
	/// Gets the preference as float.
	/// </summary>
    public float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

	/// <summary>
	/// Gets the preference as string.
	/// </summary>
    public string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

	/// <summary>
	/// Sets the preference (as int) by key.
	/// </summary>
	/// <param name="key">Key to specify object.</param>
	/// <param name="value">Value to be set to target key.</param>
    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

	/// <summary>
	/// Set object as float by key.
	/// </summary>
	/// <param name="key">Key to specify object.</param>
	/// <param name="value">Value to be set to target key.</param>
    public void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

	/// <summary>
	/// Set object as string by key.
	/// </summary>
	/// <param name="key">Key to specify object.</param>
	/// <param name="value">Value to be set to target key.</param>
    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

	/// <summary>
	/// Remove key in PlayerPrefs store
	/// </summary>
    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

	/// <summary>
	/// Deletes all keys.
	/// </summary>
    public void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Writes pending preference changes to disk now instead of waiting for the application to
    /// quit.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.Save();
    }
}
}
