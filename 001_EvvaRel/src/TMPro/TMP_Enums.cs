/*
 * Small TextMesh Pro enums for caret side, distance-transform progress, masking, element kind, tag
 * values and units, overflow handling, rendering, texture mapping and vertex sort order.
 */
namespace TMPro
{
	public enum CaretPosition
	{
		None = 0,
		Left = 1,
		Right = 2,
	}

	public enum Compute_DistanceTransform_EventTypes
	{
		Processing = 0,
		Completed = 1,
	}

	public enum MaskingOffsetMode
	{
		Percentage = 0,
		Pixel = 1,
	}

	public enum MaskingTypes
	{
		MaskOff = 0,
		MaskHard = 1,
		MaskSoft = 2,
	}

	public enum TMP_TextElementType
	{
		Character = 0,
		Sprite = 1,
	}

	/// <summary>
	/// The codes are 0, 1, 2 and 4, so each nonzero tag type has its own bit.
	/// </summary>
	public enum TagType
	{
		None = 0,
		NumericalValue = 1,
		StringValue = 2,
		ColorValue = 4,
	}

	public enum TagUnits
	{
		Pixels = 0,
		FontUnits = 1,
		Percentage = 2,
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5,
	}

	public enum TextRenderFlags
	{
		DontRender = 0,
		Render = 255,
	}

	public enum TextureMappingOptions
	{
		Character = 0,
		Line = 1,
		Paragraph = 2,
		MatchAspect = 3,
	}

	public enum VertexSortingOrder
	{
		Normal = 0,
		Reverse = 1,
		Depth = 2,
	}
}
