// Stands in for the Uniject interfaces (Unibill's companion library) that the project's Uniject
// files (002_DorveRo/src/Uniject) implement or name: the logger and storage that its Impl classes
// implement, with the members those implement, and the HTTP request and util types named only.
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

	public interface IStorage
	{
		int GetInt(string key, int defaultValue);
		void SetInt(string key, int value);
		string GetString(string key, string defaultValue);
		void SetString(string key, string val);
	}

	public interface IHTTPRequest
	{
	}

	public interface IUtil
	{
	}
}
