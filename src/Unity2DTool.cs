/*
 * Static helpers that draw sprites as quad meshes against an orthographic main camera, sized for a
 * 1280x720 design. The camera is found by tag on first use and kept in MainCamera; the size
 * properties return zero when there is none. CreateSpriteMesh and CreateSpriteMaterial build quad
 * geometry, uvs and an unlit material from a sprite and cache them in DynamicObject by name hash.
 * RenderSprite puts both on a game object's filter and renderer. The remaining methods convert
 * between pixel and local positions.
 */
using UnityEngine;

public class Unity2DTool  {
	
	/// <summary>
	/// Factor used by the sprite stretch and by both position conversions.
	/// </summary>
	public static float Scale = 100;
	
	public static int SpriteWidth = 1280;
	
	public static int SpriteHeight = 720 ;
	
	public static Camera MainCamera ;
    
    private static void FineMainCamera()
	{
		if(MainCamera == null)
		{
			GameObject go = GameObject.FindGameObjectWithTag("MainCamera") ;
			if(go != null)
			{
				MainCamera = go.GetComponent<Camera>() ;
                // Set only when a camera is found by tag; a camera assigned to MainCamera directly
                // keeps its own sort mode.
                MainCamera.transparencySortMode = TransparencySortMode.Orthographic;
			}
		}
	}
	
	public static float CameraSize
	{
		get{
			if(MainCamera == null)
			{
				FineMainCamera() ;
			}
			
			if(MainCamera == null)
			{
				// With no tagged camera the size reads as 0 instead of raising an error.
				return 0f ;
			}
			else
			{
				return MainCamera.orthographicSize;
			}
		}
		
		set{
			if(MainCamera == null)
			{
				FineMainCamera() ;
			}
			
			if(MainCamera == null)
			{
				return ;
			}
			else
			{
				MainCamera.orthographicSize = value ;
			}
		}
	}

	public static Vector3 StretchSpriteSize
	{
		get
		{
			if(MainCamera == null)
			{
				FineMainCamera() ;
			}
			
			if(MainCamera == null)
			{
				return Vector3.zero ;
			}
			
			// Scales so that SpriteHeight pixels, at Scale per unit, fill the camera height of 2 *
			// orthographicSize; for example, size 3.6 gives 2*100*3.6/720 = 1.
			float scale = 2 * Scale * CameraSize / SpriteHeight ;
			return new Vector3(scale,scale,1);
		}
	}

	public static Vector3 StretchSize
	{
		get
		{
			if(MainCamera == null)
			{
				FineMainCamera() ;
			}

			if(MainCamera == null)
			{
				return Vector3.zero ;
			}
			
			// Same formula without Scale, for meshes measured in pixels: size 3.6 gives 7.2/720 =
			// 0.01, so a mesh 720 high fills the view.
			float scale = 2 * CameraSize / SpriteHeight ;
			return new Vector3(scale,scale,1);
		}
	}

	/// <summary>
	/// Quad corners in the order top-left, top-right, bottom-left, bottom-right, shifted so the
	/// pivot (0..1 of the size) sits at the origin; for example, 100x50 with pivot 0.5,0.5 spans
	/// -50..50 by -25..25.
	/// </summary>
	public static Vector3[] SpriteFullVertice(float width, float height, float pivotX, float pivotY)
	{
		Vector3[] verts = new Vector3[4] ;
		
		verts[0] = new Vector3(width * -pivotX, height * (1 - pivotY),0); 
		verts[1] = new Vector3(width * (1 - pivotX), height * (1 -pivotY), 0);  
		verts[2] = new Vector3(width * -pivotX, height * -pivotY, 0) ;
		verts[3] = new Vector3(width * (1 - pivotX), height * -pivotY, 0) ;
		
		return verts ;
	}
	
	/// <summary>
	/// Same corner layout for a 1x1 quad.
	/// </summary>
	public static Vector3[] SpriteUnitVertice(float pivotX, float pivotY)
	{
		Vector3[] verts = new Vector3[4] ;
		
		verts[0] = new Vector3(-pivotX, 1 - pivotY,0); 
		verts[1] = new Vector3(1 - pivotX, 1 -pivotY, 0);  
		verts[2] = new Vector3(-pivotX, -pivotY, 0) ;
		verts[3] = new Vector3(1 - pivotX, -pivotY, 0) ;
		
		return verts ;
	}
	
	/// <summary>
	/// Turns a pixel rect into 0..1 texture coordinates in the same corner order as the vertices;
	/// for example, x 0..64 in a 256-wide texture gives u 0..0.25.
	/// </summary>
	public static Vector2[] SpriteUV(int width, int height, Rect rect)
	{
		Vector2[] uv = new Vector2[4] ;
		
		float xMin = rect.xMin / width ;
		float xMax = rect.xMax / width ;
		float yMax = rect.yMax / height ;
		float yMin = rect.yMin / height ;
		
		uv[0] = new Vector2(xMin,yMax);
		uv[1] = new Vector2(xMax,yMax);
		uv[2] = new Vector2(xMin,yMin);
		uv[3] = new Vector2(xMax,yMin);
		
		return uv ;
	}

	public static Vector2 SpriteSize(Sprite sprite)
	{
		Rect rect = sprite.rect ;
		return new Vector2(rect.xMax - rect.xMin, rect.yMax - rect.yMin);
	}
	
