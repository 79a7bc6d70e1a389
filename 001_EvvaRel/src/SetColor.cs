/*
 * On Awake, writes color to each tk2dSprite, tk2dTextMesh, SpriteRenderer and GradientController
 * found on ObjectToColor, so several can be set at once; nothing happens without a target.
 * secondryColor is filled from color when left at default. It reaches the text mesh and the
 * gradient end only when useSecondaryColor is set; otherwise the gradient ends on color.
 */
using UnityEngine;

// Sets a renderer's color on awake, with optional gradient support
public class SetColor : MonoBehaviour {
	
	public GameObject ObjectToColor;
	public Color color;
	
	// Gradient color
	public Color secondryColor;
	
	private bool useSecondaryColor = false;
	
	public void Awake()
	{
		if(ObjectToColor)
		{
			// If SecondaryColor is unassigned then fill it with the primary color
			if(secondryColor == default(Color))
				secondryColor = color;

			tk2dSprite ObjectSprite = ObjectToColor.GetComponent<tk2dSprite>();
			tk2dTextMesh ObjectTextMesh = ObjectToColor.GetComponent<tk2dTextMesh>();
			SpriteRenderer spriteRenderer = ObjectToColor.GetComponent<SpriteRenderer>();
			GradientController gradientController = ObjectToColor.GetComponent<GradientController>();
			
			if(ObjectSprite)
			{
				ObjectSprite.color = color;
			}
			
			if(ObjectTextMesh)
			{
				ObjectTextMesh.color = color;
				
				if(useSecondaryColor)
				{
					ObjectTextMesh.color2 = secondryColor;
					
					if(color != secondryColor)
						ObjectTextMesh.useGradient = true;
				}
			}
			
			if(spriteRenderer)
			{
				spriteRenderer.color = color;
			}
			
			if(gradientController)
			{
				gradientController.startColor = color;
				
				if(useSecondaryColor)
					gradientController.endColor = secondryColor;
				else
					gradientController.endColor = color;
				
				// The gradient is refreshed only after both end colors are written.
				gradientController.RefreshGradient();
			}
		}
	}
}
