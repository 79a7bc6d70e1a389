using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Builds a four-sided highlight frame with sparkles around this object, rebuilt on every enable
/// and destroyed on disable.
/// </summary>
public class SquareHighlightSparkleModule : MonoBehaviour
{
	public enum ChosenSparkleShader
	{
		Additive,
		Alpha
	}

	public enum ChosenHighlightShader
	{
		Additive,
		Alpha
	}

	/// <summary>
	/// Values are Unity layer numbers; the cast to int selects the layer applied to the effect.
	/// </summary>
	public enum ObjectLayer
	{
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
		World3d = 20,
		Strip = 18,
		UIDialog = 21,
		Progressive = 25,
	}

	[Space(10)]
	public ObjectLayer layer = ObjectLayer.Effects;
	[Tooltip("Delays activation of the effect (in second)")]
	[Space(10)]
	public float activationDelay = 0;
	[Tooltip("Offsets the local position of this object")]
	public Vector3 positionOffset;
	[Tooltip("Sets the height(y-axis scale)")]
	public float height = 960;
	[Tooltip("Sets the width(x-axis scale)")]
	public float width = 320;
	[Space(10)]
	[Tooltip("Sets the sprite for the sparkles")]
	public Texture sparkleTexture;
	[Tooltip("Sets the color of the sparkles")]
	public Color sparkleColor = Color.white;
	[Tooltip("Sets the sparkle's shader")]
	public ChosenSparkleShader selectSparkleShader;
	[Tooltip("Adjusts the size of all of the individual particles. This is a multiplier value: 1 is the default amount(100%), while setting this to 2 will double(200%) the size")]
	public float sparkleSizeMultiplier = 1;
	[Space(10)]
	[Tooltip("Sets the sprite for the highlight")]
	public Texture highlightTexture;
	[Tooltip("Sets the highlight's shader")]
	public ChosenHighlightShader selectHighlightShader;
	[Tooltip("Sets the color of the highlight")]
	public Color highlightColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	[Tooltip("Adjusts the thickness of the highlight. This is a multiplier value: 1 is the default amount(100%), while setting this to 2 will double(200%) the size")]
	public float highlightThicknessMultiplier = 1;

	/// <summary>
	/// Enum names build shader asset paths, such as "AdditiveTwoColorBlend".
	/// </summary>
	private string sparkleShaderString = string.Empty;
	private string highlightShaderString = string.Empty;

	private GameObject effect;
	private GameObject top;
	private GameObject bot;
	private GameObject left;
	private GameObject right;
	private Transform sparklesTop;
	private Transform sparklesBot;
	private Transform sparklesLeft;
	private Transform sparklesRight;

	private List<GameObject> rends = new List<GameObject>();
	/// <summary>
	/// Shared curve, reused for velocity and rate; each assignment copies its current constants.
	/// </summary>
	private ParticleSystem.MinMaxCurve vMinMax = new ParticleSystem.MinMaxCurve();

	private Vector3 objPosHolder;
	private Vector3 objScaleHolder;
	private Color objColorHolder;
	private ParticleSystem sparkleHolder;

	private float heightPos;
	private float widthPos;
	private float heightScale;
	private float widthScale;
	private float sparkleSize;

	private float sparkleRateHoriz;
	private float sparkleRateVert;

	private float sparkleVelocity1;
	private float sparkleVelocity2;
	private float sparkleVelocity3;

	private float sparkleVelocityMinX;
	private float sparkleVelocityMaxX;
	private float sparkleVelocityMinY;
	private float sparkleVelocityMaxY;

	private float highlightThickness;

	private Vector3 sparkleScaleHeight;
	private Vector3 sparkleScaleWidth;

	private ParticleSystem.EmissionModule emissionModule;

	private ParticleSystem.VelocityOverLifetimeModule vOverTimeModule;

