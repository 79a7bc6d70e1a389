// Stands in for TextMesh Pro's text components and font asset (namespace TMPro; the parts hold
// some of its enums, interfaces and structs in 001_EvvaRel/src/TMPro). The text components keep
// their text, color and font and draw nothing.
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}

	public class TMP_Text : MonoBehaviour
	{
		[SerializeField] private string m_text = string.Empty;
		[SerializeField] private Color m_fontColor = Color.white;
		[SerializeField] private TMP_FontAsset m_fontAsset;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		public Color color { get { return m_fontColor; } set { m_fontColor = value; } }

		public TMP_FontAsset font { get { return m_fontAsset; } set { m_fontAsset = value; } }

		public void SetText(string value)
		{
			text = value;
		}
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
