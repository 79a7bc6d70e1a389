/*
 * Data holders for a threshold list; each entry pairs a Level name with a Max value.
 */
namespace GameEngine2.ModelStrategies
{
	public class CelebrationThreshHolds
	{
		public Entry[] Entries;
		
		public CelebrationThreshHolds (){}
	}
	
	public class Entry
	{
		public string Level;
		public long Max;
		
		public Entry (){}
	}
}
