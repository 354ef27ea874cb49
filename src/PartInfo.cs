/*
 * Plain record of one produced part: its package, name, type, object and instance id.
 */
using System;

public class PartInfo
{
    public bool LoadResource;
    public string PackageName;//所属包裹的名称
    public string Name;//部件的名称
    public int InstanceID;//产生的实例uid
    public Type type;
    public UnityEngine.Object data;//与部件关联的数据
}
