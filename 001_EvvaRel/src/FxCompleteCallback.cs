/// <summary>
/// Called when a managed effect has finished playing
/// </summary>
public delegate void fxCompleteCallback(IManagedFx fx);
