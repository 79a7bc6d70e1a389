/*
 * Holds preset text color sets and applies one to a tk2d text mesh. The top color is always
 * applied, the bottom color only for gradient presets, and the border color only for border
 * presets whose shader has that property.
 */
using UnityEngine;

public struct TextColorData {
	public Color TopColor;
	public Color BottomColor;
	public Color BorderColor;
	public bool useGradient;
	public bool useBorder;
	
	/// <summary>
	/// Unused colors default to all-zero. A parameterless new TextColorData() bypasses this
	/// constructor and zeroes every field.
	/// </summary>
	public TextColorData( Color top = new Color(), Color btm = new Color(), Color border = new Color(), bool useGradient = false, bool useBorder = false ) {
		this.TopColor = top;
		this.BottomColor = btm;
		this.BorderColor = border;
		this.useGradient = useGradient;
		this.useBorder = useBorder;
	}
}

public class TextColorConfig {
	public static TextColorData TitleText = new TextColorData( new Color( 1f, .545098039f, .239215686f ), new Color( .81960784f, .356862745f, .050980393f ),
																new Color(), true, false );
	
	public static TextColorData AwardsText = new TextColorData( new Color( 1f, .9607843f, .3529412f ), new Color(), new Color( .32941177f, .3254902f, .3254902f ), false, true );

	public static TextColorData PercentText = new TextColorData( new Color( 1f, 1f, 1f ), new Color(), new Color( .32941177f, .3254902f, .3254902f ), false, true );
	
	public static TextColorData BodyText = new TextColorData( new Color( .32941177f, .3254902f, .3254902f ), new Color(), new Color(), false, false );

    public static TextColorData ChipsText = new TextColorData(new Color(.6431373f, .47843137f, .9529412f), new Color(), new Color(), false, false);

    public static TextColorData LoyaltyText = new TextColorData(new Color(.99607843f, .68235296f, .101960786f), new Color(), new Color(), false, false);
	
	public static void SetTextMeshColor( tk2dTextMesh mesh, TextColorData colorData ) {
		mesh.color = colorData.TopColor;
		
		// When useGradient is false, the mesh keeps whatever useGradient and color2 it already
		// had.
		if( colorData.useGradient ) {
			mesh.useGradient = true;
			mesh.color2 = colorData.BottomColor;
		}
		
		if( colorData.useBorder ) {
			// Reading Renderer.material gives this renderer its own material instance, so the
			// border color does not change other meshes that shared the material.
			Material mat = mesh.gameObject.GetComponent<Renderer>().material;
			
			if( mat.HasProperty( "_borderColor1" ) ) {
				mat.SetColor( "_borderColor1", colorData.BorderColor );
			}
		}
	}
}
