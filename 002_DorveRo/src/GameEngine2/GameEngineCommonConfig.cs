/*
 * Holds the config bundle name and the engine version enum, where GE1 aliases Version1.
 */
namespace GameEngine2
{
  public class GameEngineCommonConfig
  {
    static public string BUNDLE_DATA_DRIVEN_CONFIGS { get { return "definitions"; } }

    public enum GameEngineVersion
    {
      Version1,
      Version2,
      GE1_5,
      GE1 = Version1,
    }
  }
}
