/*
 * Static helpers that convert screen size to world units, find UI anchors and buttons in the
 * scene, count active touches, and tint or dim tk2dSprite components across object trees. The
 * screen size getters fall back to fixed sizes (1024 by 512) when CameraManager has no instance.
 * WorldWidth and WorldHeight multiply those sizes by ScreenToWorldFactor, which uses the main
 * camera to measure how wide one screen pixel is in world units. Scene lookups go through the
 * ViewManager singleton or through GameObject.Find by clone name. The color helpers change only
 * tk2dSprite colors and leave other renderers untouched.
 */
using UnityEngine;

public class ScreenUtils
{
	public static Vector3 ScreenCenterPosition
	{
		get
		{
			if( ViewManager.GetInstance() == null )
			{
                return Vector3.zero;
			}
			
			return ViewManager.GetInstance().backgroundAnchor.transform.position;
		}
	}

	public static float screenWidth
	{
		get
		{
			// With no CameraManager instance this returns the fixed 1024 width; otherwise it
			// returns the live Screen.width.
			if ( CameraManager.GetInstance() == null )
			{
				return 1024.0f;
			}
			else
			{				
				return Screen.width ;
			}
		}
	}
	
	public static float screenHeight
	{
		get
		{
			if ( CameraManager.GetInstance() == null )
			{
				return 512.0f;
			}
			else
			{
				return Screen.height ;
			}
		}
	}
	
	public static float WorldWidth
	{
		get
		{
			return ( ScreenUtils.screenWidth * ScreenUtils.ScreenToWorldFactor );
		}
	}
	
	public static float WorldHeight
	{
		get
		{
			return ( ScreenUtils.screenHeight * ScreenUtils.ScreenToWorldFactor );
		}
	}
	
	public static float ScreenToWorldFactor
	{
		get
		{
			Camera mainCamera = CameraManager.GetInstance().GetMainCamera();
			
			if ( mainCamera == null )
			{
				return 1.0f;
			}
			
			// Takes the world-space x distance between screen points (1,1) and (0,0), which is the
			// width of one pixel. For example, if the camera spans 10 world units across 1024
			// pixels, the factor is about 0.0098, so WorldWidth comes back as about 10.
			float scaleFactor = ( mainCamera.ScreenToWorldPoint( Vector3.one ) - 
			                     mainCamera.ScreenToWorldPoint( Vector3.zero) ).x;
			
			return scaleFactor;
		}
	}

	
	public static Vector3 GetResoPos (ResourceFlyOffManager.ResourceFlyOffType resourceType)
	{
		Vector3 resoPos = new Vector3(0,0,0);
		GameObject mainUI = ViewManager.GetInstance().GetViewGameObjectNamed("Main");
		MainViewBase mainUIScript = mainUI.GetComponent<MainViewBase>();
		// Without a MainViewBase on the "Main" view, the method returns the origin.
		if (mainUIScript == null)
			return resoPos;
		
		// Only Chip and Loyalty have targets here; any other type keeps the zero vector.
		switch (resourceType)
		{
		case ResourceFlyOffManager.ResourceFlyOffType.Chip:
			resoPos = mainUIScript.GetChipsBezierTarget().transform.position;
			break;
		case ResourceFlyOffManager.ResourceFlyOffType.Loyalty:
			resoPos = mainUIScript.GetLoyaltyBezierTarget().transform.position;
			break;
		}
		
		return resoPos;
    }

    public static int FingersTouching()
    {
        int touchCount = 0;
        foreach (Touch touch in Input.touches)
        {
            // Input.touches still lists fingers that ended or were canceled this frame, so those
            // are excluded and a finger lifting now isn't counted.
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) 
                touchCount++;
        }
        return touchCount;
    }

    public static GameObject GetReelsCenter()
    {
        GameObject centerObject = ViewManager.GetInstance().GetDialogAnchor();
        return centerObject;
    }

    public static GameObject GetSpinButton()
    {
        return GameObject.Find("spinButton(Clone)");
    }

    public static Vector3 GetSpinButtonPos()
    {
        // Three clone names are tried in order, and the first match wins. If none is found, the
        // method returns Vector3.zero.
        GameObject spinButton = GameObject.Find("spinButton(Clone)");
		if (spinButton == null)
		{
			spinButton = GameObject.Find("SpinButton(Clone)");	
		}
		if (spinButton == null)
		{
			spinButton = GameObject.Find("WheelCenter(Clone)");	
		}
		
		if (spinButton == null)
		{
			return Vector3.zero;
		}
		
		return spinButton.transform.position;
    }

    public static Transform GetSubview()
    {
        // The current view controller only gates the lookup; the subview itself comes from the
        // main controller.
        ViewController vc = ViewManager.GetInstance().GetCurrentViewController();
        if (vc == null)
        {
            return null;
        }

        SubViewController subview = ViewManager.GetInstance().GetMainController().GetSubview();
        if (subview == null)
        {
            return null;
        }
        return subview.transform;
    }

    /// <summary>
    /// Sets the color of GameObject recursively.
    /// </summary>
    /// <param name="gameObjectToSet">GameObject.</param>
    /// <param name="color">Color.</param>
    public static void SetColorRecursively(GameObject gameObjectToSet, Color color)
    {
        if (gameObjectToSet == null)
        {
            return;
        }

        tk2dSprite sprite = gameObjectToSet.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            sprite.color = color;
        }

        // Recurses depth-first into every descendant, including children that have no sprite.
        for (int i = 0; i < gameObjectToSet.transform.childCount; i++)
        {
            SetColorRecursively(gameObjectToSet.transform.GetChild(i).gameObject, color);
        }
    }

    /// <summary>
    /// Dims the objects recursively. Brighter objects in the object hierarchy are also dimmed
    /// </summary>
    /// <param name="gameObjectToSet">Base Game objects</param>
    /// <param name="dimValue">Dim value: a float between 0.0f and 1.0f. The lower the value the darker the items will become</param>
    public static void DimObjectRecursively(GameObject gameObjectToSet, float dimValue)
    {
        if (gameObjectToSet == null)
        {
            return;
        }

        tk2dSprite sprite = gameObjectToSet.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            // Sets red, green and blue to dimValue and alpha to 1, which overwrites any earlier
            // tint and transparency. For example, 0.5 makes the sprite mid-gray and fully opaque.
            sprite.color = new Color(dimValue, dimValue, dimValue, 1.0f);
        }

        for (int i = 0; i < gameObjectToSet.transform.childCount; i++)
        {
            DimObjectRecursively(gameObjectToSet.transform.GetChild(i).gameObject, dimValue);
        }
    }

    /// <summary>
    /// Dims the objects but not any child objects down to the specificed value
    /// </summary>
    /// <param name="gameObjectToSet">Base Game objects</param>
    /// <param name="dimValue">Dim value: a float between 0.0f and 1.0f. The lower the value the darker the items will become</param>
    public static void DimObjectNonRecursively(GameObject gameObjectToSet, float dimValue)
    {
        if (gameObjectToSet == null)
        {
            return;
        }

        tk2dSprite sprite = gameObjectToSet.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            sprite.color = new Color(dimValue, dimValue, dimValue, 1.0f);
        }
    }

	public static bool shouldBlockAtMain()
	{
		// Always returns false.
		return false;
	}
}
