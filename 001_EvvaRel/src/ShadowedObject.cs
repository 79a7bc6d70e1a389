/*
 * Keeps a shadow sprite under its parent. Each frame it sets its local y to the negated parent
 * height, and it hides the sprite when the parent is near the ground (y below 10) or far back (z
 * above 2600).
 */
using UnityEngine;

//===============================================
[ExecuteInEditMode]
public class ShadowedObject : MonoBehaviour
{
	protected tk2dSprite sprite;

	//===============================================
	public ShadowedObject()
	{
		;
	}

	//===============================================
	private void Start()
	{
		sprite = this.gameObject.GetComponent<tk2dSprite>();
	}

	//===============================================
	private void Update()
	{
		if ( this.transform.parent.localPosition.y < 10.0f || this.transform.parent.localPosition.z > 2600 )
		{
			sprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}
		else
		{
			sprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			if ( this.transform.parent != null )
			{
				Vector3 pos = this.transform.parent.localPosition;
				pos.x = 0.0f;
				pos.z = 0.0f;
				pos.y = -this.transform.parent.localPosition.y;
				this.transform.localPosition = pos;
			}
		}
	}
}