	void OnEnable()
	{
		// Each enable starts a new build, while disable destroys the current effect.
		if (activationDelay > 0)
		{
			StartCoroutine(delayTimer());
		}
		else
		{
			StartCoroutine(init());
		}
	}

	void OnDisable()
	{
		if (effect != null)
		{
			Destroy(effect);
		}
	}

	IEnumerator delayTimer()
	{
		float delayTime = 0;

		while (true)
		{
			// Uses scaled delta time, unlike the real-time waits in SmallEffectsController.
			delayTime += Time.deltaTime;

			if (delayTime >= activationDelay)
			{
				StartCoroutine(init());
				break;
			}

			yield return null;
		}
	}

	IEnumerator init()
	{
		// Cleared so a re-enable does not keep references to lines from a destroyed effect.
		rends.Clear();

		sparkleShaderString = selectSparkleShader.ToString();
		highlightShaderString = selectHighlightShader.ToString();

		vMinMax.mode = ParticleSystemCurveMode.TwoConstants;

		yield return AssetBundleManager.GetAssetFromBundle<GameObject>("main", "Prefabs/effects/SquareHighlightSparkleEffects/SquareHighlightSparkle", (prefab) =>
	{
		// Init the effect
		effect = Instantiate(prefab);
		// The effect stays hidden until every side and shader is set up, so a half-configured
		// frame is never drawn.
		effect.SetActive(false);
		effect.transform.parent = transform;
		effect.transform.localPosition = positionOffset;
		effect.transform.localScale = Vector3.one;

		CameraUtils.SetLayerRecursively(effect, (int)layer);

		// The prefab must contain Top, Bot, Left and Right, each with Line001, Line002 and
		// Sparkles; a missing name throws.
		top = effect.transform.Find("Top").gameObject;
		rends.Add(top.transform.Find("Line001").gameObject);
		rends.Add(top.transform.Find("Line002").gameObject);
		bot = effect.transform.Find("Bot").gameObject;
		rends.Add(bot.transform.Find("Line001").gameObject);
		rends.Add(bot.transform.Find("Line002").gameObject);
		left = effect.transform.Find("Left").gameObject;
		rends.Add(left.transform.Find("Line001").gameObject);
		rends.Add(left.transform.Find("Line002").gameObject);
		right = effect.transform.Find("Right").gameObject;
		rends.Add(right.transform.Find("Line001").gameObject);
		rends.Add(right.transform.Find("Line002").gameObject);
	});

		// Sets up values for particle effects.
		// Position values are based on the center of the effects. So these values are being cut in
		// half in order to determine how far out it should be.
		heightPos = height / 2;
		widthPos = width / 2;
		// In the effect, a default height/width value equals to a scale value of 1. Here, the default
		// number for height and width is 128 and 128 equals to 1. Divide heigh/width value by 128 will
		// give us the scale number to use...And here we do it.
		heightScale = height / 128;
		widthScale = width / 128;

		// Considering if height is greater than or equal to width, then add a half of the difference.
		// Therefore, from 480 to 959, the bigger the difference, the more space in between - affecting
		// the look of the effects. However, if from 481 to 640, the increase in space is less obvious.
		// Finally, the sparkle size equation itself was added a 160 to make sure the particle size will
		// be larger than they look initially if we apply the same size as the Reels on Menu button.
		if (height <= width)
		{
			// The expression reduces to the smaller side: (min + 160) / 160 * 32. For 320 that
			// gives 96 at multiplier 1.
			sparkleSize = ((width - (width - height)) + 160) / 160 * 32 * sparkleSizeMultiplier;
			// Thickness follows the smaller dimension's scale: 320 wide gives 2.5 * 1.5 = 3.75.
			highlightThickness = heightScale * highlightThicknessMultiplier * 1.5f;
		}
		else
		{
			sparkleSize = ((height - (height - width)) + 160) / 160 * 32 * sparkleSizeMultiplier;
			highlightThickness = widthScale * highlightThicknessMultiplier * 1.5f;
		}

		// The effects are scale to fit width/height values - the length of the effects are different
		// depending on the width/height values. However, since the initial values has been determined,
		// the max for x/y-axis emission rate are already determined.
		sparkleRateHoriz = width / 4;
		sparkleRateVert = height / 4;

		// Initial sparkle particle velocity values.
		sparkleVelocity1 = sparkleSize * 4;
		sparkleVelocity2 = sparkleVelocity1 * 0.65f;
		sparkleVelocity3 = sparkleVelocity1 * 0.15f;

		// The shader path is built from the highlight enum name and applied to all eight lines.
		yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/" + highlightShaderString + "TwoColorBlend", (shader) =>
			{
				// To save on lines via repeated codes, most of the repeatable code is called in a foreach
				// loop. Used to initially apply shader and textures, which are used by all four sides.
				foreach (GameObject rend in rends)
				{
					rend.transform.GetComponent<Renderer>().material.shader = shader;
					rend.transform.GetComponent<Renderer>().material.mainTexture = highlightTexture;
					rend.transform.GetComponent<Renderer>().material.SetColor("_TintColor", highlightColor);
					rend.transform.GetComponent<Renderer>().material.SetColor("_BlendColor", highlightColor);
				}
			});

