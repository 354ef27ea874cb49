/*
 * Draws wireframe gizmos in the editor for the box and sphere colliders found on this object and
 * its children, but only while Show is set.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Other/ShowCollider")]
public class CShowCollider : MonoBehaviour {

    public bool Show = false;
    public ShowFilter filter = ShowFilter.Active;
    public Color color = Color.green;
    public enum ShowFilter {
        All,
        Active,
    }

    void OnDrawGizmos() {
        if (!Show)
            return;
        
        Gizmos.color = this.color;

        Collider[] ls_colliders = gameObject.GetComponentsInChildren<Collider>();
        if (ls_colliders != null && ls_colliders.Length > 0) {
            foreach (var item in ls_colliders)
            {
                // Under Active, disabled colliders are skipped; under All, every collider found is
                // drawn.
                if (filter == ShowFilter.Active)
                {
                    if (!item.enabled)
                        continue;
                }

                // The matrix puts each collider's own position, rotation and lossy scale into
                // gizmo space, so center, size and radius can be drawn in the collider's local
                // units.
                Gizmos.matrix = Matrix4x4.TRS(item.transform.position, item.transform.rotation, item.transform.lossyScale);
                // The test matches the exact type, so subclasses and every other collider type
                // draw nothing.
                if (item.GetType() == typeof (BoxCollider)) {
                    BoxCollider box = (BoxCollider)item;
					Gizmos.DrawWireCube(box.center, box.size);
				}else if(item.GetType() == typeof(SphereCollider)) {
                    SphereCollider sphere = (SphereCollider)item;
                    Gizmos.DrawWireSphere(sphere.center, sphere.radius);
                }else {

                }
            }   
        }

    }
}
