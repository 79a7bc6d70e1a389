// Stands in for the Uniject library's key-value storage interface (the parts hold its PlayerPrefs implementation).
namespace Uniject
{
	public interface IStorage
	{
		int GetInt(string key, int defaultValue);
		void SetInt(string key, int value);
		string GetString(string key, string defaultValue);
		void SetString(string key, string val);
	}
}