		// Initial values for Top
		top.transform.localPosition = new Vector3(0, heightPos, positionOffset.z);
		top.transform.localScale = new Vector3(widthScale, 1, 1);

		sparklesTop = top.transform.Find("Sparkles").transform;
		sparkleHolder = sparklesTop.GetChild(0).transform.GetComponent<ParticleSystem>();

		// The top side sparkles mostly upward and the bottom side mirrors it, each allowing a
		// small drift back toward the frame.
		sparkleVelocityMinX = -sparkleVelocity2;
		sparkleVelocityMaxX = sparkleVelocity2;
		sparkleVelocityMinY = -sparkleVelocity3;
		sparkleVelocityMaxY = sparkleVelocity1;

		yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleSize, sparkleVelocityMinX, sparkleVelocityMaxX, sparkleVelocityMinY, sparkleVelocityMaxY, true, sparkleRateHoriz));

		// Initial values for Bot
		bot.transform.localPosition = new Vector3(0, -heightPos, positionOffset.z);
		bot.transform.localScale = new Vector3(widthScale, 1, 1);

		sparklesBot = bot.transform.Find("Sparkles").transform;
		sparkleHolder = sparklesBot.GetChild(0).transform.GetComponent<ParticleSystem>();

		sparkleVelocityMinX = -sparkleVelocity2;
		sparkleVelocityMaxX = sparkleVelocity2;
		sparkleVelocityMinY = -sparkleVelocity1;
		sparkleVelocityMaxY = sparkleVelocity3;

		yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleSize, sparkleVelocityMinX, sparkleVelocityMaxX, sparkleVelocityMinY, sparkleVelocityMaxY, true, sparkleRateHoriz));

		// Initial values for Left
		left.transform.localPosition = new Vector3(-widthPos, 0, positionOffset.z);
		left.transform.localScale = new Vector3(1, heightScale, 1);

		sparklesLeft = left.transform.Find("Sparkles").transform;
		sparkleHolder = sparklesLeft.GetChild(0).transform.GetComponent<ParticleSystem>();

		// On the left, min and max are given in reversed order, giving outward motion to the left.
		sparkleVelocityMinX = sparkleVelocity3;
		sparkleVelocityMaxX = -sparkleVelocity1;
		sparkleVelocityMinY = -sparkleVelocity2;
		sparkleVelocityMaxY = sparkleVelocity2;

		yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleSize, sparkleVelocityMinX, sparkleVelocityMaxX, sparkleVelocityMinY, sparkleVelocityMaxY, true, sparkleRateVert));

		// Initial values for Right
		right.transform.localPosition = new Vector3(widthPos, 0, positionOffset.z);
		right.transform.localScale = new Vector3(1, heightScale, 1);

		sparklesRight = right.transform.Find("Sparkles").transform;
		sparkleHolder = sparklesRight.GetChild(0).transform.GetComponent<ParticleSystem>();

		sparkleVelocityMinX = -sparkleVelocity3;
		sparkleVelocityMaxX = sparkleVelocity1;
		sparkleVelocityMinY = -sparkleVelocity2;
		sparkleVelocityMaxY = sparkleVelocity2;

		yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleSize, sparkleVelocityMinX, sparkleVelocityMaxX, sparkleVelocityMinY, sparkleVelocityMaxY, true, sparkleRateVert));

		// Each side's pair of lines starts 0.1 s apart, and the side number chooses the direction
		// of travel.
		StartCoroutine(highlightAnim(rends[0], 0.0f, 1));
		StartCoroutine(highlightAnim(rends[1], 0.1f, 1));
		StartCoroutine(highlightAnim(rends[2], 0.0f, 2));
		StartCoroutine(highlightAnim(rends[3], 0.1f, 2));
		StartCoroutine(highlightAnim(rends[4], 0.0f, 3));
		StartCoroutine(highlightAnim(rends[5], 0.1f, 3));
		StartCoroutine(highlightAnim(rends[6], 0.0f, 4));
		StartCoroutine(highlightAnim(rends[7], 0.1f, 4));

		effect.SetActive(true);

		yield return null;
	}

	// Sends particle effects in various directions to create the shine sparkles effect for each sides.
	protected IEnumerator coSetSystem(ParticleSystem ps, Texture sparkleTex, float pSize, float vMinX, float vMaxX, float vMinY, float vMaxY, bool setEmissionRate = false, float rate = 15, bool setToBurst = false)
	{
		// The module struct writes through to the particle system, so assigning its curves changes
		// the system.
		vOverTimeModule = ps.velocityOverLifetime;
		vMinMax.constantMin = vMinX;
		vMinMax.constantMax = vMaxX;
		vOverTimeModule.x = vMinMax;
		vMinMax.constantMin = vMinY;
		vMinMax.constantMax = vMaxY;
		vOverTimeModule.y = vMinMax;

		ps.gameObject.GetComponent<Renderer>().material.mainTexture = sparkleTex;

		// The renderer's material is created per instance here, so the texture and shader change
		// only this system.
		yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/" + sparkleShaderString + "TwoColorBlend", (shader) =>
			{
				ps.gameObject.GetComponent<Renderer>().material.shader = shader;
			});
		ps.startColor = sparkleColor;
		ps.startSize = pSize;

		if (setEmissionRate)
		{
			if (setToBurst)
			{
				// Casting to short truncates the rate; values above 32767 would overflow.
				ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1] { new ParticleSystem.Burst(0, (short)rate, (short)rate) };
				ps.emission.SetBursts(bursts);
			}
			else
			{
				emissionModule = ps.emission;
				vMinMax.constantMin = rate;
				vMinMax.constantMax = rate;
				emissionModule.rate = vMinMax;
			}
		}
	}

	// Used to play GameObject bouncing animations and changing the scale. Depending on which side, the
	// GameObject will either change scale forwards/backwards - x-axis animation, up/down - y-axis
	// animation - based on active side. Turn this to a float array if you have extra settings to add
	// to the effect for greater variations. Also, the delay is this effect is used to set a delay
	// timer for each animations.
	public IEnumerator highlightAnim(GameObject obj, float delay, int sideNum)
	{
		// Setup values for GameObject
		Vector3 objPos = obj.transform.localPosition;
		Vector3 objCachedPos = obj.transform.localPosition;
		float objCachedPosX = objCachedPos.x;
		float objCachedPosY = objCachedPos.y;
		Vector3 objScale = obj.transform.localScale;
		Vector3 objCachedScale = obj.transform.localScale;
		float objCachedScaleY = objCachedScale.y;
		Material mat = obj.GetComponent<Renderer>().material;
		Color cachedColor = mat.GetColor("_TintColor");
		Color startColor = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0);
		Color setColor = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0);
		mat.SetColor("_TintColor", startColor);
		mat.SetColor("_BlendColor", startColor);
		float alphaValue = cachedColor.a;
		float timeIncrement = 0;

		// Allows a delay timer to be setup and used for the animation sequence.
		while (true)
		{
			timeIncrement += Time.deltaTime;

			if (timeIncrement >= delay)
			{
				break;
			}
			yield return null;
		}

		float timeElapse = 0;

		// Setting up cached values as a safety for recorded situation when the object malfunctioned, and
		// caused the effect sprites to disappear.
		obj.transform.localPosition = objCachedPos;
		obj.transform.localScale = objCachedScale;
		mat.SetColor("_TintColor", cachedColor);
		mat.SetColor("_BlendColor", cachedColor);

		// Although not all are used, these values are set up for all four sides so that all that has
		// to be done to have it animate in a designated direction is to change the number that is
		// used for the "sideNum" int parameter. From using the Left and Right sides as an example:
		// cached as the start and the opposite side as the end(direction) the object should go.
		float objEndPosX = objCachedPosX;
		float objStartPosX = objCachedPosX;
		float objEndPosY = objCachedPosY;
		float objStartPosY = objCachedPosY;

		// This part adjusts how far the default highlights go. It will either recede line and fade
		// back 1 or 2 and that'll end the animation.
		switch (sideNum)
		{
			case 1:
				objEndPosX = objCachedPosX;
				objEndPosY = objCachedPosY + (highlightThickness * 2);
				break;

			case 2:
				objEndPosX = objCachedPosX;
				objEndPosY = objCachedPosY - (highlightThickness * 2);
				break;

			case 3:
				objEndPosX = objCachedPosX - (highlightThickness * 2);
				objEndPosY = objCachedPosY;
				break;

			case 4:
				objEndPosX = objCachedPosX + (highlightThickness * 2);
				objEndPosY = objCachedPosY;
				break;
		}

		// Scale is multiplied by the thickness, so 3.75 stretches the line to 3.75 times its
		// cached Y scale.
		float objEndScaleY = objCachedScaleY * highlightThickness;
		float objStartScaleY = objCachedScaleY;

		// Acts as an "Update" function, but tracks timeElapse of 0.15f. During an animation Loop, the
		// y-axis scale of the object gradually changes towards its end value. Simultaneously, the alpha
		// is fading at the same rate while the object is made to change position. All of these
		// information will move, change scale, and fade the animation in the direction that it was
		// decided. "Update" function ends.
		while (timeElapse < 0.15f)
		{
			float posX = Mathf.Lerp(objStartPosX, objEndPosX, timeElapse / 0.15f);
			float posY = Mathf.Lerp(objStartPosY, objEndPosY, timeElapse / 0.15f);
			float scaleY = Mathf.Lerp(objStartScaleY, objEndScaleY, timeElapse / 0.15f);
			objPos.x = posX;
			objPos.y = posY;
			obj.transform.localPosition = objPos;
			objScale.y = scaleY;
			obj.transform.localScale = objScale;
			float alphaTint = Mathf.Lerp(alphaValue, 0.0f, timeElapse / 0.15f);
			setColor.a = alphaTint;
			mat.SetColor("_TintColor", setColor);
			mat.SetColor("_BlendColor", setColor);

			timeElapse += Time.deltaTime;
			yield return null;
		}

		// At the end of the loop, all values are set to their ends.
		setColor.a = 0.0f;
		objPos = new Vector3(objEndPosX, objEndPosY, objCachedPos.z);
		obj.transform.localPosition = objPos;
		objScale = new Vector3(objCachedScale.x, objEndScaleY, objCachedScale.z);
		obj.transform.localScale = objScale;
		mat.SetColor("_TintColor", setColor);
		mat.SetColor("_BlendColor", setColor);
	}
}
