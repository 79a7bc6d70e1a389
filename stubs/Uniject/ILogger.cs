// Stands in for the Uniject library's logger interface (the parts hold its UnityLogger implementation).
namespace Uniject
{
	public interface ILogger
	{
		string prefix { get; set; }
		void Log(string message);
		void Log(string message, object[] args);
		void LogWarning(string message, params object[] formatArgs);
		void LogError(string message, params object[] formatArgs);
	}
}
