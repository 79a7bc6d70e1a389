// Stands in for 2D Toolkit's text mesh (tk2dTextMesh) and font (tk2dFontData). The text mesh keeps
// its state (text, colors, scale, layout settings, font) and draws nothing; its size estimate is
// measured with the font's fixed advance and line height, since the font art is not in the repo.
using System;
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	/// <summary>Height of one line, in units.</summary>
	public float lineHeight = 1f;

	/// <summary>Advance of one character, in units (the stand-in font is fixed-width).</summary>
	public float charAdvance = 0.5f;
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] private string _text = string.Empty;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Color _color2 = Color.white;
	[SerializeField] private bool _useGradient;
	[SerializeField] private Vector3 _scale = Vector3.one;
	[SerializeField] private int _maxChars = 16;
	[SerializeField] private float _wordWrapWidth;
	[SerializeField] private TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] private float _spacing;
	[SerializeField] private float _lineSpacing;
	[SerializeField] private bool _formatting;
	[SerializeField] private tk2dFontData _font;
	[SerializeField] private int _sortingOrder;

	/// <summary>Raised when the text changes, with the mesh and its new text.</summary>
	public event Action<tk2dTextMesh, string> textUpdated;

	public string text
	{
		get { return _text; }
		set
		{
			string newText = value ?? string.Empty;
			if (newText == _text)
				return;
			_text = newText;
			if (textUpdated != null)
				textUpdated(this, _text);
		}
	}

	public Color color { get { return _color; } set { _color = value; } }
	public Color color2 { get { return _color2; } set { _color2 = value; } }
	public bool useGradient { get { return _useGradient; } set { _useGradient = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	/// <summary>The most characters the mesh shows; longer text is cut when measured.</summary>
	public int maxChars { get { return _maxChars; } set { _maxChars = Math.Max(value, 0); } }

	/// <summary>Lines wider than this (in units) wrap at word breaks; 0 means no wrapping.</summary>
	public float wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; } }

	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }
	public float spacing { get { return _spacing; } set { _spacing = value; } }
	public float LineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }
	public bool formatting { get { return _formatting; } set { _formatting = value; } }
	public tk2dFontData font { get { return _font; } set { _font = value; } }

	public int SortingOrder
	{
		get { return _sortingOrder; }
		set { _sortingOrder = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingOrder = value; }
	}

	/// <summary>Takes the text and every setting of source (font, colors, layout), as a copy of it.</summary>
	public void Clone(tk2dTextMesh source)
	{
		_text = source._text;
		_color = source._color;
		_color2 = source._color2;
		_useGradient = source._useGradient;
		_scale = source._scale;
		_maxChars = source._maxChars;
		_wordWrapWidth = source._wordWrapWidth;
		_anchor = source._anchor;
		_spacing = source._spacing;
		_lineSpacing = source._lineSpacing;
		_formatting = source._formatting;
		_font = source._font;
		SortingOrder = source._sortingOrder;
	}

	/// <summary>Sets the text and commits it.</summary>
	public void SetText(string value)
	{
		text = value;
		Commit();
	}

	/// <summary>Would rebuild the mesh from the state set; nothing is drawn.</summary>
	public void Commit()
	{
	}

	public void ForceBuild()
	{
		Commit();
	}

	/// <summary>
	/// The local bounds the string would cover with this mesh's font, scale, spacing, wrapping and
	/// anchor: each character advances by the font's advance plus the spacing, each line by the
	/// line height plus the line spacing.
	/// </summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		float advance = (_font != null ? _font.charAdvance : 0.5f) + _spacing;
		float lineHeight = (_font != null ? _font.lineHeight : 1f) + _lineSpacing;
		string shown = str ?? string.Empty;
		if (shown.Length > _maxChars)
			shown = shown.Substring(0, _maxChars);
		float widest = 0f;
		int lines = 0;
		foreach (string line in shown.Split('\n'))
		{
			float width = 0f;
			foreach (string word in line.Split(' '))
			{
				float wordWidth = word.Length * advance;
				float withWord = width == 0f ? wordWidth : width + advance + wordWidth;
				if (_wordWrapWidth > 0f && width > 0f && withWord > _wordWrapWidth)
				{
					widest = Math.Max(widest, width);
					lines++;
					width = wordWidth;
				}
				else
				{
					width = withWord;
				}
			}
			widest = Math.Max(widest, width);
			lines++;
		}
		Vector2 size = new Vector2(widest * _scale.x, lines * lineHeight * _scale.y);
		float x = AnchorColumn == 0 ? size.x * 0.5f : AnchorColumn == 1 ? 0f : -size.x * 0.5f;
		float y = AnchorRow == 0 ? -size.y * 0.5f : AnchorRow == 1 ? 0f : size.y * 0.5f;
		return new Bounds(new Vector3(x, y, 0f), new Vector3(size.x, size.y, 0f));
	}

	/// <summary>0 left, 1 center, 2 right.</summary>
	private int AnchorColumn { get { return (int)_anchor % 3; } }

	/// <summary>0 upper, 1 middle, 2 lower.</summary>
	private int AnchorRow { get { return (int)_anchor / 3; } }
}
