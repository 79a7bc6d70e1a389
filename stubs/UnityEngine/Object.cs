// Stands in for the Unity engine's UnityEngine.Object (filled in by the engine stand-in's issue).
namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
	}
}
