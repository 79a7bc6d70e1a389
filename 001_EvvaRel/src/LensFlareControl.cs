using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the direct children of this object relative to values captured at enable: size scales
/// each child, the per-axis lengths scale its offset, and fading sets tint alpha. Children 0 and 1
/// are the white flares; they are never recolored and fade at double strength.
/// </summary>
public class LensFlareControl : MonoBehaviour 
{
	private List<GameObject> children = new List<GameObject>();
	private List<Vector3> initialChildSize = new List<Vector3>();
	private List<Vector3> initialChildLocation = new List<Vector3>();
	private List<Material> initialChildMaterial = new List<Material>();
	
	private GameObject objectToBeScaled;
	
	private int numberOfChildren;
	private bool ready;
	
	public float size = 1.0f;
	public float xLength = 1.0f;
	public float yLength = 1.0f;
	public float zLength = 1.0f;
	
	public bool enableSizeScaling;
	public bool enableLengthScaling;
	
	private float sizeCache = 1.0f;
	private float xLengthCache = 1.0f;
	private float yLengthCache = 1.0f;
	private float zLengthCache = 1.0f;

	public bool enableFading;
	[Range(0.0f, 1.0f)]
	public float fadeAmount;

	public bool enableRandomColors;

	/// <summary>
	/// Public values are cached here and restored in OnDisable, so changes made while running do
	/// not carry over to the next enable.
	/// </summary>
	void OnEnable()
	{
		// cache the object to be scaled
		objectToBeScaled = this.gameObject;
		
		// cache the number of children
		numberOfChildren = objectToBeScaled.transform.childCount;
		
		// cache the target scale values
		sizeCache = size;
		xLengthCache = xLength;
		yLengthCache = yLength;
		zLengthCache = zLength;
		
		// initialize
		StartCoroutine(Initialize());
	}
	
	void OnDisable()
	{
		// release the object to be scaled
		objectToBeScaled = null;
		
		// put the children back as captured, so the next enable captures the same values
		for (int i=0; i<numberOfChildren && i<children.Count; i++)
		{
			if (enableSizeScaling) children[i].transform.localScale = initialChildSize[i];
			if (enableLengthScaling) children[i].transform.localPosition = initialChildLocation[i];
		}
		
		// release the number of children
		numberOfChildren = 0;
		
		// reset the final scale values to the values at start time
		size = sizeCache;
		xLength = xLengthCache;
		yLength = yLengthCache;
		zLength = zLengthCache;
	}

	void Update()
	{
		// Nothing happens until Initialize has run. The child count is captured at enable, so
		// children added later are ignored.
		if ((ready == true) && (objectToBeScaled != null))
		{
			if (enableSizeScaling)
			{
				for (int i=0; i<numberOfChildren; i++)
				{
					// E.g. a captured scale of (2,2,2) with size 1.5 becomes (3,3,3).
					float newSizeX = initialChildSize[i].x * size;
					float newSizeY = initialChildSize[i].y * size;
					float newSizeZ = initialChildSize[i].z * size;
					
					children[i].transform.localScale = new Vector3(newSizeX, newSizeY, newSizeZ);
				}
			}
			
			if (enableLengthScaling)
			{
				for (int i=0; i<numberOfChildren; i++)
				{
					// Scales each child's captured offset per axis, spreading or collapsing the
					// flare elements along x, y and z.
					float newLocationX = initialChildLocation[i].x * xLength;
					float newLocationY = initialChildLocation[i].y * yLength;
					float newLocationZ = initialChildLocation[i].z * zLength;
					
					children[i].transform.localPosition = new Vector3(newLocationX, newLocationY, newLocationZ);
				}
			}
			
			if (enableFading)
			{
				for (int i=0; i<numberOfChildren; i++)
				{
					float newFadeR = initialChildMaterial[i].GetColor("_TintColor").r;
					float newFadeG = initialChildMaterial[i].GetColor("_TintColor").g;
					float newFadeB = initialChildMaterial[i].GetColor("_TintColor").b;
					
					// E.g. fadeAmount 0.6 gives alpha 1.2 on the two white flares and 0.6 on the
					// others.
					if (i == 0 || i == 1)
					{
						children[i].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(newFadeR, newFadeG, newFadeB, fadeAmount*2.0f));
					}
					else
					{
						children[i].GetComponent<Renderer>().material.SetColor("_TintColor", new Color(newFadeR, newFadeG, newFadeB, fadeAmount));
					}
				}
			}
		}
	}

	/// <summary>
	/// Each child must have a Renderer. Renderer.material gives each child its own material
	/// instance, so tint changes affect only that child.
	/// </summary>
	private IEnumerator Initialize()
	{
		// cache all the inital properties of all the children
		children.Clear();
		initialChildLocation.Clear();
		initialChildSize.Clear();
		initialChildMaterial.Clear();
		for (int i=0; i<numberOfChildren; i++)
		{
			children.Add(objectToBeScaled.transform.GetChild(i).gameObject);
			initialChildLocation.Add(children[i].transform.localPosition);
			initialChildSize.Add(children[i].transform.localScale);
			initialChildMaterial.Add(children[i].GetComponent<Renderer>().material);
			
			// if we should randomly change the color of the flare
			if(enableRandomColors && i != 0 && i != 1) // if it's not the white lens flare
			{
				// generate a random color
				int randMainColor = UnityEngine.Random.Range(1,4);
				float randColorR = UnityEngine.Random.Range(0.5f,1.0f);
				float randColorG = UnityEngine.Random.Range(0.5f,1.0f);
				float randColorB = UnityEngine.Random.Range(0.5f,1.0f);
				
				// set all the colors of the particles to the random color
				initialChildMaterial[i].SetColor("_TintColor", new Color(randColorR, randColorG, randColorB, 0f));
				initialChildMaterial[i].SetColor("_TintColor", new Color(randColorR, 1.0f, randColorB, 0f));
				initialChildMaterial[i].SetColor("_TintColor", new Color(randColorR, randColorG, 1.0f, 0f));
				switch(randMainColor)
				{
					case 1: initialChildMaterial[i].SetColor("_TintColor", new Color(1.0f, randColorG, randColorB, 0f)); break;
					case 2: initialChildMaterial[i].SetColor("_TintColor", new Color(randColorR, 1.0f, randColorB, 0f)); break;
					case 3: initialChildMaterial[i].SetColor("_TintColor", new Color(randColorR, randColorG, 1.0f, 0f)); break;
				    default: break;
				}
			}
		}

		// Update waits for this flag, so scaling never indexes lists that are still being filled.
		ready = true;
		yield return null;
	}
}
