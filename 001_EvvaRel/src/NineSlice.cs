using UnityEngine;

/// <summary>
/// Runs in the editor too, so the panel rebuilds while editing the scene.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class NineSlice : MonoBehaviour {

    // Size of our Canvas Element 
    public float width = 100; 
    public float height = 100;

    public float cornerMulitplier = 1;

    // The sprite our nine slice could use
    public Sprite useSprite;

    float oldWidth;
    float oldHeight;
    Sprite oldSprite;

    MeshFilter meshF;
    Renderer rend;

    Mesh mesh;

    Vector3 position;

    /// <summary>
    /// Rebuilds only when the sprite or size changed since the last build, saving a new mesh every
    /// frame.
    /// </summary>
    public void LateUpdate ()
    {
        // if we dont need to update return
        if(useSprite == oldSprite && width == oldWidth && height == oldHeight)
            return;

        CreateMesh();

        oldSprite = useSprite;
        oldWidth = width;
        oldHeight = height;
    }

    public void CreateMesh ()
    {
        if(meshF == null)
            meshF = this.GetComponent<MeshFilter>();

        if(rend == null)
            rend = this.GetComponent<Renderer>();

        // Destroy the old meshes
        if(meshF.sharedMesh && meshF.sharedMesh == mesh) meshF.sharedMesh = null;
        if(mesh) DestroyImmediate(mesh);

        // Don't do anything if no sprite is selected then return
        if(useSprite == null)
            return; 
        
        // lets update our texture through a property block
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        // A property block sets the texture without creating a new material instance.
        propBlock.SetTexture("_MainTex",useSprite.texture);
        rend.SetPropertyBlock(propBlock);

        // fix our floats just in case
        float wAbs = Mathf.Abs(width);
        float hAbs = Mathf.Abs(height);

        // Pixels per unit for conversion
        float ppu = useSprite.pixelsPerUnit;

        // Our values to scale our borders
        float bLeft = (useSprite.border.x * cornerMulitplier) / ppu / wAbs;
        float bBottom = (useSprite.border.y * cornerMulitplier) / ppu / hAbs;
        float bRight = (useSprite.border.z * cornerMulitplier) / ppu / wAbs;
        float bTop = (useSprite.border.w * cornerMulitplier) / ppu / hAbs;

        // If combined borders are too large, set border to half.
        bLeft = (bLeft + bRight) > 1f ? 0.5f : bLeft;
        bRight = (bRight + bLeft) > 1f ? 0.5f : bRight;
        bBottom = (bBottom + bTop) > 1f ? 0.5f : bBottom;
        bTop = (bTop + bBottom) > 1f ? 0.5f : bTop;

        mesh = new Mesh();

        Vector3[] v = new Vector3[16];      // Our vertex points
        Vector3[] n = new Vector3[16];      // Our normals
        Vector2[] u = new Vector2[16];      // UV Coordinates of our vertexes

        float[][] interiors = new float[2][];
        float[][] uvs = new float[2][];

        // first set of Horizontal values
        interiors[0] = new float[4];
        interiors[1] = new float[4];
        uvs[0] = new float[4];
        uvs[1] = new float[4];

        interiors[0][0] = 0;
        interiors[1][0] = 0;

        interiors[0][1] = bLeft;
        interiors[1][1] = bBottom;

        interiors[0][2] = 1 - (bRight);
        interiors[1][2] = 1 - (bTop);

        interiors[0][3] = 1;
        interiors[1][3] = 1;
        // second part deals with the texture
        uvs[0][0] = (useSprite.rect.x / useSprite.texture.width);
        uvs[1][0] = (useSprite.rect.y / useSprite.texture.height);

        uvs[0][1] = uvs[0][0] + (useSprite.border.x / useSprite.texture.width);
        uvs[1][1] = uvs[1][0] + (useSprite.border.y / useSprite.texture.height);

        uvs[0][3] = (useSprite.rect.x + useSprite.rect.width) / useSprite.texture.width;
        uvs[1][3] = (useSprite.rect.y + useSprite.rect.height) / useSprite.texture.height;

        uvs[0][2] = uvs[0][3]-(useSprite.border.z / useSprite.texture.width);
        uvs[1][2] = uvs[1][3]-(useSprite.border.w / useSprite.texture.height);

        // loop through xy axis, set each vertex and normal
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j) 
            {
                    float iX = interiors[0][i];
                    float iY = interiors[1][j];

                    int index = OneDee(i, j);
                    
                    // Fractions 0..1 map to -size/2..size/2, centring the mesh on the pivot. This
                    // uses the signed size, so a negative width or height mirrors the panel.
                    v[index] = new Vector3(Mathf.Lerp(-1f, 1f, iX) * width * 0.5f, Mathf.Lerp(-1f, 1f, iY) * height * 0.5f, 0);
                    u[index] = new Vector2(uvs[0][i],uvs[1][j]);
                    u[index].x = uvs[0][i];
                    u[index].y = uvs[1][j];

                    n[index] = -Vector3.forward;
            }
        }

        int[] trisArray = new int[(3*3)*6]; // Calculate how many indexes we will need

        int tris = 0;
        for (int x = 0; x < 3; ++x) 
        {
            for (int y = 0; y < 3; ++y)
            {
                // Two triangles per cell, nine cells, giving the 54 indices above.
                trisArray[tris] = (OneDee(x+1,y)); tris++;
                trisArray[tris] = (OneDee(x,y)); tris++;
                trisArray[tris] = (OneDee(x+1,y+1)); tris++;
                trisArray[tris] = (OneDee(x,y)); tris++; 
                trisArray[tris] = (OneDee(x,y+1)); tris++;
                trisArray[tris] = (OneDee(x+1,y+1)); tris++;
            }
        }

        mesh.MarkDynamic();
        mesh.vertices = v;
        mesh.uv = u;
        mesh.triangles = trisArray;
        mesh.normals = n;
        mesh.RecalculateBounds();
        meshF.sharedMesh = mesh;
    }

    public static int OneDee(Vector2 coords)
    {
        return OneDee((int)coords.x, (int)coords.y);
    }

    /// <summary>
    /// Grid of 4x4 vertices stored row by row: index = y*4 + x, so x and y must be 0..3.
    /// </summary>
    public static int OneDee(int x, int y) {
        return y * 4 + x;
    }
}
