/*
 * Builds and maintains a flat grid mesh whose vertices can be moved through child handle objects.
 * On enable, coOnEnable either reuses an existing "Mesh" child, reading vertex positions from its
 * children and the stored triangle order, or hands off to createPlane. createPlane builds the
 * grid, its triangles, UVs, normals and colours, plus one EffectsVertControlNode handle per
 * vertex. Handles report their moves through vertMovement, which pushes the handles' positions
 * back into the mesh. Update watches density, texture and shader and rebuilds the whole plane
 * through recreatePlane when one changes, while an adjustingPlane flag set during builds holds off
 * moves and rebuild checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
public class EffectsVertControl : MonoBehaviour {
	/// <summary>
	/// Its name picks the shader loaded from the "main" bundle as
	/// "Shaders/&lt;name&gt;TwoColorBlend", e.g. Alpha gives "Shaders/AlphaTwoColorBlend".
	/// </summary>
	public enum ChosenTextureShader
	{
		Additive,
		Alpha,
		Sprite
	}
	
	/// <summary>
	/// Number of grid cells per side; the switches below map OneByOne through TenByTen to
	/// quadDimension 1 through 10.
	/// </summary>
	public enum VertDensity
	{
		OneByOne,
		TwoByTwo,
		ThreeByThree,
		FourByFour,
		FiveByFive,
		SixBySix,
		SevenBySeven,
		EightByEight,
		NineByNine,
		TenByTen
	}
	
	[Space(10)]
	public bool editMode = true;
	
	public Texture texture;
	
	public ChosenTextureShader textureShader = ChosenTextureShader.Alpha;
	/// <summary>
	/// currentTextureShader, currentVertDensity and textureHolder hold the values the current plane
	/// was built with, and Update compares the public fields against them to detect changes.
	/// </summary>
	private ChosenTextureShader currentTextureShader = ChosenTextureShader.Alpha;
	public VertDensity vertexDensity;
	private VertDensity currentVertDensity;
	public Color startColor = Color.white;
	
	/// <summary>
	/// Handle objects, one per vertex, where the list index is the vertex index and matches the
	/// node's objectNum.
	/// </summary>
	public List<GameObject> objectList = new List<GameObject>();
	/// <summary>
	/// Local positions parallel to objectList; vertMovement writes into it and updatePlane refills
	/// it from the handles.
	/// </summary>
	private List<Vector3> vecList = new List<Vector3>();
	/// <summary>
	/// Public so the triangle order is kept with the object; coOnEnable reuses it only when its
	/// length equals quadDimension squared times 6.
	/// </summary>
	public List<int> triList = new List<int>();
	private Vector3[] verts;
	private int[] tris;
	private int triCount;
	
	/// <summary>
	/// Cells per side: the grid has (quadDimension+1) squared vertices and quadDimension squared
	/// times 6 triangle indices, e.g. 3 gives 16 vertices and 54 indices.
	/// </summary>
	private int quadDimension;
	private int vertCount;
	/// <summary>
	/// Half the width and height of one cell, used to centre the grid on the local origin.
	/// </summary>
	private float halfSegmentAmountX;
	private float halfSegmentAmountY;
	private GameObject meshObj;
	private MeshFilter mf;
	private MeshRenderer mr;
	private Mesh m;
	private Material mat;
	private Texture textureHolder;
	private string textureShaderString = string.Empty;
	/// <summary>
	/// Plane size, set in createPlane to texture pixel size times this object's local scale only
	/// when a texture is present; otherwise the earlier value is kept, starting at 1.
	/// </summary>
	private float mainTexWidth = 1f;
	private float mainTexHeight = 1f;
	
	/// <summary>
	/// While true, Update skips its change checks and vertMovement skips updatePlane.
	/// </summary>
	private bool adjustingPlane = true;
	
	void OnEnable(){
		StartCoroutine (coOnEnable ());
	}

	/// <summary>
	/// Reuses a "Mesh" child left from an earlier build and refills its mesh; without one,
	/// createPlane builds from nothing.
	/// </summary>
	protected IEnumerator coOnEnable()
	{
		adjustingPlane = true;

		if (transform.Find ("Mesh")) {
			meshObj = transform.Find ("Mesh").gameObject;
			if (m != null) {
				// Releases any mesh this component still holds before taking the filter's mesh.
				DestroyImmediate (m);
			}

			mf = meshObj.GetComponent<MeshFilter> ();
			mr = meshObj.GetComponent<MeshRenderer> ();
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mr.receiveShadows = false;
			m = mf.mesh;
			
			textureShaderString = textureShader.ToString ();
			
			// The rest of the reuse path runs inside the loader's callback, so it happens only
			// once the shader has been delivered.
			yield return AssetBundleManager.GetAssetFromBundle<Shader>("main",
													"Shaders/" + textureShaderString + "TwoColorBlend",
													(shader) => {
				mr.material = new Material (shader);
				mat = mr.GetComponent<Renderer> ().material;
				
				
				objectList.Clear ();
				vecList.Clear ();
				// Vertex order follows child order under "Mesh", which createPlane creates in
				// index order.
				int childCount = meshObj.transform.childCount;
				for (int i = 0; i < childCount; i++) {
					objectList.Add (meshObj.transform.GetChild (i).gameObject);
					vecList.Add (meshObj.transform.GetChild (i).localPosition);
				}
				
				verts = new Vector3[objectList.Count];
				for (int i = 0; i < verts.Length; i++) {
					Vector3 ver = objectList [i].transform.localPosition;
					verts [i].Set (ver.x, ver.y, ver.z);
				}
				
				m.vertices = verts;
				m.RecalculateBounds ();
				
				switch (vertexDensity) {
				case VertDensity.OneByOne:
					quadDimension = 1;
					break;
					
				case VertDensity.TwoByTwo:
					quadDimension = 2;
					break;
					
				case VertDensity.ThreeByThree:
					quadDimension = 3;
					break;
					
				case VertDensity.FourByFour:
					quadDimension = 4;
					break;
					
				case VertDensity.FiveByFive:
					quadDimension = 5;
					break;
					
				case VertDensity.SixBySix:
					quadDimension = 6;
					break;
					
				case VertDensity.SevenBySeven:
					quadDimension = 7;
					break;
					
				case VertDensity.EightByEight:
					quadDimension = 8;
					break;
					
				case VertDensity.NineByNine:
					quadDimension = 9;
					break;
					
				case VertDensity.TenByTen:
					quadDimension = 10;
					break;
				}
				
				triCount = quadDimension * quadDimension * 2 * 3;
				tris = new int[triCount];
				
				// A stored triangle list of the expected length is taken as matching the chosen
				// density; otherwise recreatePlane destroys the handles and builds a fresh grid,
				// losing their positions.
				if (triList.Count == triCount) {
					for (int i = 0; i < triCount; i++) {
						tris [i] = triList [i];
					}
				
					m.triangles = tris;
					
					//====================================================================// CALCULATE UV COORDS
					
					int rowStart = -1;
					int vertIndex = -1;
					float holderX = -1;
					float holderY = -1;
					// UVs follow the grid layout rather than the moved positions, so the texture
					// stretches with the handles.
					Vector2[] uvs = new Vector2[childCount];
				
					for (int count = 0; count < quadDimension + 1; count++) {
						rowStart = count * (quadDimension + 1);
						for (int col = 0; col < quadDimension + 1; col++) {
							vertIndex = col + rowStart;
							holderX = col * ((1f) / (quadDimension));
							holderY = (quadDimension - count) * ((1f) / (quadDimension));
							uvs [vertIndex].Set (holderX, holderY);
						}
					}
				
					m.uv = uvs;
				
					Vector3[] norms = new Vector3[verts.Length];
					Color[] colors = new Color[verts.Length];
				
					for (int i = 0; i < verts.Length; i++) {
						norms [i] = -Vector3.forward;
						colors [i] = startColor;
					}
				
					m.normals = norms;
					m.colors = colors; 
				
				
					if (texture != null) {
						mat.SetTexture ("_MainTex", texture);
					}
				
					// Records what the reused plane was built with so Update does not rebuild it
					// straight away.
					currentVertDensity = vertexDensity;
				
					textureHolder = texture;
					currentTextureShader = textureShader;
				} else {
					recreatePlane ();
				}
					
				adjustingPlane = false;	
			});
			
		}
		else {
		
		// No mesh child yet, so a fresh grid is built at the chosen density.
		switch (vertexDensity) {
		case VertDensity.OneByOne:
			quadDimension = 1;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.TwoByTwo:
			quadDimension = 2;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.ThreeByThree:
			quadDimension = 3;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.FourByFour:
			quadDimension = 4;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.FiveByFive:
			quadDimension = 5;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.SixBySix:
			quadDimension = 6;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.SevenBySeven:
			quadDimension = 7;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.EightByEight:
			quadDimension = 8;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.NineByNine:
			quadDimension = 9;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.TenByTen:
			quadDimension = 10;
			StartCoroutine(createPlane());
			break;
		}
		}
	}
	
	void OnDisable()
	{
		if (transform.Find ("Mesh").gameObject) {
			meshObj = transform.Find ("Mesh").gameObject;
		}
		
		// Halts any pending build or shader load; the next enable starts over in coOnEnable.
		StopAllCoroutines ();
	}
	
	/// <summary>
	/// At most one rebuild starts per frame: recreatePlane sets adjustingPlane, so the later checks
	/// wait until the new plane is finished.
	/// </summary>
	void Update(){
		if (adjustingPlane == false) {
			if (vertexDensity != currentVertDensity) {
				recreatePlane ();
				currentVertDensity = vertexDensity;
			}
		}
		
		if (adjustingPlane == false) {
			if (texture != textureHolder) {
				recreatePlane ();
				textureHolder = texture;
			}
		}
		
		if (adjustingPlane == false) {
			if (textureShader != currentTextureShader) {
				recreatePlane ();
				currentTextureShader = textureShader;
			}
		}
	}
	
	/// <summary>
	/// Builds a new "Mesh" child from quadDimension, which the caller must set first.
	/// </summary>
	IEnumerator createPlane(){
		adjustingPlane = true;
		
		meshObj = new GameObject();
		meshObj.name = "Mesh";
		meshObj.layer = gameObject.layer;
		meshObj.transform.parent = transform;
		meshObj.transform.localPosition = Vector3.zero;
		meshObj.transform.localRotation = Quaternion.identity;
		mf = meshObj.AddComponent<MeshFilter>();
		mr = meshObj.AddComponent<MeshRenderer>();
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mr.receiveShadows = false;
		
		if (m != null) {
			DestroyImmediate(m);
		}
		
		m = mf.mesh;
		
		textureShaderString = textureShader.ToString();
		
		
		// Waits for the shader; the material, its texture and all geometry below are set up only
		// after this yields.
		yield return AssetBundleManager.GetAssetFromBundle<Shader>("main",
													"Shaders/" + textureShaderString + "TwoColorBlend",
													(shader) => {
			mr.material = new Material(shader);
		});
		
		
		mat = mr.GetComponent<Renderer>().material;
		
		if (texture != null) {
			mat.SetTexture("_MainTex", texture);
			mainTexWidth = texture.width * transform.localScale.x;
			mainTexHeight = texture.height * transform.localScale.y;
			textureHolder = texture;
		}
		
		currentTextureShader = textureShader;
		
		objectList.Clear();
		vecList.Clear();
		
		// Example: quadDimension 2 with no texture (size 1) gives a half cell of 0.25.
		halfSegmentAmountX = (1f / quadDimension) * 0.5f * mainTexWidth;
		halfSegmentAmountY = (1f / quadDimension) * 0.5f * mainTexHeight;
		
		//==============// CALCULATE VERTEX POSITIONS
		
		vertCount = (quadDimension + 1) * (quadDimension + 1);
		verts = new Vector3[vertCount];

		int rowStart = -1;
		int index = -1;
		float vertX = -1;
		float vertY = -1; 

		for(int square = 0 ; square < quadDimension + 1 ; square++){
			rowStart = square * (quadDimension + 1);
			for(int col = 0 ; col < quadDimension + 1 ; col++){
				index = col + rowStart;
				// Columns run left to right and rows top to bottom, centred on zero: with half
				// cell 0.25 and quadDimension 2, columns 0, 1, 2 give x -0.5, 0, 0.5 and rows 0,
				// 1, 2 give y 0.5, 0, -0.5.
				vertX = -(halfSegmentAmountX * (quadDimension - col - col)); 
				vertY = halfSegmentAmountY * (quadDimension - square - square);
				verts[index].Set(vertX, vertY, 0f);
			}
		}
		
		for(int i = 0 ; i < verts.Length ; i++){
			vecList.Add(verts[i]);
		}
		
		m.vertices = verts;
		m.RecalculateBounds();
		
		//==============// CALCULATE TRIANGLE ORDER
		
		int playThrough = 0;
		triCount = quadDimension * quadDimension * 2 * 3;
		tris = new int[triCount];
		
		// index+y is the top-left vertex of the cell. Each cell is TL,TR,BL then BL,TR,BR; with
		// quadDimension 2 the first cell is 0,1,3,3,1,4.
		for(int y = 0 ; y < quadDimension ; y++){
			// Each vertex row holds quadDimension+1 vertices, so the top-left vertex of cell (x,
			// y) is y*(quadDimension+1)+x, which is index+y; with quadDimension 2 the cell at x 0,
			// y 1 gives 3,4,6,6,4,7.
			rowStart = y * quadDimension;
			for(int x = 0 ; x < quadDimension ; x++){
				index = x + rowStart;
				tris[playThrough] = index + y;
                tris[playThrough + 1] = index + y + 1;
                tris[playThrough + 2] = index + y + 1 + quadDimension;
                tris[playThrough + 3] = index + y + 1 + quadDimension;
                tris[playThrough + 4] = index + y + 1;
				tris[playThrough + 5] = index + y + 1 + quadDimension + 1;
				playThrough += 6;
			}
		}
		
		m.triangles = tris;

		// Copies the order into the public list so a later enable can reuse it.
		triList.Clear();
		for(int i = 0 ; i < tris.Length ; i++){
			triList.Add(tris[i]);
		}
		
		Vector3[] norms = new Vector3[vertCount];
		Color[] colors = new Color[vertCount];
		
		for(int i = 0 ; i < verts.Length ; i++){
			norms[i] = -Vector3.forward;
			colors[i] = startColor;
		
			// One handle per vertex, named by index and placed at the vertex position; its
			// objectNum ties its moves back to this vertex.
			GameObject go = new GameObject();
			objectList.Add(go);
			go.name = "Vert" + i;
			go.transform.parent = meshObj.transform;
			go.transform.localPosition = vecList[i];
			go.AddComponent<EffectsVertControlNode>();
			go.GetComponent<EffectsVertControlNode>().objectNum = i;
		}
		
		m.normals = norms;
		
		//====================================================================// CALCULATE UV COORDS
		
		Vector2[] uvs = new Vector2[vertCount];

		for(int pSquare = 0 ; pSquare < quadDimension + 1 ; pSquare++){
			rowStart = pSquare * (quadDimension + 1);
			for(int pNum = 0 ; pNum < quadDimension + 1 ; pNum++){
				index = pNum + rowStart;
				vertX = pNum * ((1f) / (quadDimension));
				// The top row gets v 1 and the left column u 0, matching the vertex layout above;
				// quadDimension 2 gives u 0, 0.5, 1 across a row.
				vertY = (quadDimension - pSquare) * ((1f) / (quadDimension));
				uvs[index].Set(vertX, vertY);
			}
		}
		
		m.uv = uvs;

		m.colors = colors;

		adjustingPlane = false;
		
		yield return null;		
	}
	
	/// <summary>
	/// Copies every handle's current local position into the mesh and vecList, so the handles' own
	/// transforms decide the final vertex positions.
	/// </summary>
	private void updatePlane(){
		adjustingPlane = true;
		vecList.Clear();
		verts = new Vector3[objectList.Count];
		for(int i = 0 ; i < verts.Length ; i++){
			Vector3 ver = objectList[i].transform.localPosition;
			verts[i].Set(ver.x, ver.y, ver.z);
			vecList.Add(verts[i]);
		}
		m.vertices = verts;
		m.RecalculateBounds();
		adjustingPlane = false;
	}
	
	/// <summary>
	/// Destroys every handle and the mesh object, then builds a new grid at the chosen density;
	/// createPlane clears objectList before refilling it.
	/// </summary>
	private void recreatePlane(){
		adjustingPlane = true;
		for(int i = 0 ; i < objectList.Count ; i++){
			removeObject(objectList[i].gameObject);
		}
		
		removeObject(meshObj);
		
		switch (vertexDensity) {
		case VertDensity.OneByOne:
			quadDimension = 1;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.TwoByTwo:
			quadDimension = 2;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.ThreeByThree:
			quadDimension = 3;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.FourByFour:
			quadDimension = 4;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.FiveByFive:
			quadDimension = 5;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.SixBySix:
			quadDimension = 6;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.SevenBySeven:
			quadDimension = 7;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.EightByEight:
			quadDimension = 8;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.NineByNine:
			quadDimension = 9;
			StartCoroutine(createPlane());
			break;
			
		case VertDensity.TenByTen:
			quadDimension = 10;
			StartCoroutine(createPlane());
			break;
		}
	}

	/// <summary>
	/// Destroys the object and, if it has a MeshFilter, the mesh it holds; Destroy takes effect at
	/// the end of the frame.
	/// </summary>
	void removeObject(GameObject obj){
		MeshFilter filter = obj.GetComponent<MeshFilter> ();
		if (filter != null) {
			Destroy (filter.mesh);
		}
		Destroy (obj);
	}

	/// <summary>
	/// Called by a node when its handle moves; objNum indexes vecList, and an index past the end
	/// only logs a warning.
	/// </summary>
	public void vertMovement(GameObject obj, Vector3 pos){
		int objNum = obj.GetComponent<EffectsVertControlNode> ().objectNum;
		if (vecList.Count > objNum) {
			vecList.RemoveAt (objNum);
			vecList.Insert (objNum, pos);
		} else {
			Trace.TraceWarning ("vertMovement - trying to remove index " + objNum + ", but we only have " + vecList.Count + " elements.");
		}
		if (!adjustingPlane) {
			updatePlane ();
		}
	}
}
