/*
 * Drives one vertex handle of an EffectsVertControl grid. Start finds the parent mesh object and
 * the controller above it and makes sure a MeshFilter and MeshRenderer exist; coStart then loads a
 * shader and a material from the "main" bundle and builds a red-tinted 6 by 6 quad as a visible
 * marker. Each frame Update shows the marker only in the controller's edit mode and, in either
 * mode, reports any change in local position to vertMovement.
 */
using System.Collections;
using UnityEngine;

public class EffectsVertControlNode : MonoBehaviour {
	/// <summary>
	/// Vertex index this handle stands for, set by createPlane.
	/// </summary>
	public int objectNum;
	EffectsVertControl vertControlObject;
	
	private GameObject meshObject;
	private MeshFilter mf;
	private MeshRenderer mr;
	private Mesh m;
	private Vector3 prevPos, curPos;
	private Material nodeMaterial;
	private Vector3[] verts;
	
	void Start ()
	{	
		meshObject = transform.parent.gameObject;
		vertControlObject = meshObject.GetComponentInParent<EffectsVertControl>();
		// Starting position, so only later moves are reported.
		prevPos = transform.localPosition;
		
		if (gameObject.GetComponent<MeshFilter>() != null) {
			mf = gameObject.GetComponent<MeshFilter>();
		}
		else {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		
		if (gameObject.GetComponent<MeshRenderer>() != null) {
			mr = gameObject.GetComponent<MeshRenderer>();
		}
		else {
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		
		StartCoroutine (coStart ());
	}
	
	protected IEnumerator coStart()
	{
		Shader materialShader = null;
		yield return AssetBundleManager.GetAssetFromBundle<Shader>( "main",
																	"Shaders/AlphaTwoColorBlend",
																	( shader ) => {
			materialShader = shader;
		} );

		Coroutine<Material> matCor = AssetBundleManager.GetAssetFromBundle<Material>( "main",
																	"Prefabs/Effects/Materials/BoxSparkleTrailMat" );
		
		yield return matCor.coroutine;

		nodeMaterial = matCor.Value;
		mr.material = nodeMaterial;
		// The bundled material is kept, but its shader is replaced by the loaded one before the
		// tint is set.
		mr.material.shader = materialShader;
		mr.material.SetColor("_TintColor", Color.red);
		
		m = mf.mesh;
		
		verts = new Vector3[4];
		verts[0] = new Vector3(-3, 3, 0);
		verts[1] = new Vector3(3, 3, 0); 
		verts[2] = new Vector3(-3, -3, 0); 
		verts[3] = new Vector3(3, -3, 0); 
		
		m.vertices = verts;
		
		int[] tris = new int [6];
		// Same winding as the grid triangles: top-left, top-right, bottom-left, then bottom-left,
		// top-right, bottom-right.
		tris[0] = 0;
		tris[1] = 1;
		tris[2] = 2;
		tris[3] = 2;
		tris[4] = 1;
		tris[5] = 3;
		
		m.triangles = tris;
		
		Vector3[] norms = new Vector3[4];
		norms[0] = -Vector3.forward;
		norms[1] = -Vector3.forward;
		norms[2] = -Vector3.forward;
		norms[3] = -Vector3.forward;
		
		m.normals = norms;
		
		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(0, 1);
		uvs[1] = new Vector2(1, 1); 
		uvs[2] = new Vector2(0, 0); 
		uvs[3] = new Vector2(1, 0);
		
		m.uv = uvs;
	}
	
	void Update () {
		if (vertControlObject.editMode == true) {
			if (mr.enabled != true) {
				mr.enabled = true;
			}
			curPos = transform.localPosition;
			// Moves are reported even while the controller is rebuilding; vertMovement then stores
			// the position without updating the mesh.
			if (curPos != prevPos) {
				vertControlObject.vertMovement (transform.gameObject, transform.localPosition);
				prevPos = vertControlObject.objectList [objectNum].transform.localPosition;
			}
		} else {
			if (mr.enabled != false) {
				mr.enabled = false;
			}
			curPos = transform.localPosition;
			if (curPos != prevPos) {
				vertControlObject.vertMovement (transform.gameObject, transform.localPosition);
				prevPos = vertControlObject.objectList [objectNum].transform.localPosition;
			}
		}
		
		if(transform.gameObject.activeInHierarchy == false){
			transform.gameObject.SetActive(true);
		}
	}
}
