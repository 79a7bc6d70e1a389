using UnityEngine;

/// <summary>
/// Layout and art for one reward symbol, placed in both the progress dialog and the viewing area.
/// </summary>
[System.Serializable]
public class RepeatableSymbolRewardSymbolConfig
{
	public CustomUISprite Image; //Image used to represent the reward.
	public CustomUIGameObject ImageObject;
	public CustomUISprite ImageShroud; //Image used to specify the reward has not yet been achieved.
	
	public CustomUIPosition ProgressDialogPosition;
	public CustomUIRotation ProgressDialogRotation;
	public CustomUIScale ProgressDialogScale;
	
	public CustomUIPosition ViewingAreaPosition; //The coordinates for this symbol inside the viewing area clipping plane.
	public CustomUIRotation ViewingAreaRotation; //The coordinates for this symbol inside the viewing area clipping plane.
	public CustomUIScale ViewingAreaScale;
	
	public CustomUIPosition ViewingAreaShroudPosition; //The coordinates for the shroud that selects this symbol as having been achieved. This allows for the shroud to be higher up in the Z direction than any reward is in the viewing area clipping plane to ensure sorting happens correctly.
	public CustomUIRotation ViewingAreaShroudRotation;
	public CustomUIScale ViewingAreaShroudScale;
	
	public OptionalText RewardText;
	public CustomUIPosition ChipTextPosition; //The cordinates for the chip text to appear on the chip reward symbol.
	
	/// <summary>
	/// Every member starts as an empty object so serialized assets and callers never meet a null
	/// field.
	/// </summary>
	public RepeatableSymbolRewardSymbolConfig()
	{
		Image = new CustomUISprite();
		ImageObject = new CustomUIGameObject();
		ImageShroud = new CustomUISprite();
		
		ViewingAreaShroudPosition = new CustomUIPosition();
		ViewingAreaShroudRotation = new CustomUIRotation();
		ViewingAreaShroudScale = new CustomUIScale();
		
		ViewingAreaPosition = new CustomUIPosition();
		ViewingAreaRotation = new CustomUIRotation();
		ViewingAreaScale = new CustomUIScale();
		
		ProgressDialogPosition = new CustomUIPosition();
		ProgressDialogRotation = new CustomUIRotation();
		ProgressDialogScale = new CustomUIScale();
		
		RewardText = new OptionalText();
		
		ChipTextPosition = new CustomUIPosition();
	}
	
	/// <summary>
	/// Copy constructor: every member is rebuilt through its own copy constructor, so edits to the
	/// copy do not reach the source config.
	/// </summary>
	public RepeatableSymbolRewardSymbolConfig(RepeatableSymbolRewardSymbolConfig config)
	{
		Image = new CustomUISprite(config.Image);
		ImageObject = new CustomUIGameObject(config.ImageObject);
		ImageShroud = new CustomUISprite(config.ImageShroud);
		
		// The shroud keeps its own transform, separate from the symbol, so its Z can sit above
		// every reward in the viewing area.
		ViewingAreaShroudPosition = new CustomUIPosition(config.ViewingAreaShroudPosition);
		ViewingAreaShroudRotation = new CustomUIRotation(config.ViewingAreaShroudRotation);
		ViewingAreaShroudScale = new CustomUIScale(config.ViewingAreaShroudScale);
		
		ViewingAreaPosition = new CustomUIPosition(config.ViewingAreaPosition);
		ViewingAreaRotation = new CustomUIRotation(config.ViewingAreaRotation);
		ViewingAreaScale = new CustomUIScale(config.ViewingAreaScale);
		
		ProgressDialogPosition = new CustomUIPosition(config.ProgressDialogPosition);
		ProgressDialogRotation = new CustomUIRotation(config.ProgressDialogRotation);
		ProgressDialogScale = new CustomUIScale(config.ProgressDialogScale);
		
		RewardText = new OptionalText(config.RewardText);
		
		ChipTextPosition = new CustomUIPosition(config.ChipTextPosition);
	}
}
