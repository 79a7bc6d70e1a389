/*
 * Plain TextMesh Pro data records: regular and italic font pairs, page character ranges and
 * metrics, sprite positions, and tag spans located by index, length and hash.
 */
using System;

namespace TMPro
{
	[Serializable]
	public struct TMP_FontWeights
	{
		public TMP_FontAsset regularTypeface;
		public TMP_FontAsset italicTypeface;
	}

	public struct TMP_PageInfo
	{
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float ascender;
		public float baseLine;
		public float descender;
	}

	public struct TMP_SpriteInfo
	{
		public int spriteIndex;
		public int characterIndex;
		public int vertexIndex;
	}

	public struct TagAttribute
	{
		public int startIndex;
		public int length;
		public int hashCode;
	}

	/// <summary>
	/// Records a parsed tag's name hash and value span; valueType uses the TagType codes.
	/// </summary>
	public struct XML_TagAttribute
	{
		public int nameHashCode;
		public TagType valueType;
		public int valueStartIndex;
		public int valueDecimalIndex;
		public int valueLength;
		public int valueHashCode;
	}
}
