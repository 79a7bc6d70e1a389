using System.Collections;

/// <summary>
/// An effect that FxManager plays in a named group: Play runs it and calls back when done,
/// CleanUp clears what it left on screen.
/// </summary>
public interface IManagedFx
{
	string Group { get; set; }

	FxCoroutainer Coroutainer { get; set; }

	IEnumerator Play(fxCompleteCallback completeCallback);

	IEnumerator CleanUp();
}
