/*
 * Gives a frame delta that ignores Time.timeScale, and Update must run once per frame to refresh
 * it.
 */
using UnityEngine;

public static class tk2dUITime 
{
    public static float deltaTime
    {
        get { return _deltaTime; }
    }
    
    public static void Init()
    {
        lastRealTime = Time.realtimeSinceStartup;
        _deltaTime = Time.maximumDeltaTime; // just a starting value - will be corrected
    }
    
    public static void Update()
    {
        float currentRealTime = Time.realtimeSinceStartup;
        // With a near-zero scale, real elapsed time is used instead, capped at 1/15 s.
        if (Time.timeScale < 0.001f) // paused
        {
            _deltaTime = Mathf.Min(1.0f / 15.0f, (float)(currentRealTime - lastRealTime));
        }
        else 
        {
            // For example, 0.008 s at scale 0.5 gives 0.016 s of unscaled time.
            _deltaTime = Time.deltaTime / Time.timeScale;
        }
        lastRealTime = currentRealTime;
    }
    
    static double lastRealTime;
    static float _deltaTime = 1.0f / 60.0f;
}
