/*
 * Returns the shared material of an object's Renderer, or null when the object or Renderer is
 * missing.
 */
using UnityEngine;
public class EffectAnim
{
	public static Material CheckMaterial(GameObject obj)
	{
		if (obj == null)
			return null;
		Renderer renderer = obj.GetComponent<Renderer>();
		if (renderer == null)
			return null;
		return renderer.sharedMaterial;
	}
}
