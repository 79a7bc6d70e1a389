/// <summary>
/// Engine layer indices for the tutorial's UI. The tutorial shroud draws on the TopUI layer
/// (Shroud sets 16), so its effects use the same one.
/// </summary>
public static class UILayer
{
	public const int TutorialLayer = CommonConfig.LAYER_INDEX_TOPUI;
}
