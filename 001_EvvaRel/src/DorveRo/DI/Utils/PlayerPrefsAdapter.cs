/*
 * Passes each IPlayerPrefsAdapter call straight to Unity's PlayerPrefs. Long values, which
 * PlayerPrefs has no type for, are stored as decimal strings.
 */
using UnityEngine;

namespace DorveRo.DI.Utils {
    public class PlayerPrefsAdapter : IPlayerPrefsAdapter {
        public PlayerPrefsAdapter() {
        }

        public bool KeyExists(string key) {
            return PlayerPrefs.HasKey(key);
        }

        public int GetInt(string key) {
            return PlayerPrefs.GetInt(key);
        }

        public float GetFloat(string key) {
            return PlayerPrefs.GetFloat(key);
        }

        public string GetString(string key) {
            return PlayerPrefs.GetString(key);
        }

        /// <summary>
        /// A missing key reads the default "0" and yields 0. A stored string that is not a valid
        /// long, such as one written with SetString, makes long.Parse throw.
        /// </summary>
        public long GetLong(string key) {
            return long.Parse(PlayerPrefs.GetString(key, "0"));
        }

        public void SetInt(string key, int value) {
            PlayerPrefs.SetInt(key, value);
        }

        public void SetFloat(string key, float value) {
            PlayerPrefs.SetFloat(key, value);
        }

        public void SetString(string key, string value) {
            PlayerPrefs.SetString(key, value);
        }

        /// <summary>
        /// For example, 1234567890123 is stored as the string "1234567890123", which GetLong parses
        /// back.
        /// </summary>
        public void SetLong(string key, long value) {
            PlayerPrefs.SetString(key, value.ToString());
        }

        public void DeleteKey(string key) {
            PlayerPrefs.DeleteKey(key);
        }

        public void DeleteAll() {
            PlayerPrefs.DeleteAll();
        }

        public void Save() {
            PlayerPrefs.Save();
        }
    }
}
