// Kind of a bag object, as CBag.EM_BAGOBJ numbers it.
public enum EM_ObjType
{
    Obj_ItemGem = (int)CBag.EM_BAGOBJ.Item,
    Obj_Equip = (int)CBag.EM_BAGOBJ.Equip,
}
