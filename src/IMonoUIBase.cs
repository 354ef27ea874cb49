/*
 * Base behaviour giving UI scripts two empty virtual hooks to override, one for load completion
 * and one for visibility change.
 */
using UnityEngine;

public class IMonoUIBase : MonoBehaviour
{
    public virtual void OnLoadComplete(object data)
    {
    }

    public virtual void OnVisibleChange(bool bVisible)
    {
    }
}
