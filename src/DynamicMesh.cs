/*
 * Shows a sprite through a generated child object with its own mesh and material, and rebuilds
 * them whenever the sprite changes. The component runs in edit mode, and Update copies spriteEdit
 * into the sprite setter every frame. The setter acts only when the value differs from lastSprite.
 * The component's own object is scaled to the sprite size and the child by the inverse, and
 * OnDestroy destroys the child.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Unity2D/SpriteMesh")]
public class DynamicMesh : MonoBehaviour {
    public Sprite spriteEdit;
    public int Width;
    public int Heidth;

    private Sprite lastSprite;
    private GameObject gameObj;
    private MeshFilter mf;
    private MeshRenderer render;

    void Start()
    {
    }
    /// <summary>
    /// Three cases: the first sprite creates the child, its mesh and its material; null drops the
    /// mesh and material, zeroes the size and scales the child to zero; a different sprite resizes
    /// and rebuilds both. For a 64 by 32 sprite, this object is scaled to (64, 32, 1) and the child
    /// to (1/64, 1/32, 1).
    /// </summary>
    public Sprite sprite
    {
        set
        {
            if (lastSprite != value)
            {
                if (lastSprite == null && value != null)
                {
                    gameObj = CreateaGameObejct();
                    Vector2 size = Unity2DTool.SpriteSize(value);

                    Width = (int)size.x;
                    Heidth = (int)size.y;
                    gameObject.transform.localScale = new Vector3((float)Width, (float)Heidth, 1.0f);

                    gameObj.transform.parent = gameObject.transform;
                    gameObj.transform.localPosition = Vector3.zero;

                    gameObj.transform.localScale = new Vector3(1.0f / size.x, 1.0f / size.y, 1.0f);
                    Unity2DTool.CheckComonent(gameObj);

                    mf = gameObj.GetComponent<MeshFilter>();

                    if (mf.sharedMesh != null)
                    {

                        mf.sharedMesh.Clear();
                    }

                    mf.sharedMesh = Unity2DTool.CreateSpriteMesh(value);

                    render = gameObj.GetComponent<MeshRenderer>();

                    if (render.sharedMaterial != null)
                    {
                        render.sharedMaterial = null;
                    }

                    render.sharedMaterial = Unity2DTool.CreateSpriteMaterial(value);
                }
                else if (value == null)
                {
                    if (render == null)
                    {
                        Unity2DTool.CheckComonent(gameObj);
                    }
                    else
                    {
                        mf.sharedMesh = null;
                        render.sharedMaterial = null;
                    }

                    Width = Heidth = 0;
                    gameObject.transform.localPosition = Vector3.zero;

                    gameObj.transform.localScale = Vector3.zero;
                }
                else
                {
                    Vector2 size = Unity2DTool.SpriteSize(value);

                    Width = (int)size.x;
                    Heidth = (int)size.y;
                    gameObject.transform.localScale = new Vector3((float)Width, (float)Heidth, 1.0f);

                    gameObj.transform.localScale = new Vector3(1.0f / size.x, 1.0f / size.y, 1.0f);
                    mf.sharedMesh = null;
                    mf.sharedMesh = Unity2DTool.CreateSpriteMesh(value);
                    render.sharedMaterial = null;
                    render.sharedMaterial = Unity2DTool.CreateSpriteMaterial(value);
                }

                lastSprite = value;
            }
        }
    }

    void Update()
    {
        sprite = spriteEdit;
    }

    void OnDestroy()
    {
        Destroy(gameObj);
    }

    /// <summary>
    /// Returns the existing child when there is one; a new object takes this object's layer and
    /// survives scene loads, and the caller stores it in gameObj.
    /// </summary>
    public GameObject CreateaGameObejct()
    {
        if (gameObj == null)
        {
            GameObject go = new GameObject("_UIDrawCall [" + gameObject.name + "]");
            DontDestroyOnLoad(go);
            go.layer = gameObject.layer;

            return go;
        }
        return gameObj;

    }
}
