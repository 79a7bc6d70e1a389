/*
 * Loads one of three box sparkle prefabs from the "main" asset bundle when the component is
 * enabled. It parents the prefab here and sets up its sparkle particle system and trail renderer
 * from the inspector's textures, shaders, colors and sizes. Optionally it also builds a payline
 * frame out of four quads and a mask quad at runtime. All setup runs inside the init coroutine,
 * which waits at each bundle load and switches the effect on only at the end. setSeed is started
 * from init to seed the sparkle and turn it back on. OnDisable destroys the spawned effect and
 * box, so each enable rebuilds them from scratch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class BoxSparkleModule : MonoBehaviour {

	[Space(10)]
	public ObjectLayer layer = ObjectLayer.Effects;
	[Space(10)]
	public ChosenSparkle selectBoxSparkle = ChosenSparkle.BoxSparkle1;
	[Tooltip("Offsets the local position of this object")]
	[Space(10)]
	public Vector3 positionOffset;
	[Tooltip("Sets the sprite for the sparkles")]
	[Space(10)]
	public Texture sparkleTexture;
	[Tooltip("Sets the sparkle's shader")]
	public ChosenSparkleShader selectSparkleShader;
	[Tooltip("Sets the width(x-axis scale)")]
	public float width = 1f;
	[Tooltip("Sets the height(y-axis scale)")]
	public float height = 1f;
	[Tooltip("This controls the seed for the sparkle particle system; leave 0 to make it random")]
	public int sparkleSeed = 0;
	[Tooltip("Sets the color of the sparkles")]
	public Color sparkleColor = Color.white;
	[Tooltip("Sets the size of all of the individual sparkles. This acts like a multiplier: 1 is the default(100%); setting this to 2 will double(200%) the size")]
	public float sparkleSize = 1.0f;

	[Tooltip("Sets the sprite for the trail")]
	[Space(10)]
	public Texture trailTexture;
	[Tooltip("Sets the trail's shader")]
	public ChosenTrailShader selectTrailShader;
	[Tooltip("Sets the color of the trail")]
	public Color trailColor = Color.white;
	[Tooltip("Sets the width of the trail. This acts like a multiplier: 1 is the default(100%); setting this to 2 will double(200%) the size")]
	public float trailWidth = 1.0f;

	[Tooltip("Builds the payline box dynamically. Make sure to remove the existing box from within the prefab if there is one.")]
	[Space(10)]
	public bool buildDynamicPaylineBox = false;
	[Tooltip("Offsets the local position of the payline box")]
	public Vector3 paylineBoxPositionOffset = new Vector3(0f,0f,-0.02f);
	[Tooltip("Sets the color of the payline box's outer portion")]
	public Color outerColor = Color.white;
	[Tooltip("Sets the color of the payline box's inner portion")]
	public Color innerColor = Color.gray;
	[Tooltip("Sets the width of the payline box.")]
	public float paylineBoxWidth = 330f;
	[Tooltip("Sets the height of the payline box.")]
	public float paylineBoxHeight = 330f;
	[Tooltip("Builds the payline box mask dynamically. Make sure to remove the existing mask from within the prefab if there is one.")]
	[Space(10)]
	public bool buildDynamicBoxMask = false;

	private string sparkleShaderString = string.Empty;
	private string trailShaderString = string.Empty;
	private ParticleSystem sparkle;
	private GameObject trail;
	private GameObject effect;
	private GameObject box;
	private GameObject tempObj;
	/// <summary>
	/// Each array holds the four vertices of one border quad: indices 0 and 3 are outer corners and
	/// 1 and 2 are inner corners.
	/// </summary>
	private Vector3[] topVerts = new Vector3[4];
	private Vector3[] rightVerts = new Vector3[4];
	private Vector3[] botVerts = new Vector3[4];
	private Vector3[] leftVerts = new Vector3[4];
	/// <summary>
	/// Holds the border quads in order top, right, bottom, left, plus the mask quad when one is
	/// built.
	/// </summary>
	private List<GameObject> boxObjects = new List<GameObject>();
	private int selectionNum;
	private float boxWidth;
	private float boxHeight;
	private Vector3 tempVertPos;
	private Vector3 maskScale;
	private MeshRenderer tempMesh;
	private Texture boxTexture;
	
	void OnEnable()
	{
		StartCoroutine(init());
	}
	
	/// <summary>
	/// Tears down what init created so that re-enabling the component does not stack a second copy.
	/// </summary>
	void OnDisable(){
		Destroy(effect);
		if(box != null){
			Destroy(box);
		}
	}

	/// <summary>
	/// Work is split by bundle loads (prefab, sparkle shader, trail shader, frame material, mask
	/// material), so later steps run on later frames.
	/// </summary>
	IEnumerator init () {
		sparkleShaderString = selectSparkleShader.ToString();
		trailShaderString = selectTrailShader.ToString();
		selectionNum = (int)selectBoxSparkle;
		// For example, a width of 330 under a lossy x scale of 0.5 gives a boxWidth of 165.
		boxWidth = paylineBoxWidth * transform.lossyScale.x;
		boxHeight = paylineBoxHeight * transform.lossyScale.y;
		Coroutine<GameObject> prefab = AssetBundleManager.GetAssetFromBundle<GameObject>("main", "prefabs/effects/BoxSparkleEffects/BoxSparkle" + selectionNum, false);
		yield return prefab.coroutine;
		effect = Instantiate(prefab.Value);
		Vector3 newScale = new Vector3(width, height, 1f);
		// Stays inactive while its children are configured; it is activated only as the last step
		// of init.
		effect.SetActive(false);
		effect.transform.parent = transform;
		effect.transform.localPosition = positionOffset;
		effect.transform.localScale = newScale;
		CameraUtils.SetLayerRecursively(effect, (int)layer);

		// The prefab must have children at SparkleController/Sparkle and SparkleController/Trail.
		sparkle = effect.transform.FindChild("SparkleController/Sparkle").gameObject.GetComponent<ParticleSystem>();
		trail = effect.transform.FindChild("SparkleController/Trail").gameObject;
		if(sparkle != null){
			Renderer sparkleRenderer = sparkle.gameObject.GetComponent<Renderer>();
			// Reading material gives this renderer its own material instance, so the texture and
			// shader set here leave the shared asset unchanged.
			sparkleRenderer.material.mainTexture = sparkleTexture;
			Coroutine<Shader> shader = AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/" + sparkleShaderString + "TwoColorBlend");
			yield return shader.coroutine;
			// If the shader fails to load, the prefab's own shader stays and the error is traced.
			if(shader.Value != null){
				sparkleRenderer.material.shader = shader.Value;
			}else{
				Trace.TraceError("Unable to load shader : Shaders/" + sparkleShaderString + "/TwoColorBlend");
			}

			sparkle.startColor = sparkleColor;
			sparkle.startSize = sparkleSize;
			// Kept off until setSeed has assigned the random seed and turns it back on.
			sparkle.gameObject.SetActive(false);
			StartCoroutine(setSeed());
		}

		if(trail != null){
			TrailRenderer tr = trail.transform.GetComponent<TrailRenderer>();
			Renderer rend = trail.transform.GetComponent<Renderer>();
			tr.startWidth = 70f * trailWidth;
			tr.endWidth = 50f * trailWidth;
			rend.material.mainTexture = trailTexture;
			Coroutine<Shader> shader = AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/" + trailShaderString + "TwoColorBlend");
			yield return shader.coroutine;
			if(shader.Value != null){
				rend.material.shader = shader.Value;
			}else{
				Trace.TraceError("Unable to load shader : Shaders/" + trailShaderString + "/TwoColorBlend");
			}
			// The trail takes its color through the _BlendColor material property, while the
			// sparkle uses the particle start color.
			rend.material.SetColor("_BlendColor", trailColor);
		}

		if(buildDynamicPaylineBox){
			boxObjects.Clear();
				
			//Top Box
			tempVertPos = Vector3.zero;
			// Each side is a trapezoid with its outer edge on the box boundary and its inner edge
			// inset by 15 units. With a width and height of 330 at scale 1, the top side runs from
			// (165,165) and (-165,165) outside to (-150,150) and (150,150) inside.
			tempVertPos.x = boxWidth/2;
			tempVertPos.y = boxHeight/2;
			topVerts[0] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2+15;
			tempVertPos.y = boxHeight/2-15;
			topVerts[1] = tempVertPos;
			
			tempVertPos.x = boxWidth/2-15;
			tempVertPos.y = boxHeight/2-15;
			topVerts[2] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2;
			tempVertPos.y = boxHeight/2;
			topVerts[3] = tempVertPos;
			
			//Right Box
			tempVertPos.x = boxWidth/2;
			// The right side's outer edge lies at x = boxWidth/2 and runs between the bottom and
			// top corners; its inner edge lies at x = boxWidth/2 - 15.
			tempVertPos.y = -boxHeight/2;
			rightVerts[0] = tempVertPos;
			
			tempVertPos.x = boxWidth/2-15;
			tempVertPos.y = boxHeight/2-15;
			rightVerts[1] = tempVertPos;
			
			tempVertPos.x = boxWidth/2-15;
			tempVertPos.y = -boxHeight/2+15;
			rightVerts[2] = tempVertPos;
			
			tempVertPos.x = boxWidth/2;
			tempVertPos.y = boxHeight/2;
			rightVerts[3] = tempVertPos;
			
			//Bot Box
			tempVertPos.x = -boxWidth/2;
			tempVertPos.y = -boxHeight/2;
			botVerts[0] = tempVertPos;
			
			tempVertPos.x = boxWidth/2-15;
			tempVertPos.y = -boxHeight/2+15;
			botVerts[1] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2+15;
			tempVertPos.y = -boxHeight/2+15;
			botVerts[2] = tempVertPos;
			
			tempVertPos.x = boxWidth/2;
			tempVertPos.y = -boxHeight/2;
			botVerts[3] = tempVertPos;
			
			//Left Box
			tempVertPos.x = -boxWidth/2;
			tempVertPos.y = boxHeight/2;
			leftVerts[0] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2+15;
			tempVertPos.y = -boxHeight/2+15;
			leftVerts[1] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2+15;
			tempVertPos.y = boxHeight/2-15;
			leftVerts[2] = tempVertPos;
			
			tempVertPos.x = -boxWidth/2;
			tempVertPos.y = -boxHeight/2;
			leftVerts[3] = tempVertPos;
			
			// The frame root stays inactive until all its quads are built and layered.
			box = new GameObject();
			box.name = "PaylineBox";
			box.transform.parent = transform;
			box.transform.localPosition = Vector3.zero + paylineBoxPositionOffset;
			box.SetActive(false);
				
			// The color order matches the vertex layout, so outer corners get outerColor and inner
			// corners get innerColor.
			Color[] colors = new Color[4];
			colors[0] = outerColor;
			colors[1] = innerColor;
			colors[2] = innerColor;
			colors[3] = outerColor;
			
			for(int i = 0; i < 4; i++){
				tempObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
				// Removes the collider that the primitive comes with, since the frame is only
				// drawn.
				Destroy(tempObj.GetComponent<MeshCollider>());
				// The names BoxMesh0 to BoxMesh3 are looked up again below to assign vertices, so
				// the loop index fixes which quad becomes which side.
				tempObj.name = "BoxMesh" + i;
				tempObj.transform.parent = box.transform;
				tempObj.transform.localPosition = Vector3.zero;
				boxObjects.Add(tempObj);
				boxObjects[i].GetComponent<MeshFilter>().mesh.colors = colors;
			}

			// A single material is loaded and assigned as sharedMaterial to all four quads.
			Coroutine<Material> material = AssetBundleManager.GetAssetFromBundle<Material>("main", "Materials/Effects/WhiteSquareTintable");
			yield return material.coroutine;
			if(material.Value != null){
				for(int i = 0; i < 4; i++){
					tempMesh = boxObjects[i].GetComponent<MeshRenderer>();
					tempMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					tempMesh.receiveShadows = false;
					tempMesh.sharedMaterial = material.Value;
				}
			}else{
				Trace.TraceError("Unable to load texture : Materials/Effects/WhiteSquareTintable");
			}
				
			// Replacing the quad vertices turns each unit square into its side's trapezoid.
			box.transform.FindChild("BoxMesh0").GetComponent<MeshFilter>().mesh.vertices = topVerts;
			box.transform.FindChild("BoxMesh1").GetComponent<MeshFilter>().mesh.vertices = rightVerts;
			box.transform.FindChild("BoxMesh2").GetComponent<MeshFilter>().mesh.vertices = botVerts;
			box.transform.FindChild("BoxMesh3").GetComponent<MeshFilter>().mesh.vertices = leftVerts;
				
			// The Quad primitive is one unit square, so a scale of paylineBoxWidth by
			// paylineBoxHeight sets its size in the box's local units. Its z of 0.01 places it
			// just off the frame's plane.
			if(buildDynamicBoxMask){
				tempObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
				Destroy(tempObj.GetComponent<MeshCollider>());
				tempObj.name = "BoxMask";
				tempObj.transform.parent = box.transform;
				tempVertPos = Vector3.zero;
				tempVertPos.z = 0.01f;
				tempObj.transform.localPosition = tempVertPos;
				maskScale = Vector3.one;
				maskScale.x = paylineBoxWidth;
				maskScale.y = paylineBoxHeight;
				tempObj.transform.localScale = maskScale;
				boxObjects.Add(tempObj);

				Coroutine<Material> maskMaterial = AssetBundleManager.GetAssetFromBundle<Material>("main", "Materials/Effects/BoxSparkleMask");
				yield return maskMaterial.coroutine;
				if(maskMaterial.Value != null){
					tempMesh = tempObj.GetComponent<MeshRenderer>();
					tempMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					tempMesh.receiveShadows = false;
					tempMesh.sharedMaterial = maskMaterial.Value;
				}else{
					Trace.TraceError("Unable to load texture : Materials/Effects/WhiteSquareTintable");
				}
			}

			// Called after the mask is parented, so every child of the box gets the layer.
			CameraUtils.SetLayerRecursively(box, (int)layer);
			box.SetActive(true);
		}

		// The effect is activated last, after the optional box is complete.
		effect.SetActive(true);
		yield return null;
	}

	/// <summary>
	/// UnityEngine.Random.Range with integer arguments excludes the upper bound, so a random seed
	/// falls between 1 and 9999.
	/// </summary>
	IEnumerator setSeed () {
		uint randUint = 0;
		if(sparkleSeed == 0){
			int randInt = UnityEngine.Random.Range (1,10000);
			randUint = (uint)randInt;
		}else{
			randUint = (uint)sparkleSeed;
		}
		sparkle.randomSeed = randUint;
		sparkle.gameObject.SetActive(true);
		yield return null;
	}
	/// <summary>
	/// Values start at 1 so that they match the prefab names BoxSparkle1 to BoxSparkle3.
	/// </summary>
	public enum ChosenSparkle {BoxSparkle1 = 1, BoxSparkle2 = 2, BoxSparkle3 = 3};
	/// <summary>
	/// The numeric values are used as Unity layer indices, so the declaration order does not
	/// matter.
	/// </summary>
	public enum ObjectLayer {
		Default = 0,
		Transparent = 1,
		Main = 8,
		Subview = 9,
		Menu = 10,
		Menu_Tables = 11,
		Slider = 12,
		Dialog = 13,
		Dialog_Mask = 14,
		Effects = 15,
		TopUI = 16,
		Reels_BG = 17,
		Paylines = 19,
		World3d = 20,
		Strip = 18,
		UIDialog = 21,
		Progressive = 25,
		World3d2 = 22
	};
	public enum ChosenSparkleShader {Additive, Alpha};
	public enum ChosenTrailShader {Additive, Alpha};
}
