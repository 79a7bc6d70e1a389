/*
 * Draws a score background and a score image that stays at screen y 75 while its clipping group
 * slides with scoreValue; it also runs in edit mode.
 */
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
    [ExecuteInEditMode]
	public class VALRALINTapTap_scoreGUI : MonoBehaviour {
	
		public Texture2D scoreImage;
		public Texture2D scoreBackground;
		public int scoreValue;
	
		void OnGUI()
		{
			GUI.Label(new Rect(0,100-25,250,250), scoreBackground);
			
			// The offsets cancel. With scoreValue 0 the group sits at y 316 and the image at -241
			// inside it, which is 75 on screen.
			GUI.BeginGroup (new Rect( 0, 25-((scoreValue/.44f)-291), 250,250));
			GUI.Label(new Rect(0,50+((scoreValue/.44f)-291),250,250), scoreImage);
			GUI.EndGroup();
		}
	}
}
