/// <summary>
/// Callback contract that receives each gesture event as a JSON string.
/// </summary>
internal interface GestureListener
{
	void OnGestureEvent(string eventJSON);
}
