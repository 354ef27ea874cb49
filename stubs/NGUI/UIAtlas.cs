// Stands in for NGUI's UIAtlas: the material and the names of the sprites it holds.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<string> m_listSpriteName = new List<string>();
}
