using UnityEngine;

namespace DorveRo.HockeyApp
{
    /// <summary>
    /// Sets up the crash and trace reporter once per run: the first call puts one HockeyApp
    /// component on its own persistent object, later calls find it and leave it.
    /// </summary>
    public static class HockeyAppSettings
    {
        public static void CreateHockeyAppInterface()
        {
            if (Object.FindObjectOfType<HockeyApp>() != null)
            {
                return;
            }
            GameObject holder = new GameObject("HockeyApp");
            Object.DontDestroyOnLoad(holder);
            holder.AddComponent<HockeyApp>();
        }
    }
}
