/*
 * Starts the view loader for a game while, when needed, fetching its launch data in parallel. The
 * shared launchReady flag joins the two asynchronous events: the data arriving and the base loader
 * signalling that it is ready. Whichever happens first sets the flag, and whichever happens second
 * calls readyToLoadCallback with the game name and state.
 */
using UnityEngine;

public class GameLoader : ViewLoader {

    public void StartLoader(string gameName, object gameState = null, bool gameStateRequired = true, System.Action completionCallback = null, System.Action<string, object> readyToLoadCallback = null, System.Action waitingForLoadCallback = null, float minStartDelay = 0f, float minWaitDelay = 0f)
    {
        // Captured by both lambdas; the first event to finish sets it, and the second one
        // launches.
        bool launchReady = false;
        string launchGameName = null;
        object launchGameState = null;

        // Data is fetched only when no state was given and one is required, and the request uses
        // the base game name from config.
        if (gameState == null && gameStateRequired)
        {
            viewDataGrabber.GetViewData(ConfigManager.Config.GetBaseGameName(gameName), (validatedGameName, validatedGameState) =>
            {
                // If the loader was ready first, the validated data is passed on immediately
                // instead of being stored.
                if (launchReady)
                {
                    readyToLoadCallback(validatedGameName, validatedGameState);
                }
                else
                {
                    launchReady = true;
                    launchGameName = validatedGameName;
                    launchGameState = validatedGameState;
                }
            });
        }
        else
        {
            // With a supplied or optional state there is nothing to wait for, so the game launches
            // as soon as the loader is ready, using the name as given.
            launchReady = true;
            launchGameName = gameName;
            launchGameState = gameState;
        }
        StartLoader(() =>
        {
            if (completionCallback != null)
            {
                completionCallback();
            }
        }, () =>
        {
            // Example: data arrives first and stores the name and state, so when the loader
            // becomes ready this branch launches; if the loader is ready first, it only sets the
            // flag.
            if (launchReady)
            {
                readyToLoadCallback(launchGameName, launchGameState);
            }
            else
            {
                launchReady = true;
            }
        }, () =>
        {
            if (waitingForLoadCallback != null)
            {
                waitingForLoadCallback();
            }
        }, minStartDelay, minWaitDelay);
    }
}
