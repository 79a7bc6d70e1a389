/*
 * Key-value storage contract shaped like Unity PlayerPrefs, so callers can read, write, delete and
 * flush stored values through an interface.
 */
using UnityEngine;

namespace DorveRo.DI.Utils
{
    public interface IPlayerPrefsAdapter
    {
        bool KeyExists(string key);
        int GetInt(string key);
        float GetFloat(string key);
        string GetString(string key);

        void SetInt(string key, int value);
        void SetFloat(string key, float value);
        void SetString(string key, string value);
        void SetLong(string key, long value);

        void DeleteKey(string key);
        void DeleteAll();
        void Save();
    }
}
