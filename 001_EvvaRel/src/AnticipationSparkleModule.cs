/*
 * Builds an anticipation frame effect at runtime. On enable it loads a prefab from an asset
 * bundle, offsets and scales it from the inspector values, and looks up its edge and corner
 * children by name. It gives every child renderer the sparkle texture and the chosen layer, then
 * coSetSystem sets up the four edge particle systems with velocity, size, colour, shader and a
 * steady emission rate. The outcome picks what plays next: a win gives the corner systems one-shot
 * bursts and starts two highlightAnim coroutines on each corner highlight, while a lose starts one
 * on each edge highlight. Fields such as the shader name strings, vMinMax and highlightThickness
 * are filled in init before coSetSystem and highlightAnim read them, and disabling the component
 * destroys the prefab instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnticipationSparkleModule : MonoBehaviour
{

	[Space(10)]
	public ObjectLayer layer = ObjectLayer.Effects;
	
	[Space(10)]
	public ChosenOutcome anticipationOutcome;
	/// <summary>
	/// Copied from anticipationOutcome in OnEnable; true sends init down the win branch and false
	/// down the lose branch.
	/// </summary>
	bool selectionOutcome = false;

	[Tooltip("Offsets the local position of this object")]
	[Space(10)]
	public Vector3 positionOffset;
	
	[Tooltip("Sets the height(y-axis scale)")]
	public float height = 960;

	[Tooltip("Sets the width(x-axis scale)")]
	public float width = 320;

	[Tooltip("Sets the sprite for the sparkles")]
	[Space(10)]
	public Texture sparkleTexture;

	[Tooltip("Sets the sprite for the sparkles")]
	public Texture secondarySparkleTexture;
	
	[Tooltip("Sets the color of the sparkles")]
	public Color sparkleColor = Color.white;

	[Tooltip("Sets the sparkle's shader")]
	public ChosenSparkleShader selectSparkleShader;
	/// <summary>
	/// Set in init from selectSparkleShader before any coSetSystem call, which splices it into the
	/// shader path.
	/// </summary>
	string sparkleShaderString = string.Empty;

	[Tooltip("\tAdjusts the size of all of the individual particles. This is a multiplier value: 1 is the default amount(100%), while setting this to 2 will double(200%) the size\t")]
	public float sparkleSizeMultiplier = 1.0f;

	[Tooltip("Sets the sprite for the highlight")]
	[Space(10)]
	public Texture highlightTexture;

	[Tooltip("Sets the color of the highlight")]
	public Color highlightColor = new Color(1, 1, 1, 0.5f);

	[Tooltip("Sets the highlight's shader")]
	public ChosenHighlightShader selectHighlightShader;
	/// <summary>
	/// Set in init from selectHighlightShader before highlightAnim builds its shader path from it.
	/// </summary>
	string highlightShaderString = string.Empty;

	[Tooltip("\tAdjusts the thickness of the highlight. This is a multiplier value: 1 is the default amount(100%), while setting this to 2 will double(200%) the size\t")]
	public float highlightThicknessMultiplier = 1.0f;

	/// <summary>
	/// Holds every child that init styles, 20 objects in all: 4 edge sparkles, the 4 edge parents,
	/// 4 corner sparkles, 4 corner highlights and 4 edge highlights.
	/// </summary>
	List<GameObject> rends = new List<GameObject>();
	/// <summary>
	/// shutDownObjs holds the four edge sparkle systems, winObjs the corner sparkles and
	/// highlights, and loseObjs the edge highlights. init clears all four lists before refilling
	/// them, so a second enable does not add duplicates.
	/// </summary>
	List<GameObject> shutDownObjs = new List<GameObject>();
	List<GameObject> winObjs = new List<GameObject>();
	List<GameObject> loseObjs = new List<GameObject>();

	GameObject effect;
	GameObject top;
	GameObject bot;
	GameObject left;
	GameObject right;
	GameObject topLeft;
	GameObject topRight;
	GameObject botRight;
	GameObject botLeft;

	Transform sparklesTop;
	Transform sparklesBot;
	Transform sparklesLeft;
	Transform sparklesRight;
	Transform sparklesTopLeft;
	Transform sparklesTopRight;
	Transform sparklesBotLeft;
	Transform sparklesBotRight;
	/// <summary>
	/// Scratch curve that coSetSystem reuses for x velocity, y velocity and emission rate.
	/// MinMaxCurve is a struct, so each assignment to a module stores a copy, and changing vMinMax
	/// afterwards leaves the earlier settings as they were.
	/// </summary>
	ParticleSystem.MinMaxCurve vMinMax = new ParticleSystem.MinMaxCurve();

	private Vector3 objPosHolder;
	private Vector3 objScaleHolder;
	private Color objColorHolder;
	private ParticleSystem sparkleHolder;

	private float heightPos;
	private float widthPos;
	private float heightScale;
	private float widthScale;

	private float sparkleSize;
	private float sparkleBurstSize;

	private float sparkleRateHoriz;
	private float sparkleRateVert;

	private float sparkleVelocityHoriz;
	private float sparkleVelocityVert;

	private float sparkleVelocityMinX;
	private float sparkleVelocityMaxX;
	private float sparkleVelocityMinY;
	private float sparkleVelocityMaxY;

	private int sparkleBurstRateHoriz;
	private int sparkleBurstRateVert;
	/// <summary>
	/// highlightThicknessMultiplier / 30, about 0.033 at the default multiplier. highlightAnim uses
	/// it both as a slide distance factor and as a Y scale factor.
	/// </summary>
	private float highlightThickness;

	private Vector3 sparkleScaleHeight;
	private Vector3 sparkleScaleWidth;

	ParticleSystem.EmissionModule emissionModule;
	ParticleSystem.VelocityOverLifetimeModule vOverTimeModule;

	public enum ChosenOutcome
	{
		AnticipationWin,
		AnticipationLose
	}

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
	/// Members without a value count up from the previous one, so Subview is 9, Effects 15, TopUI
	/// 16 and Reels_BG 17. init casts the chosen value to int and passes it as the layer index.
	/// </summary>
	public enum ObjectLayer 
	{
		Default, Transparent, Main=8, Subview,
		Menu, Menu_Tables, Slider, Dialog, Dialog_Mask, Effects, TopUI, 
		Reels_BG, World3d=20, Strip=18, UIDialog=21, Progressive=25
	}
	
	/// <summary>
	/// Runs on every enable, so each activation rebuilds the whole effect from a freshly loaded
	/// prefab.
	/// </summary>
	void OnEnable() 
	{
		switch(anticipationOutcome)
		{
		case ChosenOutcome.AnticipationWin:
			selectionOutcome = true;
			break;
		case ChosenOutcome.AnticipationLose:
			selectionOutcome = false;
			break;
		}
		StartCoroutine(init());
	}

	/// <summary>
	/// Removes the instance that init created, so the next enable does not leave an older copy
	/// behind.
	/// </summary>
	void OnDisable() 
	{	
		if(effect != null){
			Destroy(effect);
		}
	}
	
	IEnumerator init ()
	{	
		// Only the callback sets effect. Everything after the one-frame wait reads effect, so it
		// relies on the asset having arrived by the end of this frame.
		AssetBundleManager.GetAssetFromBundle<GameObject>("slot_lib", "SizzleEffects/SizzleEffectsPrefab", prefab => { effect = Instantiate(prefab); });
		yield return new WaitForEndOfFrame();
		
		//Set sizes from inspector
		heightPos = positionOffset.y;
		widthPos = positionOffset.x;
		heightScale = height;
		widthScale = width;
		// Example: a multiplier of 2 gives a steady sparkle size of 0.1 and a corner burst size of
		// 0.15.
		sparkleSize = 0.05f * sparkleSizeMultiplier;
		sparkleBurstSize = 0.075f * sparkleSizeMultiplier;

		sparkleBurstRateHoriz = 15;
		sparkleBurstRateVert = 10;
		sparkleRateHoriz = 15;
		sparkleRateVert = 10;

		sparkleVelocityHoriz = 0.5f;
		sparkleVelocityVert = 0.2f;

		sparkleScaleHeight = effect.transform.localScale;
		sparkleScaleWidth = effect.transform.localScale;
		
		// At the default multiplier of 1 this is about 0.033, so a highlight slides about 0.067 in
		// highlightAnim.
		highlightThickness = highlightThicknessMultiplier / 30;
		
		// The child names must match the prefab hierarchy exactly. Find returns null for a missing
		// child, and reading .gameObject from it would then throw.
		top = effect.transform.Find("Top").gameObject;
		bot = effect.transform.Find("Bot").gameObject;
		left = effect.transform.Find("Left").gameObject;
		right = effect.transform.Find("Right").gameObject;
		topLeft = effect.transform.Find("TopLeft").gameObject;
		topRight = effect.transform.Find("TopRight").gameObject;
		botRight = effect.transform.Find("BotRight").gameObject;
		botLeft = effect.transform.Find("BotLeft").gameObject;
		
		rends.Clear();
		shutDownObjs.Clear();
		winObjs.Clear();
		loseObjs.Clear();

		//Get individual Sparkles and highlights and add them to rends list for shutlist
		sparklesTop = top.transform.Find("SparklesTop");
		rends.Add(sparklesTop.transform.gameObject);
		shutDownObjs.Add(sparklesTop.transform.gameObject);
		sparklesBot = bot.transform.Find("SparklesBot");
		rends.Add(sparklesBot.transform.gameObject);
		shutDownObjs.Add(sparklesBot.transform.gameObject);
		sparklesLeft = left.transform.Find("SparklesLeft");
		rends.Add(sparklesLeft.transform.gameObject);
		shutDownObjs.Add(sparklesLeft.transform.gameObject);
		sparklesRight = right.transform.Find("SparklesRight");
		rends.Add(sparklesRight.transform.gameObject);
		shutDownObjs.Add(sparklesRight.transform.gameObject);

		// The edge parents also get the texture and the layer. The corner parents are not added,
		// so only their children are styled.
		rends.Add(top);
		rends.Add(bot);
		rends.Add(left);
		rends.Add(right);
		
		//Get Winning sparkles and highlights and add them to rends list for result list
		//TopLeft
		sparklesTopLeft = topLeft.transform.Find("SparklesTopLeft");
		rends.Add(sparklesTopLeft.transform.gameObject);
		winObjs.Add(sparklesTopLeft.transform.gameObject);
		Transform highlightTopLeft = topLeft.transform.Find("HighlightTopLeft");
		rends.Add(highlightTopLeft.transform.gameObject);
		winObjs.Add(highlightTopLeft.transform.gameObject);
		//TopRight
		sparklesTopRight = topRight.transform.Find("SparklesTopRight");
		rends.Add(sparklesTopRight.transform.gameObject);
		winObjs.Add(sparklesTopRight.transform.gameObject);
		Transform highlightTopRight = topRight.transform.Find("HighlightTopRight");
		rends.Add(highlightTopRight.transform.gameObject);
		winObjs.Add(highlightTopRight.transform.gameObject);
		//BotLeft
		sparklesBotLeft = botLeft.transform.Find("SparklesBotLeft");
		rends.Add(sparklesBotLeft.transform.gameObject);
		winObjs.Add(sparklesBotLeft.transform.gameObject);
		Transform highlightBotLeft = botLeft.transform.Find("HighlightBotLeft");
		rends.Add(highlightBotLeft.transform.gameObject);
		winObjs.Add(highlightBotLeft.transform.gameObject);
		//BotRight
		sparklesBotRight = botRight.transform.Find("SparklesBotRight");
		rends.Add(sparklesBotRight.transform.gameObject);
		winObjs.Add(sparklesBotRight.transform.gameObject);
		Transform highlightBotRight = botRight.transform.Find("HighlightBotRight");
		rends.Add(highlightBotRight.transform.gameObject);
		winObjs.Add(highlightBotRight.transform.gameObject);

		//Get Losing Highlights and add it to rends list for result list
		Transform highlightTop = top.transform.Find("HighlightTop");
		rends.Add(highlightTop.transform.gameObject);
		loseObjs.Add(highlightTop.transform.gameObject);
		Transform highlightBot = bot.transform.Find("HighlightBot");
		rends.Add(highlightBot.transform.gameObject);
		loseObjs.Add(highlightBot.transform.gameObject);
		Transform highlightLeft = left.transform.Find("HighlightLeft");
		rends.Add(highlightLeft.transform.gameObject);
		loseObjs.Add(highlightLeft.transform.gameObject);
		Transform highlightRight = right.transform.Find("HighlightRight");
		rends.Add(highlightRight.transform.gameObject);
		loseObjs.Add(highlightRight.transform.gameObject);

		//Assign sprites to the objects
		for(int i = 0; i < rends.Count; i++)
		{
			rends[i].GetComponent<Renderer >().material.mainTexture = sparkleTexture;
		}
		
		// The offset is added to the prefab's own local position, and the scale becomes width by
		// height with z kept, so the defaults give 320 by 960.
		objPosHolder =effect.transform.localPosition + positionOffset;
		objScaleHolder = new Vector3(width, height, effect.transform.localScale.z);
		objColorHolder = new Color(sparkleColor.r, sparkleColor.g, sparkleColor.b, sparkleColor.a);

		effect.transform.localPosition = objPosHolder;
		effect.transform.localScale = objScaleHolder;

		// Sets layers one object at a time, waiting for each call to finish and passing the
		// already offset position of effect.
		for(int i = 0; i < rends.Count; i++)
		{
			yield return StartCoroutine(
				CommonDataManager.SetGameObjectLayer(rends[i], effect.transform.localPosition, (int)layer));
		}

		//Select sparkle shader
		switch(selectSparkleShader)
		{

		case ChosenSparkleShader.Additive:
			sparkleShaderString = "Additive";
			break;
		
		case ChosenSparkleShader.Alpha:
			sparkleShaderString = "Alpha";
			break;

		}
		
		//Select highlight shader
		switch(selectHighlightShader)
		{

		case ChosenHighlightShader.Additive:
			highlightShaderString = "Additive";
			break;

		case ChosenHighlightShader.Alpha:
			highlightShaderString = "Alpha";
			break;

		}

		//Set Sparkle System properties
		yield return StartCoroutine(coSetSystem(sparklesTop.GetComponent<ParticleSystem>(), sparkleTexture, sparkleSize, -sparkleVelocityHoriz, sparkleVelocityHoriz, 0, 0, true, 15, false));
		yield return StartCoroutine(coSetSystem(sparklesBot.GetComponent<ParticleSystem>(), sparkleTexture, sparkleSize, -sparkleVelocityHoriz, sparkleVelocityHoriz, 0, 0, true, 15, false));
		yield return StartCoroutine(coSetSystem(sparklesLeft.GetComponent<ParticleSystem>(), sparkleTexture, sparkleSize, 0, 0, -sparkleVelocityVert, sparkleVelocityVert, true, 10, false));
		yield return StartCoroutine(coSetSystem(sparklesRight.GetComponent<ParticleSystem>(), sparkleTexture, sparkleSize, 0, 0, -sparkleVelocityVert, sparkleVelocityVert, true, 10, false));
		
		//Win Result
		if(selectionOutcome == true){
			//Turn on Sparkle Bursts
			foreach (GameObject sparkle in winObjs){
				if(sparkle == sparklesTopLeft.gameObject){
					sparkleHolder = sparklesTopLeft.GetComponent<ParticleSystem>();
					// Each corner bursts sparkleBurstRateVert + 2 = 12 particles at once, larger
					// than the edge sparkles. Here x ranges from 0 to 0.3 and y has constantMin
					// 0.3 and constantMax 0. The other corners flip the signs.
					yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleBurstSize, 0, 0.3f, 0.3f, 0, true, sparkleBurstRateVert+2, true));
				}
				else if(sparkle == sparklesTopRight.gameObject){
					sparkleHolder = sparklesTopRight.GetComponent<ParticleSystem>();
					yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleBurstSize, -0.3f, 0, 0.3f, 0, true, sparkleBurstRateVert+2, true));
				}
				else if(sparkle == sparklesBotLeft.gameObject){
					sparkleHolder = sparklesBotLeft.GetComponent<ParticleSystem>();
					yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleBurstSize, 0, 0.3f, -0.3f, 0, true, sparkleBurstRateVert+2, true));
				}
				else if(sparkle == sparklesBotRight.gameObject){
					sparkleHolder = sparklesBotRight.GetComponent<ParticleSystem>();
					yield return StartCoroutine(coSetSystem(sparkleHolder, sparkleTexture, sparkleBurstSize, -0.3f, 0, -0.3f, 0, true, sparkleBurstRateVert+2, true));
				}
			}
			//Turn on Highlight
			foreach (GameObject highlight in winObjs){
				if(highlight == highlightTopLeft.gameObject){
					StartCoroutine(highlightAnim(highlightTopLeft.gameObject, 0.0f, 1));
					StartCoroutine(highlightAnim(highlightTopLeft.gameObject, 0.3f, 3));
				}
				else if(highlight == highlightTopRight.gameObject){
					StartCoroutine(highlightAnim(highlightTopRight.gameObject, 0.0f, 1));
					StartCoroutine(highlightAnim(highlightTopRight.gameObject, 0.3f, 4));
				}
				else if(highlight == highlightBotLeft.gameObject){
					StartCoroutine(highlightAnim(highlightBotLeft.gameObject, 0.0f, 2));
					StartCoroutine(highlightAnim(highlightBotLeft.gameObject, 0.3f, 3));
				}
				else if(highlight == highlightBotRight.gameObject){
					StartCoroutine(highlightAnim(highlightBotRight.gameObject, 0.0f, 2));
					StartCoroutine(highlightAnim(highlightBotRight.gameObject, 0.3f, 4));
				}
			}
		}
		//Lose Result
		else if(selectionOutcome == false){
			//Turn on Highlight
			foreach (GameObject highlight in loseObjs){
				if(highlight == highlightTop.gameObject){
					StartCoroutine(highlightAnim(highlightTop.gameObject, 0.05f, 2));
				}
				else if(highlight == highlightBot.gameObject){
					StartCoroutine(highlightAnim(highlightBot.gameObject, 0.0f, 1));
				}
				else if(highlight == highlightLeft.gameObject){
					StartCoroutine(highlightAnim(highlightLeft.gameObject, 0.0f, 4));
				}
				else if(highlight == highlightRight.gameObject){
					StartCoroutine(highlightAnim(highlightRight.gameObject, 0.05f, 3));
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the velocity-over-lifetime x and y ranges through the shared vMinMax, sets the
	/// texture, then waits for the shader load before setting start colour and size. It then either
	/// replaces the bursts with a single burst at time 0 or sets a constant emission rate.
	/// vOverTimeModule and emissionModule are shared fields, so calls should not overlap.
	/// </summary>
	protected IEnumerator coSetSystem(ParticleSystem ps, Texture sparkleTex, float pSize, float vMinX, float vMaxX, float vMinY, float vMaxY, bool setEmissionRate = false, float rate = 15,  bool setToBurst = false){

		vOverTimeModule = ps.velocityOverLifetime;

		vMinMax.constantMin = vMinX;
		vMinMax.constantMax = vMaxX;
		vOverTimeModule.x = vMinMax;

		vMinMax.constantMin = vMinY;
		vMinMax.constantMax = vMaxY;
		vOverTimeModule.y = vMinMax;
				
		ps.gameObject.GetComponent<Renderer >().material.mainTexture = sparkleTex;
		// Example: the Additive choice loads "Shaders/AdditiveTwoColorBlend", and the callback
		// assigns that shader to this renderer's material.
		yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/"+sparkleShaderString+"TwoColorBlend", shader => { ps.gameObject.GetComponent<Renderer >().material.shader = shader; }, false, false, false, true);

		ps.startColor = sparkleColor;
		ps.startSize = pSize;
		// With setEmissionRate false, the emission settings are left as the prefab had them.
		if(setEmissionRate == true){
			if(setToBurst == true){
				// The burst has equal min and max counts, so a rate of 12 emits exactly 12
				// particles at the start. The float rate is cast to short, which drops any
				// fraction.
				ParticleSystem.Burst[] mBurst = new ParticleSystem.Burst[1];
				mBurst[0].time = 0.0f;
				mBurst[0].minCount = (short)rate;
				mBurst[0].maxCount = (short)rate;
				ps.emission.SetBursts(mBurst);
			}
			else{
				// The same scratch curve, now holding rate for both min and max, becomes the
				// continuous emission rate.
				emissionModule = ps.emission;

				vMinMax.constantMin = rate;
				vMinMax.constantMax = rate;
				emissionModule.rate = vMinMax;
			}
		}
	}
	
	/// <summary>
	/// Gives the object the highlight texture, colour and shader, hides it, waits 2 s plus delay,
	/// then plays twice. Each play snaps back to the cached state, then over 0.15 s slides
	/// 2 × highlightThickness toward sideNum, shrinks Y scale and fades to alpha 0. Sides 1/2 move
	/// +y/-y and 3/4 move -x/+x. Any other sideNum only shrinks and fades.
	/// </summary>
	public IEnumerator highlightAnim(GameObject obj, float delay, int sideNum){
		
		// Position and scale are read before the first yield. Coroutines started in the same frame
		// on one object therefore all record the same starting pose.
		Vector3 objPos = obj.transform.localPosition;
		Vector3 objCachedPos = obj.transform.localPosition;
		float objCachedPosX = objCachedPos.x;
		float objCachedPosY = objCachedPos.y;
		
		Vector3 objScale = obj.transform.localScale;
		Vector3 objCachedScale = obj.transform.localScale;
		float objCachedScaleY = objCachedScale.y;
		
		Material mat = obj.GetComponent<Renderer >().material;
		mat.mainTexture = highlightTexture;
		// The highlight colour goes to _TintColor. Its alpha is the peak alpha of each play.
		Color cachedColor = highlightColor;
		Color startColor = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0.0f);
		Color setColor = new Color(cachedColor.r, cachedColor.g, cachedColor.b, 0.0f);
		mat.SetColor("_TintColor", startColor);
		mat.SetColor("_BlendColor", startColor);
		yield return AssetBundleManager.GetAssetFromBundle<Shader>("main", "Shaders/"+highlightShaderString+"TwoColorBlend", shader => { mat.shader = shader; }, false, false, false, true);
		
		// This is the peak alpha of each play, 0.5 with the default highlightColor.
		float alphaValue = cachedColor.a;
		
		//Delay then Play highlight twice
		float timeIncrement = 0.0f;
		// The wait adds up deltaTime until 2 s plus the delay, for example at least 2.3 s for a
		// delay of 0.3. The highlight stays at alpha 0 meanwhile.
		float finalHighlightDelay = 2.0f + delay;
		while(true){
			timeIncrement += Time.deltaTime;
			if(timeIncrement >= finalHighlightDelay)
				break;
			yield return null;
		}
		// Each pass resets the pose and full colour first, so the second play repeats the first
		// instead of continuing from where the first ended.
		for(int i = 0; i < 2; i++){
			float timeElapse = 0.0f;
			obj.transform.localPosition = objCachedPos;
			obj.transform.localScale = objCachedScale;
			mat.SetColor("_TintColor", cachedColor);
			mat.SetColor("_BlendColor", cachedColor);
			
			float objEndPosX = objCachedPosX;
			float objStartPosX = objCachedPosX;
			float objEndPosY = objCachedPosY;
			float objStartPosY = objCachedPosY;
			float animationTime = 0.15f;
			
			switch(sideNum){
			case 1:
				objEndPosX = objCachedPosX;
				objEndPosY = objCachedPosY+highlightThickness*2.0f;
				break;
			
			case 2:
				objEndPosX = objCachedPosX;
				objEndPosY = objCachedPosY-highlightThickness*2.0f;
				break;
			
			case 3:
				objEndPosX = objCachedPosX-highlightThickness*2.0f;
				objEndPosY = objCachedPosY;
				break;
			
			case 4:
				objEndPosX = objCachedPosX+highlightThickness*2.0f;
				objEndPosY = objCachedPosY;
				break;
			}
			
			// The end Y scale is the cached Y times highlightThickness. With a cached Y of 1 and
			// the default multiplier, it shrinks to about 0.033.
			float objEndScaleY = objCachedScaleY*highlightThickness;
			float objStartScaleY = objCachedScaleY;
			
			// The factor is timeElapse / 0.15 and time advances after the set, so the first frame
			// draws at 0. At 0.075 s the object is halfway along and alpha has gone from 0.5 to
			// 0.25.
			while( timeElapse < animationTime)
			{
				var posX = Mathf.Lerp(objStartPosX, objEndPosX, timeElapse / animationTime);
				var posY = Mathf.Lerp(objStartPosY, objEndPosY, timeElapse / animationTime);
				var scaleY = Mathf.Lerp(objStartScaleY, objEndScaleY, timeElapse / animationTime);
				objPos.x = posX;
				objPos.y = posY;
				obj.transform.localPosition = objPos;
				objScale.y = scaleY;
				obj.transform.localScale = objScale;
				var alphaTint = Mathf.Lerp(alphaValue, 0.0f, timeElapse / animationTime);
				setColor.a = alphaTint;
				mat.SetColor("_TintColor", setColor);
				mat.SetColor("_BlendColor", setColor);
				timeElapse += Time.deltaTime;
				yield return null;
			}
			// The last frame's factor stays below 1, so the end position, end scale and zero alpha
			// are written exactly once the loop ends.
			setColor.a = 0.0f;
			objPos = new Vector3(objEndPosX, objEndPosY, objCachedPos.z);
			obj.transform.localPosition = objPos;
			objScale = new Vector3(objCachedScale.x, objEndScaleY, objCachedScale.z);
			obj.transform.localScale = objScale;
			mat.SetColor("_TintColor", setColor);
			mat.SetColor("_BlendColor", setColor);
		}
	}
}
