/*
 * Builds a flat pie-slice mesh from a tk2d sprite so a wheel wedge can take its texture from a
 * sprite collection. Build replaces the mesh, calls rebuild to fill the vertex, triangle and UV
 * arrays, then uploads them with colours and the sprite's material. The tk2d update hooks only
 * look up components, recolour or report the vertex count, so geometry changes from editing
 * center, angle, radius or interpolation appear only after Build runs again.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class WheelWedge : tk2dBaseSprite
{
    private Color32[] meshColors;
    private Mesh mesh;
    private MeshRenderer mRenderer;
    private MeshFilter filter;
    private int[] tris;
    private Vector3[] verts;
    private Vector2[] UVs;
    
    public Vector3 center;
    public float angle;
    public float radius;
    public int interpolation;
    public int centerUVIndex = 3;
    public int outerUVIndex1 = 2; //even
    public int outerUVIndex2 = 1; //odd
    
    void Awake()
    {
        base.Awake();
        
        mesh = new Mesh();
        mesh.hideFlags = HideFlags.DontSave;
        this.GetComponent<MeshFilter>().mesh = mesh;
        
        if (Collection) 
        {
            // An out-of-range sprite id is reset to 0 so the UV lookups in rebuild stay inside the
            // collection.
            if (_spriteId < 0 || _spriteId >= Collection.Count)
                _spriteId = 0;
            Build();
        }
    }
    
    void findComponents()
    {
        if( mRenderer == null )
            mRenderer = gameObject.GetComponent<MeshRenderer>();
        if( filter == null )
            filter = gameObject.GetComponent<MeshFilter>();
    }
    
    protected void UpdateColorsImpl()
    {
        SetColors(meshColors);
        mesh.colors32 = meshColors;
    }
    
    protected override void UpdateColors()
    {
        findComponents();
        UpdateColorsImpl();
    }
    
    protected override void UpdateVertices()
    {
        findComponents();
    }
    
    protected override void UpdateGeometry()
    {
        findComponents();
    }
    
    protected override int GetNumVertices()
    {
        findComponents();
        // verts only exists once rebuild has run.
        return verts.Length;
    }

    protected override int GetCurrentVertexCount()
    {
        findComponents();
        return verts.Length;
    }
	
	protected override void UpdateMaterial()
	{
		findComponents();
	    if (GetComponent<Renderer>().sharedMaterial != collectionInst.spriteDefinitions[spriteId].materialInst)
            GetComponent<Renderer>().material = collectionInst.spriteDefinitions[spriteId].materialInst;			
	}
    
    public override void Build()
    {
        findComponents();
        
        if (mesh)
        {
            // DestroyImmediate is used in edit mode, where Destroy is not allowed.
            if (Application.isPlaying)
                Destroy(mesh);
            else
                DestroyImmediate(mesh);
        }
        mesh = null;
        mesh = new Mesh();
        mesh.hideFlags = HideFlags.DontSave;
        
        rebuild();
        
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = UVs;
        
        // Sized from verts so that each vertex gets one colour.
        meshColors = new Color32[verts.Length];
        SetColors(meshColors);
        mesh.colors32 = meshColors;
        
        filter.mesh = mesh;
        UpdateMaterial();
    }
    
    public void rebuild()
    {
		// At least one step is forced, which also keeps the division by interpolation below from
		// being by zero.
		if (interpolation<=0) {
        	interpolation=1;	
        }

        verts = new Vector3[interpolation+2];
        UVs = new Vector2[interpolation+2];
        tris = new int[(interpolation*3) + 3];
        
        verts[0] = center;
        
        float stepSize;
		// Rim points run from -angle/2 to +angle/2 degrees, with 0 pointing along +y. For example,
		// angle 60 and interpolation 2 give points at -30, 0 and 30 degrees, four verts and nine
		// triangle indices. Each triangle joins the center to two neighbouring indices.
		for (int i=0; i<interpolation+1; i++) {
            stepSize = angle / interpolation;
			float x = Mathf.Sin((-angle/2 + stepSize*i) / 180 * Mathf.PI) * radius;
			float y = Mathf.Cos((-angle/2 + stepSize*i) / 180 * Mathf.PI) * radius;
			verts[i + 1] = new Vector3(x, y, 0);
			tris[i*3]   = 0;
			tris[i*3+1] = i;
			tris[i*3+2] = i+1;
		}

        if (Collection != null && spriteId >= 0) 
        {
            UVs[0] = Collection.spriteDefinitions[spriteId].uvs[centerUVIndex];
            for (int i = 1; i < UVs.Length; i++) 
            {
                // Rim UVs alternate between the two outer corners of the sprite's UVs: even
                // indices take outerUVIndex1 and odd indices take outerUVIndex2.
                if (i % 2 == 0) 
                    UVs[i] = Collection.spriteDefinitions[spriteId].uvs[outerUVIndex1];
                else 
                    UVs[i] = Collection.spriteDefinitions[spriteId].uvs[outerUVIndex2];
            }
        } 
        else 
        {
            // Without a sprite, placeholder UVs are used instead.
            UVs[0] = Vector2.zero;
            for (int i = 1; i < UVs.Length; i++) 
                UVs[i] = new Vector2(i % 2, 1);
        }
    }
    
    protected void OnDestroy()
    {
        if (mesh) 
            Destroy(mesh);
        
        if (meshColliderMesh)
            Destroy(meshColliderMesh);
    }
}