	public static Vector2 SpritePivot(Bounds bound)
	{
		// Pivot as a fraction of the size measured from the min corner, (extents - center)/size;
		// for example, bounds centered at 0 with size 2 give 0.5.
		return new Vector2((bound.extents.x - bound.center.x)/ bound.size.x, (bound.extents.y - bound.center.y)/ bound.size.y) ;
	}
	
	public static Vector2 SpritePivot(ref Sprite sprite)
	{
		return Unity2DTool.SpritePivot(sprite.bounds);
	}
	
	/// <summary>
	/// Two triangles cover the quad; the duplex form adds the same two with reversed winding, so
	/// the quad draws from both sides.
	/// </summary>
	public static int[] Triangle(bool Duplex)
	{
		if(Duplex)
		{
			return new int[12]{0,1,2,2,1,3,0,2,1,2,3,1};
		}
		
		return new int[6]{0,1,2,2,1,3} ;
	}
	
	public static Mesh CreateSpriteMesh(Sprite sprite, bool unitSize = true)
	{
		// The cache key includes the size mode, so the unit and full meshes for one sprite are
		// stored separately under the hash of this name.
		string meshName = sprite.name + (unitSize ? "_unit" : "_full") ;
		Mesh mesh = DynamicObject.Instance.GetMesh(meshName.GetHashCode()) ;

		if(mesh == null)
		{
			mesh = new Mesh();
			mesh.name = meshName ;
			
			Vector2 pivot = SpritePivot(sprite.bounds) ;
			if(unitSize) 
			{
				mesh.vertices = SpriteUnitVertice(pivot.x,pivot.y) ;
			} else {
				Vector2 size = SpriteSize(sprite) ;
				mesh.vertices = SpriteFullVertice(size.x, size.y,pivot.x, pivot.y);
			}
			mesh.uv = SpriteUV(sprite.texture.width, sprite.texture.height,sprite.rect) ;
			// Meshes built here are always double-sided.
			mesh.triangles = Unity2DTool.Triangle(true);
			DynamicObject.Instance.StorageMesh(meshName.GetHashCode(),ref mesh) ;
		}
		
		return mesh ;
	}

	public static Material CreateSpriteMaterial(Sprite sprite)
	{
		// Materials are keyed by the sprite name's hash alone, so sprites with the same name get
		// the same cached material.
		Material material = DynamicObject.Instance.GetMaterial(sprite.name.GetHashCode()) ;
		
		if(material == null)
		{
			material = new Material(Shader.Find("Unlit/Transparent Colored"));
			material.mainTexture = sprite.texture ;
            DynamicObject.Instance.StorageMaterial(sprite.name.GetHashCode(), ref material);
		}
		
		return material ;
	}

	public static void CheckComonent(GameObject gameObj)
	{
		if(gameObj != null)
		{
			MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
			if(meshFilter == null)
			{
				gameObj.AddComponent<MeshFilter>();
			}
			
			MeshRenderer meshRenderer = gameObj.GetComponent<MeshRenderer>() ;
			if(meshRenderer == null)
			{
				meshRenderer = gameObj.AddComponent<MeshRenderer>();
			}
		}
	}
	
	public static void RenderSprite(GameObject gameObj,Sprite sprite, bool unitSize)
	{
		// Ensures both components exist so the lookups below find them.
		CheckComonent(gameObj) ;
		
		MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>() ;
		// Detaches the filter's current mesh before the swap. Because CreateSpriteMesh returns a
		// cached mesh that may be shared with other objects, it is not cleared.
		if(meshFilter.sharedMesh != null)
		{
			meshFilter.sharedMesh = null ;
		}
		
		meshFilter.mesh = CreateSpriteMesh(sprite,unitSize);
		MeshRenderer meshRenderer = gameObj.GetComponent<MeshRenderer>() ;
        if(meshRenderer.sharedMaterial != null)
        {
            meshRenderer.sharedMaterial = null;
        }
        meshRenderer.sharedMaterial = CreateSpriteMaterial(sprite);
	}	
	
	public static Vector3 PixelPosToLocalPos(Vector3 pixelPos)
	{
		// Multiplies by the design size and divides by Scale; for example, x 0.5 gives
		// 0.5*1280/100 = 6.4.
		return new Vector3(pixelPos.x * SpriteWidth / Scale,  pixelPos.y * SpriteHeight/ Scale, pixelPos.z) ;
	}
	
	public static Vector3 LocalPosToPixelPos(Vector3 LocalPos)
	{
		// Inverse of PixelPosToLocalPos: x 6.4 gives 6.4*100/1280 = 0.5.
		return new Vector3(LocalPos.x * Scale / SpriteWidth, LocalPos.y * Scale / SpriteHeight, LocalPos.z);
	}

	public static void TransformPixelPoint(ref Transform tag, Vector3 pixelPoint)
	{
		// Adds the converted offset to the current local position rather than replacing it.
		tag.localPosition += Unity2DTool.PixelPosToLocalPos(pixelPoint); 
	}
	
	public static void TransformPixelPoint(ref Transform tag, float x, float y, float z)
	{
		Unity2DTool.TransformPixelPoint(ref tag, new Vector3(x,y,z));
	}
}
