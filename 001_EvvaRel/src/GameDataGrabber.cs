/*
 * Fetches a game's metadata from the server for the view loader, first broadcasting the returned
 * balances. If the player's strip state has not been loaded yet, it fetches that too before
 * reporting success. The callback then receives the metadata's GameToLaunch and a null state; on
 * either failure only an error is logged and the callback is never called.
 */
using UnityEngine;

public class GameDataGrabber : ViewDataGrabber
{
    private void OnSuccess(string gameName, IGameModelsMetaData metaData, System.Action<string, object> callback)
    {
        // The state argument is always null; only the name of the game to launch is passed on.
        callback(metaData.GameToLaunch, null);
    }

    private void OnFailure(string gameName)
    {
        PSLog.LogError(this, "Error getting game state for gameName[" + gameName + "]");
    }

    public override void GetViewData(string viewName, System.Action<string, object> callback) {
        string gameName = viewName;

        // The view name is used directly as the game name for the server request.
        DotNetMobileServer.GetInstance().Game_GetMetaData(gameName, (metaData) =>
        {
            // Inform all systems of resulting currencies
            TriggerCommonDtoEvents.TriggerInformOfBalancesEvent(metaData.Common);

            // Get Strip State If Its Null Before Continuing
            if (PlayerProgressManager.GetInstance().currentStripState == null)
            {
                // Success is deferred until the strip state has been stored, so callers never
                // proceed without it.
                DotNetMobileServer.GetInstance().Strip_GetState((state) =>
                {
                    // Store Returned Data
                    PlayerProgressManager.GetInstance().ProcessNewStripState(state);
                    OnSuccess(gameName, metaData, callback);
                },
                () =>
                {
                    System.Diagnostics.Trace.TraceError("Failure getting strip state");
                });
            }
            else
            {
                OnSuccess(gameName, metaData, callback);
            }
        },
        () =>
        {
            // Logs with the requested name; the caller's callback is not invoked, so the loader
            // receives no data.
            OnFailure(gameName);
        });
    }
}
