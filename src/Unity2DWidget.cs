/*
 * Describes a sprite as a quad for code that reads its world-space vertices, triangle indices and
 * uvs. Setting useSprite copies the sprite's pixel size into Width and Height. When the sprite
 * changes, it also drops the cached uv and vertex arrays so the getters rebuild them. Update
 * pushes the sprite field through useSprite every frame, so a direct change to the field is picked
 * up. The flip properties reverse the cached uvs in place.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Unity2D/SpriteWidget")]
public class Unity2DWidget : MonoBehaviour {

    public int Width { get; set; }

    public int Height { get; set; }

    public int Sorting { get; set; }

    public int Order { get; set; }

    public Sprite sprite;
    /// <summary>
    /// Setting this refreshes Width and Height from the sprite rect. Cached vertex and uv are
    /// cleared when the sprite changes.
    /// </summary>
    public Sprite useSprite 
    {
        get { return sprite;}
        set {

            // Width and Height are refreshed even when the sprite is unchanged; a null sprite
            // keeps the old size.
            if(value != null){
                Vector2 widthAndHeight = Unity2DTool.SpriteSize(value);
                Width = (int)widthAndHeight.x;
                Height = (int)widthAndHeight.y;
            }

            if (value != sprite)
            {
                sprite = value;
                uv = null;
                vertex = null;
            }
                
        }
    }

    private int[] triangle;

    private Vector2[] uv;

    public Vector2[] FlipHorizontal
    {
        get 
        { 
            // Reading UV first ensures the cache exists, then u is swapped between the left and
            // right corners in place; each read flips again, so two reads restore the original.
            if (UV != null)
            {
                float tmpU = uv[0].x;
                uv[0].x = uv[1].x;
                uv[1].x = tmpU;

                tmpU = uv[2].x;
                uv[2].x = uv[3].x;
                uv[3].x = tmpU;

                return uv;
            }

            return null; 
        }
    
    }

    public Vector2[] FlipVertical
    {
        get
        { 
            // Swaps v between the top and bottom corners in place; like FlipHorizontal, each read
            // toggles the flip.
            if (UV != null)
            {
                float tmpV = uv[0].y;
                uv[0].y = uv[2].y;
                uv[2].y = tmpV;

                tmpV = uv[1].y;
                uv[1].y = uv[3].y;
                uv[3].y = tmpV;

                return uv;
            }

            return null; 
        }

    }

    private Vector3[] vertex;

    /// <summary>
    /// Every read returns a new array holding the cached local vertices multiplied by localToWorld.
    /// </summary>
    public Vector3[] Vertex
    {
        get {

            if (vertex == null && useSprite != null)
            {
                Vector2 pivotUnit = Unity2DTool.SpritePivot(sprite.bounds);
                // Built once from Width and Height in pixels with the sprite's pivot; later
                // transform changes are applied by the copy below, not by rebuilding.
                vertex = Unity2DTool.SpriteFullVertice(Width, Height, pivotUnit.x, pivotUnit.y);
            }

            if (vertex == null)
            {
                return null;
            }

            Matrix4x4 localToWorld = this.transform.localToWorldMatrix;
            Vector3[] world = new Vector3[vertex.Length];
            for (int i = 0; i < vertex.Length; i++)
            {
                world[i] = localToWorld.MultiplyPoint3x4(vertex[i]);
            }

            return world;
        }
    }

    public int[] Index
    {
        get
        {
            if (triangle == null)
            {
                // Single-sided: only the front winding, unlike the meshes Unity2DTool builds.
                triangle = Unity2DTool.Triangle(false);
            }

            return triangle;
        }
    }
    

    public Vector2[] UV
    {
        get
        {
            if (uv == null && sprite != null)
            {
                uv = Unity2DTool.SpriteUV(sprite.texture.width, sprite.texture.height, sprite.rect);
            }

            return uv;
        }
    }

    void Start()
    {
        Matrix4x4 localToWorld = this.transform.localToWorldMatrix;

        Vector3 vec = localToWorld.MultiplyPoint3x4(Vector3.right);
        Debug.Log(Vector3.right.ToString() + " >> " + vec.ToString() );
    }
	
	// Update is called once per frame
	void Update () {

        // Sending the field through the setter is what clears the caches after the sprite field is
        // changed directly.
        useSprite = sprite;

	}
}
