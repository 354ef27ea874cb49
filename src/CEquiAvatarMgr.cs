/*
 * Dresses one Unity character from table data: a root body model plus one object per equipment
 * slot, with every per-slot array indexed by AvatarBindPart. Three collocation records drive it:
 * callers write slot IDs into the target record, and Update, while isUsing is set, moves the
 * current record toward the target by loading, replacing or deleting models through the CTBLInfo
 * tables and Resources. Skin slots (hair, face, helmet, coat) are only mesh sources that
 * GenerateSkinMesh merges into one SkinnedMeshRenderer on the root. Transformable slots
 * (shoulders, wings, weapons, effect points) stay separate objects that CIKTrans snaps onto a root
 * bone each frame. Assigning RootObj clears every part and rebuilds bone lookups, and ChangeModel
 * refuses non-body parts until a root exists.
 */
using UnityEngine;
using System.Collections.Generic;


public class CEquiAvatarMgr
{
    /// <summary>
    /// Values are array indexes, and the aliases mark half-open ranges: skin parts are 2..5 (Hair
    /// 2, Face 3, Helmet 4, Coat 5) and transformable parts are 6..13 (ShoulderLeft 6 up to
    /// EffectBindBody 13). EM_END = 14 sizes every per-slot array, so reordering members shifts
    /// every stored slot and every AvatarIDs entry.
    /// </summary>
    public enum AvatarBindPart {
        EM_DEFALT = -1,
        EM_BEGIN = 0,
        EM_RoleTrans = 0,
        EM_RoleNake = 1,
        EM_SkinAvatarBegin =2,

        EM_Hair = 2,
        EM_Face,
        EM_Helmet,
        EM_Coat,

        EM_SkinAvatarEnd =6,
        EM_TransAbleAvatarBegin =6,
        EM_ShoulderLeft = 6,
        EM_ShoulderRight,
        EM_Wings,
        EM_WeaponRight,
        EM_WeaponLeft,
        EM_WeaponThird,
        EM_EffectBindHead,
        EM_EffectBindBody,
        EM_TransAbleAvatarEnd=14,
        EM_END = 14,
	};

    /// <summary>
    /// m_emWeaponShape takes one of these values from the table entry of the right-hand weapon
    /// slot; GetWeaponShape reports EM_Fist while a weapon is carried on the back.
    /// </summary>
    public enum EM_WeaponShape {
        EM_Fist,            //拳头
        EM_FlyingSword,     //飞剑
        EM_Trump,           //飘带
        EM_Daggers,         //匕首
        EM_TwoHandWeapon,   //双手武器类型
    }
    //相对于物体的相对layer
    private int m_nLayer = 0;
    private UnityEngine.GameObject rootobj;                                             //角色根骨骼
    private string[] modelAssetNames = new string[(int)AvatarBindPart.EM_END];          //资源名
    private UnityEngine.GameObject[] modelObjs = new UnityEngine.GameObject[(int)AvatarBindPart.EM_END];        //角色模型
    private bool[] asyncReady = new bool[(int)AvatarBindPart.EM_END];                   //异步是否处理完
    /// <summary>
    /// Slot 0 holds the root transform; transformable slots hold the root bone found by name in
    /// InitBonesTransform; skin slots stay null, so GetBonePos falls back to the root for them.
    /// </summary>
    private UnityEngine.Transform[] bonesTransform = new UnityEngine.Transform[(int)AvatarBindPart.EM_END];
    //时装法宝特效需要对应骨骼的绑定点，使用这个。
    private UnityEngine.Transform[] bonesTranformExtra = new UnityEngine.Transform[(int)AvatarBindPart.EM_TransAbleAvatarEnd - (int)AvatarBindPart.EM_TransAbleAvatarBegin];

    /// <summary>
    /// Pairs the root transform of a part's model with the bone inside that model that should land
    /// on the character's bind point.
    /// </summary>
    private class CIKTrans { 
        public UnityEngine.Transform transChild;
        public UnityEngine.Transform transRoot;
        public CIKTrans(UnityEngine.Transform child, UnityEngine.Transform root){
            transChild = child;
            transRoot = root;
        }
        /// <summary>
        /// Moves the part's root so that its child bone coincides with the target. Scale is copied
        /// from the target only for default bones; for an extra bind point UpdateTransAblePart
        /// scales the whole model instead.
        /// </summary>
        public void TransRoot(UnityEngine.Transform childTransTarget, bool bIsExtraBind) { 
            if(transChild != null){
                // Matrix that maps the child's current world frame onto the target's; applying it
                // to the root's position carries the root along by the same offset, so the child's
                // origin ends on the target.
                UnityEngine.Matrix4x4 trans = childTransTarget.localToWorldMatrix * transChild.localToWorldMatrix.inverse;
                transRoot.position = trans.MultiplyPoint3x4(transRoot.position);
                
                // Chosen so that the root rotation combined with the child's local rotation gives
                // the target rotation.
                UnityEngine.Quaternion invRotation = UnityEngine.Quaternion.Inverse(transChild.localRotation);
                transRoot.rotation = childTransTarget.rotation * invRotation;
                if (!bIsExtraBind) {
                    transRoot.localScale = childTransTarget.lossyScale;
                }
            } else {
                // No matching bone was found in the part model, so the root itself is placed on
                // the target.
                transRoot.position = childTransTarget.position;
                transRoot.rotation = childTransTarget.rotation;
                if (!bIsExtraBind) {
                    transRoot.localScale = childTransTarget.lossyScale;
                }
            }
       }
    }
    /// <summary>
    /// One entry per transformable slot, filled by InitIK; while an entry is null,
    /// UpdateTransAblePart does not move that part.
    /// </summary>
    private CIKTrans[] IKs = new CIKTrans[(int)AvatarBindPart.EM_TransAbleAvatarEnd - (int)AvatarBindPart.EM_TransAbleAvatarBegin];
    /// <summary>
    /// Static, so every instance shares it; it is refilled on each RootObj assignment, and skin
    /// slots and slots 0 and 1 stay empty strings.
    /// </summary>
    private static string[] avatarBindBoneNames = new string[(int)AvatarBindPart.EM_END];

    /// <summary>
    /// Only objects whose name ends in "(Clone)", i.e. Instantiate results, are relayered, so
    /// prefab assets held in a slot are left untouched; children are reached through their
    /// MeshFilter components.
    /// </summary>
    public int Layer {
        set {
            m_nLayer = value;
            //角色layer是粒子的layer，部件layer设置为上层
            foreach (UnityEngine.GameObject go in modelObjs)
            {
                if (go != null && go.name.EndsWith("(Clone)"))
                {
                    go.layer = m_nLayer;
                    UnityEngine.MeshFilter[] meshFilterList = go.GetComponentsInChildren<UnityEngine.MeshFilter>();
                    foreach (UnityEngine.MeshFilter meshObj in meshFilterList)
                    {
                        meshObj.gameObject.layer = m_nLayer;
                    }
                }
            }
            if (RootObj != null && RootObj.name.EndsWith("(Clone)"))
            {
                RootObj.layer = m_nLayer;
                UnityEngine.MeshFilter[] meshFilterList = RootObj.GetComponentsInChildren<UnityEngine.MeshFilter>();
                foreach (UnityEngine.MeshFilter meshObj in meshFilterList)
                {
                    meshObj.gameObject.layer = m_nLayer;
                }
            }            
        }
        get
        {
            return m_nLayer;
        }
    }

    private float m_fAvatarScale = 1.0f;
    public float GetScale() { return m_fAvatarScale; }
    /// <summary>
    /// The stored scale is also reapplied whenever a new root is assigned; this call needs rootobj
    /// to be set already.
    /// </summary>
    public void SetScale(float scale)
    {
        m_fAvatarScale = scale;
        this.rootobj.transform.localScale = new Vector3(m_fAvatarScale, m_fAvatarScale, m_fAvatarScale);
    }
    public UnityEngine.Transform GetTrans(AvatarBindPart emPart)
    {
        return bonesTransform[(int)emPart];
    }
    /// <summary>
    /// Falls back from the part's bone to the root and then to the origin; a skin part such as
    /// EM_Coat (5) has no bone and so returns the root position.
    /// </summary>
    public Vector3 GetBonePos(AvatarBindPart emPart) {
        if (bonesTransform[(int)emPart] != null) {
            return bonesTransform[(int)emPart].position;
        }
        if (bonesTransform[(int)AvatarBindPart.EM_RoleTrans] != null)
        {
            return bonesTransform[(int)AvatarBindPart.EM_RoleTrans].position;
        }
        return UnityEngine.Vector3.zero;
    }
    /// <summary>
    /// Same fallback chain as GetBonePos, returning Euler angles in degrees.
    /// </summary>
    public Vector3 GetBoneRotaion(AvatarBindPart emPart) {
        if (bonesTransform[(int)emPart] != null) {
            return bonesTransform[(int)emPart].eulerAngles;
        }
        if (bonesTransform[(int)AvatarBindPart.EM_RoleTrans] != null)
        {
            return bonesTransform[(int)AvatarBindPart.EM_RoleTrans].eulerAngles;
        }
        return UnityEngine.Vector3.zero;
    }
    /// <summary>
    /// Only valid for transformable parts: for EM_Hair (2) the index would be 2 - 6 = -4 and the
    /// array access throws.
    /// </summary>
    public Vector3 GetCurrentWorldPos(AvatarBindPart emPart) { 
        if(TransformExtraIsEnabled(emPart)){
            return bonesTranformExtra[(int)emPart - (int)AvatarBindPart.EM_TransAbleAvatarBegin].position;
        }
        return GetBonePos(emPart);
    }
    /*角色身体全部换部件, empty*/
    public UnityEngine.GameObject RootObj {
        get {
            return rootobj;
        }
        set
        {
            // The previous root is destroyed only when a different object is assigned.
            if (rootobj != null && rootobj != value)
            {
                GameObject.Destroy(rootobj);
            }
            // A prefab asset is instantiated so the asset itself is never modified; an object that
            // is already an instance is adopted as it is.
            if (!value.name.EndsWith("(Clone)"))
            {
                rootobj = (GameObject)GameObject.Instantiate(value);
            }
            else
            {
                rootobj = value;
            }
            // Clears every slot name so the next ChangeModel for that slot reloads. Zeroing the
            // current IDs of slots 2..13 makes the next ChangeAvatarsByTargetCCI see a difference
            // and reload every part the target asks for.
            for (AvatarBindPart abp = AvatarBindPart.EM_BEGIN; abp < AvatarBindPart.EM_END; abp++)
            {
                modelAssetNames[(int)abp] = string.Empty;
                if (abp >= AvatarBindPart.EM_SkinAvatarBegin)
                {
                    m_cCurrentCCI.AvatarIDs[(int)abp] = 0;
                }
                // Transformable instances are destroyed and prefab references unloaded, and their
                // IK and extra bind data cleared, since their bones belong to the old root.
                if (IsTransformAbleAvatar(abp))
                {
                    bonesTranformExtra[(int)abp - (int)AvatarBindPart.EM_TransAbleAvatarBegin] = null;
                    IKs[(int)abp - (int)AvatarBindPart.EM_TransAbleAvatarBegin] = null;
                    if (modelObjs[(int)abp] != null)
                    {
                        if (modelObjs[(int)abp].name.EndsWith("(Clone)"))
                        {
                            GameObject.Destroy(modelObjs[(int)abp]);
                        }
                        else
                        {
                            Resources.UnloadAsset(modelObjs[(int)abp]);
                        }
                    }
                }
                else
                {
                    // Skin parts and slots 0 and 1 are dropped here; only instances are destroyed,
                    // because these slots can hold prefabs.
                    if (abp >= AvatarBindPart.EM_SkinAvatarBegin && modelObjs[(int)abp] != null && modelObjs[(int)abp].name.EndsWith("(Clone)"))
                    {
                        GameObject.Destroy(modelObjs[(int)abp]);
                    }
                    modelObjs[(int)abp] = null;
                }
                bonesTransform[(int)abp] = null;
            }

            // The body slot keeps the object that was passed in (possibly the prefab), while slot
            // 0 keeps the live instance.
            modelObjs[(int)AvatarBindPart.EM_RoleNake] = value;
            modelAssetNames[(int)AvatarBindPart.EM_RoleNake] = value.name;
            modelObjs[(int)AvatarBindPart.EM_RoleTrans] = rootobj;

            rootobj.transform.localScale = new Vector3(m_fAvatarScale, m_fAvatarScale, m_fAvatarScale);

            // Bone names must be filled before InitBonesTransform searches the new hierarchy for
            // them.
            InitBonesName();
            InitBonesTransform();
            // Loops idle on layer 0; a speed of 0 keeps the clip's existing speed.
            PlayRoleAnim("idle", 0, UnityEngine.WrapMode.Loop, 0.0f);
        }
    }
    public void SetPosAndEularangle(UnityEngine.Vector3 pos, UnityEngine.Vector3 eular)
    {
        if (RootObj != null) {
            RootObj.transform.position = pos;
            RootObj.transform.eulerAngles = eular;
        }
    }
    /// <summary>
    /// Only transformable slots get a bone name; wings attach at the pelvis and the third weapon at
    /// the upper spine.
    /// </summary>
    private void InitBonesName()
    {
        for(int i=0;i<avatarBindBoneNames.Length; i++)
        {
            avatarBindBoneNames[i] = string.Empty;
        }
        avatarBindBoneNames[(int)AvatarBindPart.EM_ShoulderLeft] = "Bip01 L Clavicle";
        avatarBindBoneNames[(int)AvatarBindPart.EM_ShoulderRight] = "Bip01 R Clavicle";
        avatarBindBoneNames[(int)AvatarBindPart.EM_WeaponRight] = "Bip01 R Hand";
        avatarBindBoneNames[(int)AvatarBindPart.EM_WeaponLeft] = "Bip01 L Hand";
        avatarBindBoneNames[(int)AvatarBindPart.EM_WeaponThird] = "Bip01 Spine1";
        avatarBindBoneNames[(int)AvatarBindPart.EM_Wings] = "Bip01 Pelvis";
        avatarBindBoneNames[(int)AvatarBindPart.EM_EffectBindBody] = "Bip01 Spine";
        avatarBindBoneNames[(int)AvatarBindPart.EM_EffectBindHead] = "Bip01 Head";
    }
    private EM_WeaponShape m_emWeaponShape;
    public EM_WeaponShape GetWeaponShape() {
        // Checks the target record, so a queued back weapon already forces EM_Fist before it is
        // loaded.
        if (WeaponAvatarOnBack()) return EM_WeaponShape.EM_Fist;
        return m_emWeaponShape;
    }
    static public bool IsTransformAbleAvatar(AvatarBindPart abp)
    {
        // Half-open range 6..13; EM_TransAbleAvatarEnd (14) itself is excluded.
        return abp >= AvatarBindPart.EM_TransAbleAvatarBegin && abp < AvatarBindPart.EM_TransAbleAvatarEnd;
    }
    /// <summary>
    /// For each transformable slot, keeps the first transform under the root whose name matches
    /// exactly; a slot whose bone is absent stays null, as the RootObj setter left it.
    /// </summary>
    private void InitBonesTransform()
    {
        if (RootObj == null) 
        {
            return;
        }
        bonesTransform[(int)AvatarBindPart.EM_RoleTrans] = RootObj.transform;
        UnityEngine.Transform[] trans_childs = RootObj.GetComponentsInChildren<UnityEngine.Transform>();
        for (AvatarBindPart abp = AvatarBindPart.EM_BEGIN; abp < AvatarBindPart.EM_END; abp++) 
        {
            if (!IsTransformAbleAvatar(abp))
            {
                continue;
            }
            foreach (UnityEngine.Transform child_trans in trans_childs)
            {
                if (child_trans.name.Equals(avatarBindBoneNames[(int)abp]))
                {
                    bonesTransform[(int)abp] = child_trans;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Rebinds the part to its default bone name from avatarBindBoneNames.
    /// </summary>
    public void InitIK(AvatarBindPart emPart)
    {
        InitIK(emPart, avatarBindBoneNames[(int)emPart]);
    }
    /// <summary>
    /// Needs a loaded model in the slot. A transform whose name ends in "root"/"Root" becomes the
    /// moved root, the last such one winning; the one named bindBoneName becomes the child that
    /// must meet the target. For EM_Wings (8) this searches the wing model for "Bip01 Pelvis" and
    /// stores the result at IKs[2].
    /// </summary>
    public void InitIK(AvatarBindPart emPart, string bindBoneName) { 
        UnityEngine.Transform[] child_trans = modelObjs[(int)emPart].GetComponentsInChildren<UnityEngine.Transform>();
        UnityEngine.Transform transRoot = null;
        UnityEngine.Transform transChild = null;
        foreach(UnityEngine.Transform trans in child_trans)
        {
            if(trans.name.EndsWith("root") || trans.name.EndsWith("Root"))
            {
                transRoot = trans;
            }
            else if (trans.name.Equals(bindBoneName))
            {
                transChild = trans;
            }
        }
        CIKTrans ikTrans = new CIKTrans(transChild, transRoot);
        IKs[(int)(emPart - (int)AvatarBindPart.EM_TransAbleAvatarBegin)] = ikTrans;
    }
    /// <summary>
    /// Only valid for transformable parts, since the index subtracts 6.
    /// </summary>
    public bool TransformExtraIsEnabled(AvatarBindPart emPart) {
        return bonesTranformExtra[(int)(emPart - (int)AvatarBindPart.EM_TransAbleAvatarBegin)] != null;
    }
    public void EnableTransformExtra(AvatarBindPart emPart, UnityEngine.Transform transExtra)
    {
        // The extra target is stored even when no model is loaded yet; the IK is built only once a
        // model exists.
        bonesTranformExtra[(int)(emPart - (int)AvatarBindPart.EM_TransAbleAvatarBegin)] = transExtra;
        if (modelObjs[(int)emPart] == null)
        {
            return;
        }
        if (!IsTransformAbleAvatar(emPart))
        {
            return;
        }
        // The extra transform's name is used as the bone to look for inside the part model, so
        // that model needs a bone with the same name; null falls back to the default bone.
        if (transExtra != null) {
            InitIK(emPart, transExtra.name);
        }
        else
        {
            InitIK(emPart);
        }
    }
    /// <summary>
    /// Unlike EnableTransformExtra, this returns before clearing anything when the slot has no
    /// model.
    /// </summary>
    public void DisableTransformExtra(AvatarBindPart emPart) {
        if (modelObjs[(int)emPart] == null)
        {
            return;
        }
        if (!IsTransformAbleAvatar(emPart))
        {
            return;
        }
        bonesTranformExtra[(int)(emPart - (int)AvatarBindPart.EM_TransAbleAvatarBegin)] = null;
        InitIK(emPart);
    }
    //修改时装时，角色不会被删除，只会打个标志
    public void ResetUsing()
    {
        isUsing = true;
    }

    /// <summary>
    /// Deletes every slot in order, then the root; unloading unused assets is optional so a caller
    /// can batch it.
    /// </summary>
    public void OnDestroy(bool nowUnloadAssets = true) {
        isUsing = false;
        for (AvatarBindPart abp = AvatarBindPart.EM_BEGIN; abp < AvatarBindPart.EM_END; abp++)
        {
            DeleteAvatar(abp);
        }
        if (rootobj != null)
        {
            GameObject.DestroyObject(rootobj);
            rootobj = null;
        }
        if (nowUnloadAssets)
        {
            Resources.UnloadUnusedAssets();
        }
    }
    private void DeleteAvatar(AvatarBindPart emPart) {
	    // Zeroing the current ID means a positive target ID for this slot will be loaded again on
	    // the next ChangeAvatarsByTargetCCI.
	    int index = (int)emPart;
	    modelAssetNames[index] = "";
	    m_cCurrentCCI.AvatarIDs[index] = 0;

	    // Transformable parts always hold instances here, so they are destroyed outright and lose
	    // their IK and extra bind data.
	    if (IsTransformAbleAvatar(emPart)) {
		    bonesTranformExtra[index - (int)AvatarBindPart.EM_TransAbleAvatarBegin] = null;
            IKs[index - (int)AvatarBindPart.EM_TransAbleAvatarBegin] = null;
            //自动销毁
		    GameObject.DestroyObject(modelObjs[index]);
		    modelObjs[index] = null;

		    //如果删除的是武器绑定,还原武器形态
		    if (emPart == AvatarBindPart.EM_WeaponRight) {
			    m_emWeaponShape = EM_WeaponShape.EM_Fist;
		    }

		    return;
	    }
	    // The body slot may hold the prefab or share its object with the root, so only the
	    // reference is dropped; the root is destroyed separately.
	    if (emPart == AvatarBindPart.EM_RoleNake) {
		    modelObjs[index] = null;
		    return;
	    }
	    // Skin slots and slot 0 reach here: instances are destroyed, prefab references unloaded.
	    if (modelObjs[index] != null) {
		    if (modelObjs[index].name.EndsWith("(Clone)"))
		    {
                UnityEngine.Object.Destroy(modelObjs[index]);
            }
		    else {
			    Resources.UnloadAsset(modelObjs[index]);
		    }
	    }
	    modelObjs[index] = null;

        // Any change to the skin set forces the merged mesh to be rebuilt on the next Update.
        NeedGenerateSkinMesh = true;
    }
    private bool m_bFloatageWeapon;
    public bool FloatageWeapon {
        get {
            return m_bFloatageWeapon;
        }
    }
    public int GetNakeAvatarID()
    {
        return m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake];
    }
    /// <summary>
    /// The body is handled first because replacing it reassigns RootObj, whose setter zeroes
    /// current IDs for slots 2..13, so the loop below reloads every part in the same pass.
    /// </summary>
    private void ChangeAvatarsByTargetCCI()
    {
        if(m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] != m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake])
        {
            // A non-positive target falls back to the default, and the default is also written
            // back into the target so both records agree and the slot is not reprocessed next
            // frame.
            if (m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] > 0)
            {
                ChangeAvatar(m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake]);
                m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] = m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake];
            }
            else {
                ChangeAvatar(m_cDefaultCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake]);
                m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] = m_cDefaultCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake];
                m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] = m_cDefaultCCI.AvatarIDs[(int)AvatarBindPart.EM_RoleNake];
            }
        }
        // Runs over slots 2..13; a non-positive ID that reaches ChangeAvatar deletes the part in
        // that slot.
        for (AvatarBindPart abp = AvatarBindPart.EM_SkinAvatarBegin; abp < AvatarBindPart.EM_END; abp++)
        {
            if(m_cTargetCCI.AvatarIDs[(int)abp] != m_cCurrentCCI.AvatarIDs[(int)abp])
            {
                if (m_cTargetCCI.AvatarIDs[(int)abp] > 0)
                {
                    ChangeAvatar(m_cTargetCCI.AvatarIDs[(int)abp], abp);
                    m_cCurrentCCI.AvatarIDs[(int)abp] = m_cTargetCCI.AvatarIDs[(int)abp];
                }
                else { 
                    ChangeAvatar(m_cDefaultCCI.AvatarIDs[(int)abp], abp);
                    m_cCurrentCCI.AvatarIDs[(int)abp] = m_cDefaultCCI.AvatarIDs[(int)abp];
                    m_cTargetCCI.AvatarIDs[(int)abp] = m_cDefaultCCI.AvatarIDs[(int)abp];
                }
            }
        }
        // Runs after every reconcile; when the table has no entry for the right-hand ID, the shape
        // is EM_Fist.
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_WeaponRight]);
        if (avatarInfo == null)
        {
            m_emWeaponShape = EM_WeaponShape.EM_Fist;
        }
        else
        {
            m_emWeaponShape = avatarInfo.emShape;
        }
    }
    /// <summary>
    /// True once the target record has a positive ID in the third weapon slot, even before that
    /// model is loaded.
    /// </summary>
    public bool WeaponAvatarOnBack() {
        return m_cTargetCCI.AvatarIDs[(int)AvatarBindPart.EM_WeaponThird] > 0;
    }
    /// <summary>
    /// Needs a table entry with a positive body ID. Default and target are overwritten while
    /// current is untouched, so the reconcile below loads every differing slot. The scale is stored
    /// first so the RootObj setter applies it to the new root; a non-positive table scale becomes
    /// 1.
    /// </summary>
    public void BuildDefaultAvatar(int nCollocateID)
    {
        CTBLInfo.CCollocateInfo cci = CTBLInfo.Inst.GetCollocateInfo(nCollocateID);
        if (cci == null)
        {
            return;
        }
        if(cci.AvatarIDs[(int)AvatarBindPart.EM_RoleNake] <= 0){
            return;
        }
        m_nSex = cci.nSex;
        cci.CopyTo(m_cDefaultCCI);
        cci.CopyTo(m_cTargetCCI);
        if (cci.fScale > 0)
        {
            m_fAvatarScale = cci.fScale;
        }
        else {
            m_fAvatarScale = 1.0f;
        }
        ChangeAvatarsByTargetCCI();
    }
    /// <summary>
    /// The slot comes from the table's emKind for this avatar; unknown IDs are ignored.
    /// </summary>
    public void ChangeAvatarUseTargetCCI(int nAvatarID) {
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(nAvatarID);
        if (avatarInfo == null)
        {
            return;
        }
        AvatarBindPart abp = avatarInfo.emKind;
        ChangeAvatarUseTargetCCI(abp, nAvatarID);
    }
    /// <summary>
    /// Only records the wish; the model changes on the next Update. A non-positive ID means the
    /// slot's default from the collocation.
    /// </summary>
    public void ChangeAvatarUseTargetCCI(AvatarBindPart abp, int nAvatarID) { 
        if(nAvatarID > 0){
            m_cTargetCCI.AvatarIDs[(int)abp] = nAvatarID;
        }else{
            m_cTargetCCI.AvatarIDs[(int)abp] = m_cDefaultCCI.AvatarIDs[(int)abp];
        }
    }
    /// <summary>
    /// Used for the body: the slot comes from the table's emKind rather than from the caller.
    /// </summary>
    private void ChangeAvatar(int nAvatarID)
    {
        if (nAvatarID <= 0)
        {
            return;
        }
        //读取装备配置表
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(nAvatarID);
        if (avatarInfo == null)
        {
            return;
        }
        AvatarBindPart emPart = AvatarBindPart.EM_TransAbleAvatarEnd;
        int nModelID = -1;
        nModelID = avatarInfo.nModelID;
        emPart = avatarInfo.emKind; 
        ChangeModel(emPart, nModelID);
    }
    /// <summary>
    /// The caller's slot is used as given, even if the table's emKind names another slot.
    /// </summary>
    private void ChangeAvatar(int nAvatarID, AvatarBindPart abp)
    {
        //0在客户端表示取消掉装备
        if (nAvatarID <= 0)
        {
            DeleteAvatar(abp);
            return;
        }
        //读取装备配置表
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(nAvatarID);
        if (avatarInfo == null)
        {
            return;
        }
        int nModelID = avatarInfo.nModelID;
        ChangeModel(abp, nModelID);
    }
    private void ChangeModel(AvatarBindPart abp, int nModelID)
    {
        string strModelName = GetModelNameByModelID(nModelID);
        ChangeModel(abp, strModelName);
    }

    /// <summary>
    /// An unknown model ID yields an empty name, which ChangeModel treats like any other name.
    /// </summary>
    private string GetModelNameByModelID(int nModel)
    {
        CTBLInfo.CModelInfo modelInfo = CTBLInfo.Inst.GetModelInfo(nModel);
        if (modelInfo != null)
        {
            return modelInfo.strModelPath;
        }
        return "";
    }
    /// <summary>
    /// A name equal to the slot's stored name is skipped; after RootObj clears names to empty, a
    /// missing model ("") therefore changes nothing. The body may load with no root, but other
    /// parts need one.
    /// </summary>
    private void ChangeModel(AvatarBindPart abp, string strModelName)
    {
        if (!NeedChangeModelObj(abp, strModelName))
        {
            return;
        }
        if (abp == AvatarBindPart.EM_RoleNake) {
            ChangeNakeModel(strModelName);
            return;
        }
        if (RootObj == null)
        {
            return;
        }
        // Always false here, so every load below runs synchronously and the async branch is only
        // reached if this changes.
        bool bAnsyc = false;
        if (IsTransformAbleAvatar(abp))   //能动态绑定骨骼的部件
        {
            ChangeTransableModel(abp, strModelName, bAnsyc);
        }
        else
        {
            ChangeSkininstanceModel(abp, strModelName, bAnsyc);
        }
    }
    private bool NeedChangeModelObj(AvatarBindPart abp, string strModelName)
    {
        if (strModelName.Equals(modelAssetNames[(int)abp]))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// The requested name is stored before loading so the callback can tell whether a newer request
    /// has replaced it.
    /// </summary>
    private void ChangeModelObjAsync(AvatarBindPart abp, string strModelName) {
        DeleteAvatar(abp);
        asyncReady[(int)abp] = false;
        modelAssetNames[(int)abp] = strModelName;
        AsyncData ainfo = new AsyncData(abp, strModelName);
        XTLoadMgr.Inst.LoadAsync(strModelName, new XTLoadTask.OnComplate(OnAsyncComplete), XTLoadMgr.EMType.emType_ElementPrefabRenderer, true, ainfo, false);
    }
    /// <summary>
    /// A result whose name no longer matches the slot's stored name is stale and is destroyed
    /// instead of installed; a null result leaves the slot empty with the name still set.
    /// </summary>
    private void OnAsyncComplete(UnityEngine.Object obj, object data)
    {
        UnityEngine.GameObject asyncObj = (UnityEngine.GameObject)obj;
        if (obj != null && data != null)
        {
            AsyncData ainfo = (AsyncData)data;
            AvatarBindPart abpNow = ainfo.m_abp;
            if (ainfo.m_name.Equals(modelAssetNames[(int)abpNow]))
            {
                modelObjs[(int)abpNow] = asyncObj;
                asyncReady[(int)abpNow] = true;
                if (abpNow == AvatarBindPart.EM_RoleNake)
                {
                    OnLoadCompleteNakeModel(asyncObj);
                }
                else if (IsTransformAbleAvatar(abpNow))
                {
                    OnLoadCompleteTransableModel(abpNow, asyncObj);
                }
                else
                {
                    OnLoadCompleteSkininstanceModel(abpNow);
                }
            }
            else
            {
                GameObject.Destroy(asyncObj);
                return;
            }
        }
    }
    /// <summary>
    /// Keeps the old root's position and rotation across the swap; assigning RootObj runs the
    /// setter, which instantiates the body, clears all parts and restarts idle.
    /// </summary>
    private void OnLoadCompleteNakeModel(UnityEngine.GameObject newAsyncObject)
    {
        UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 eular = UnityEngine.Vector3.zero;
        if (RootObj != null)
        {
            pos = RootObj.transform.position;
            eular = RootObj.transform.rotation.eulerAngles;
        }
        RootObj = modelObjs[(int)AvatarBindPart.EM_RoleNake];
        if (RootObj != null)
        {
            RootObj.transform.position = pos;
            RootObj.transform.eulerAngles = eular;
            RootObj.layer = m_nLayer;
            UnityEngine.MeshFilter[] meshFilterList = RootObj.GetComponentsInChildren<UnityEngine.MeshFilter>();
            foreach (UnityEngine.MeshFilter meshObj in meshFilterList)
            {
                meshObj.gameObject.layer = m_nLayer;
            }
        }
        NeedGenerateSkinMesh = true;
    }
    /// <summary>
    /// Sex value 0 means male; every other value is treated as female.
    /// </summary>
    public bool IsMale() {
        if (m_nSex == 0)
        {
            return true;
        }
        else { 
            return false;
        }
    }
    /// <summary>
    /// A new part starts in its deactivated animation; with no extra bind point it is bound to its
    /// default bone.
    /// </summary>
    private void OnLoadCompleteTransableModel(AvatarBindPart abp, UnityEngine.GameObject newAsyncObject)
    {
        modelObjs[(int)abp].layer = m_nLayer;
        UnityEngine.MeshFilter[] meshFilterList = modelObjs[(int)abp].GetComponentsInChildren<UnityEngine.MeshFilter>();
        foreach (UnityEngine.MeshFilter meshObj in meshFilterList)
        {
            meshObj.gameObject.layer = m_nLayer;
        }
        DeactiveEqui(abp);
        if (bonesTranformExtra[(int)abp - (int)AvatarBindPart.EM_TransAbleAvatarBegin] == null)
        {
            DisableTransformExtra(abp);
        }
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(m_cTargetCCI.AvatarIDs[(int)abp]);
        if (avatarInfo == null)
        {
            return;
        }
    }
    /// <summary>
    /// The instance is only a mesh source for GenerateSkinMesh, so its first renderer is hidden and
    /// its Animation removed; the root's skeleton drives the merged mesh instead.
    /// </summary>
    private void OnLoadCompleteSkininstanceModel(AvatarBindPart abp)
    {
        modelObjs[(int)abp].layer = m_nLayer;
        UnityEngine.MeshFilter[] meshFilterList = modelObjs[(int)abp].GetComponentsInChildren<UnityEngine.MeshFilter>();
        foreach (UnityEngine.MeshFilter meshObj in meshFilterList)
        {
            meshObj.gameObject.layer = m_nLayer;
        }
        UnityEngine.SkinnedMeshRenderer skinnedMeshRender = modelObjs[(int)abp].GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();
        if (skinnedMeshRender != null)
        {
            skinnedMeshRender.enabled = false;
        }
        UnityEngine.Animation ani = modelObjs[(int)abp].GetComponentInChildren<UnityEngine.Animation>();
        if (ani != null)
        {
            GameObject.Destroy(ani);
        }
        NeedGenerateSkinMesh = true;
    }

    /// <summary>
    /// Leaves the loaded prefab in the slot; callers then replace it with an instance, except for
    /// the body, where the RootObj setter instantiates it.
    /// </summary>
    private void ChangeModelObj(AvatarBindPart abp, string strModelName){
        DeleteAvatar(abp);
        modelAssetNames[(int)abp] = strModelName;
        modelObjs[(int)abp] = CreateModelObj(strModelName);
    }

    private UnityEngine.GameObject CreateModelObj(string strModelName)
    {
        UnityEngine.GameObject go = null;
        // Names ending in ".assetbundle" give no object; other names are loaded from Resources,
        // giving null when the path is not found.
        if (strModelName.EndsWith(".assetbundle"))
        {
            go = null;
        }
        else
        {
            go = (UnityEngine.GameObject)UnityEngine.Resources.Load(strModelName, typeof(UnityEngine.GameObject));
        }
        return go;
    }

    /// <summary>
    /// Set by deletions and by body or skin loads, cleared by GenerateSkinMesh, and checked once
    /// per Update.
    /// </summary>
    private bool NeedGenerateSkinMesh {
        get;
        set;
    }

    private void ChangeNakeModel(string strModelName)
    {
        ChangeModelObj(AvatarBindPart.EM_RoleNake, strModelName);
        OnLoadCompleteNakeModel(modelObjs[(int)AvatarBindPart.EM_RoleNake]);
    }

    /// <summary>
    /// The loaded prefab is replaced in the slot by a fresh instance, which is then layered and
    /// bound.
    /// </summary>
    private void ChangeTransableModel(AvatarBindPart abp, string strModelName, bool bAynsc=false)
    {
        if (!bAynsc)
        {
            ChangeModelObj(abp, strModelName);
            if(modelObjs[(int)abp] == null)
            {
                UnityEngine.Debug.Log("ChangeTransableModel " + strModelName);
            }
            modelObjs[(int)abp] = (UnityEngine.GameObject)GameObject.Instantiate(modelObjs[(int)abp]);
            OnLoadCompleteTransableModel(abp, modelObjs[(int)abp]);
        }
        else
        {
            ChangeModelObjAsync(abp, strModelName);
        }
    }
    private bool IsWeapon(AvatarBindPart abp) {
        return abp == AvatarBindPart.EM_WeaponLeft || abp == AvatarBindPart.EM_WeaponRight || abp == AvatarBindPart.EM_WeaponThird;
    }
    /// <summary>
    /// Moves an already loaded weapon between weapon slots without reloading. Both current and
    /// target IDs are moved so reconciliation neither reloads nor reverts it. Moving from
    /// WeaponRight (9) to WeaponThird (11) leaves the right-hand ID at 0, so the shape below
    /// becomes EM_Fist, and GetWeaponShape also reports EM_Fist because slot 11 is positive.
    /// </summary>
    public void ChangeWeaponBindPart(AvatarBindPart abpNow, AvatarBindPart abpTgt)
    {
        if (!IsWeapon(abpNow))
        {
            return;
        }
        if (!IsWeapon(abpTgt))
        {
            return;
        }
        if (modelObjs[(int)abpNow] == null)
        {
            return;
        }
        modelAssetNames[(int)abpTgt] = modelAssetNames[(int)abpNow];
        modelObjs[(int)abpTgt] = modelObjs[(int)abpNow];
        // The source slot's extra bind point is carried over; when it is null, the weapon binds to
        // the target slot's default bone, e.g. "Bip01 Spine1" for the third slot.
        EnableTransformExtra(abpTgt, bonesTranformExtra[(int)abpNow - (int)AvatarBindPart.EM_TransAbleAvatarBegin]);
        m_cCurrentCCI.AvatarIDs[(int)abpTgt] = m_cCurrentCCI.AvatarIDs[(int)abpNow];
        m_cTargetCCI.AvatarIDs[(int)abpTgt] = m_cCurrentCCI.AvatarIDs[(int)abpTgt];
        m_cCurrentCCI.AvatarIDs[(int)abpNow] = 0;
        m_cTargetCCI.AvatarIDs[(int)abpNow] = m_cCurrentCCI.AvatarIDs[(int)abpNow];
        modelAssetNames[(int)abpNow] = string.Empty;
        modelObjs[(int)abpNow] = null;
        DisableTransformExtra(abpNow);
        CTBLInfo.CAvatarInfo avatarInfo = CTBLInfo.Inst.GetAvatarInfo(m_cCurrentCCI.AvatarIDs[(int)AvatarBindPart.EM_WeaponRight]);
        if (avatarInfo == null)
        {
            m_emWeaponShape = EM_WeaponShape.EM_Fist;
        }
        else
        {
            m_emWeaponShape = avatarInfo.emShape;
        }
    }
    public bool HasAvatar(AvatarBindPart abp)
    {
        if (modelObjs[(int)abp] == null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Only deactivates the object; the slot keeps it, so it still counts for HasAvatar and is
    /// still repositioned.
    /// </summary>
    public void HindTransformAblePart(AvatarBindPart abp)
    {
        if (!IsTransformAbleAvatar(abp))
        {
            return;
        }
        if (modelObjs[(int)abp] != null)
        {
            modelObjs[(int)abp].SetActive(false);
        }
    }
    public void ShowTransformAblePart(AvatarBindPart abp)
    {
        if (!IsTransformAbleAvatar(abp))
        {
            return;
        }
        if (modelObjs[(int)abp] != null)
        {
            modelObjs[(int)abp].SetActive(true);
        }
    }
    /// <summary>
    /// Each frame, every loaded transformable part is snapped to its extra bind point if one is
    /// set, otherwise to its default bone.
    /// </summary>
    private void UpdateTransAblePart()
    {
        if (RootObj == null)
        {
            return;
        }

        for (AvatarBindPart abp = AvatarBindPart.EM_TransAbleAvatarBegin; abp < AvatarBindPart.EM_END; abp++)
        {
            if (!IsTransformAbleAvatar(abp))
            {
                continue;
            }
            if (modelObjs[(int)abp] == null)
            {
                continue;
            }
            UnityEngine.Transform transTarget = bonesTranformExtra[(int)abp - (int)AvatarBindPart.EM_TransAbleAvatarBegin];
            bool isExtra = true;
            if (transTarget == null)
            {
                transTarget = bonesTransform[(int)abp];
                isExtra = false;
            }
            CIKTrans ik = IKs[(int)abp - (int)AvatarBindPart.EM_TransAbleAvatarBegin];
            if (ik != null)
            {
                ik.TransRoot(transTarget, isExtra);
            }
            
            // TransRoot skips scaling for extra bind points, so here the whole model takes the
            // bind point's world scale instead.
            if(isExtra)
            {
                modelObjs[(int)abp].transform.localScale = transTarget.lossyScale;
            }
        }
    }
    /************************
       四个skinanim共用同一Root,所以不需要驱动动画
    *************************/
    private void GenerateSkinMesh()
    {
        // Merges the sub-meshes of every loaded skin slot (2..5) into one mesh on the root and
        // remaps their bones, by name, onto the root's own transforms.
        if (RootObj == null)
        {
            return;
        }
        List<UnityEngine.CombineInstance> combineInstances = new List<CombineInstance>();
        List<Material> listMaterial = new List<Material>();
        List<UnityEngine.Transform> listBones = new List<UnityEngine.Transform>();
        UnityEngine.Transform[] allTransform = RootObj.GetComponentsInChildren<UnityEngine.Transform>();
        for (AvatarBindPart abp = AvatarBindPart.EM_SkinAvatarBegin; abp < AvatarBindPart.EM_SkinAvatarEnd; abp++)
        {
            if (IsTransformAbleAvatar(abp))
            {
                continue;
            }
            if (modelObjs[(int)abp] == null)
            {
                continue;
            }
            // A temporary copy is read for renderers and materials and destroyed at the end of
            // each iteration.
            GameObject instanceObj = (UnityEngine.GameObject)GameObject.Instantiate(modelObjs[(int)abp]);
            UnityEngine.SkinnedMeshRenderer[] meshRenders = instanceObj.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();
            if (meshRenders.Length == 0)
            {
                UnityEngine.Debug.Log("can't find skinnedmeshrender in " + instanceObj.name);
            }
            foreach (UnityEngine.SkinnedMeshRenderer meshRender in meshRenders)
            {
                if (meshRender.sharedMesh != null)
                {
                    listMaterial.AddRange(meshRender.materials);
                    // One combine entry per sub-mesh; materials line up with sub-meshes only when
                    // each source renderer has one material per sub-mesh.
                    for (int sub = 0; sub < meshRender.sharedMesh.subMeshCount; sub++)
                    {
                        UnityEngine.CombineInstance instance;
                        instance = new CombineInstance();
                        instance.mesh = meshRender.sharedMesh;
                        instance.subMeshIndex = sub;
                        combineInstances.Add(instance);
                    }

                    // Bones are appended in each renderer's own order, each replaced by the first
                    // root transform with the same name; names not found under the root are not
                    // added.
                    foreach (UnityEngine.Transform trans in meshRender.bones)
                    {
                        foreach (UnityEngine.Transform renderTrans in allTransform)
                        {
                            if (!renderTrans.name.Equals(trans.name))
                            {
                                continue;
                            }
                            listBones.Add(renderTrans);
                            break;
                        }
                    }
                }
            }

            GameObject.Destroy(instanceObj);
        }

        // The first SkinnedMeshRenderer under the root is reused as the merge target, and one is
        // added if there is none; its previous mesh is destroyed before replacement.
        UnityEngine.SkinnedMeshRenderer skinMesh = RootObj.GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();
        if (skinMesh == null)
        {
            skinMesh = RootObj.AddComponent<UnityEngine.SkinnedMeshRenderer>();
        }
        GameObject.Destroy(skinMesh.sharedMesh);
        skinMesh.sharedMesh = new Mesh();
        // Sub-meshes are not merged, so each keeps its own material index, and no matrices are
        // applied, so vertices stay in each source mesh's space.
        skinMesh.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
        skinMesh.bones = listBones.ToArray();
        skinMesh.materials = listMaterial.ToArray();
        NeedGenerateSkinMesh = false;
    }
    /// <summary>
    /// As with transformable parts, the prefab is swapped for an instance before it is prepared for
    /// merging.
    /// </summary>
    private void ChangeSkininstanceModel(AvatarBindPart abp, string strModelName, bool bAynsc = false)
    {
        if (!bAynsc)
        {
            ChangeModelObj(abp, strModelName);

            modelObjs[(int)abp] = (UnityEngine.GameObject)GameObject.Instantiate(modelObjs[(int)abp]);
            OnLoadCompleteSkininstanceModel(abp);
        }
        else
        {
            ChangeModelObjAsync(abp, strModelName);
        }
    }
    /*播放装备动画,0至第0层骨骼动画，1至第1层材质动画*/
    public void PlayEquiAnim(AvatarBindPart abp, string strAnimName, int nLayer, UnityEngine.WrapMode mode, float fSpeed)
    {
        // Only transformable parts with a loaded model can play clips. A playing clip is stopped
        // so it restarts; WrapMode.Default keeps the clip's mode, a speed of 0 keeps its speed,
        // and the cross-fade time of 0 switches at once.
        if (RootObj == null)
        {
            return;
        }
        if (!IsTransformAbleAvatar(abp))
        {
            return;
        }
        if (modelObjs[(int)abp] == null)
        {
            return;
        }
        if (modelObjs[(int)abp].animation[strAnimName] != null)
        {
            if (modelObjs[(int)abp].animation.IsPlaying(strAnimName))
            {
                modelObjs[(int)abp].animation.Stop(strAnimName);
            }
            if (mode != WrapMode.Default)
            {
                modelObjs[(int)abp].animation[strAnimName].wrapMode = mode;
            }
            
            modelObjs[(int)abp].animation[strAnimName].layer = nLayer;
            if (fSpeed != 0.0f)
            {
                modelObjs[(int)abp].animation[strAnimName].speed = fSpeed;
            }

            modelObjs[(int)abp].animation.CrossFade(strAnimName, 0.0f);
        }
    }

    public void PlayRoleAnim(string strAnimName, int nLayer, UnityEngine.WrapMode mode, float fSpeed)
    {
        if (RootObj == null)
        {
            return;
        }
        // Prefers a "_female" clip when it exists, e.g. "idle" becomes "idle_female"; otherwise
        // the plain clip is used.
        if (!IsMale())
        {
            string strSexAnimName = strAnimName;
            strSexAnimName = strAnimName + "_female";
            if (RootObj.animation[strSexAnimName] != null)
            {
                strAnimName = strSexAnimName;
            }
        }
        if (RootObj.animation[strAnimName] != null)
        {
            if (RootObj.animation.IsPlaying(strAnimName))
            {
                RootObj.animation.Stop(strAnimName);
            }
            if (mode != WrapMode.Default)
            {
                RootObj.animation[strAnimName].wrapMode = mode;
            }
            RootObj.animation[strAnimName].layer = nLayer;
            if (fSpeed != 0.0f)
            {
                RootObj.animation[strAnimName].speed = fSpeed;
            }

            // Unlike equipment clips, the body cross-fades over 0.5 seconds.
            RootObj.animation.CrossFade(strAnimName, 0.5f);
        }
    }
    /// <summary>
    /// Loops the active idle on layer 0 and plays the one-shot activation on layer 1.
    /// </summary>
    public void ActiveEqui(AvatarBindPart abp)
    {
        if (RootObj == null)
        {
            return;
        }
        if (!IsTransformAbleAvatar(abp))
        {
            return;
        }
        if (modelObjs[(int)abp] == null)
        {
            return;
        }
        PlayEquiAnim(abp, "activeidle", 0, UnityEngine.WrapMode.Loop, 0.0f);
        PlayEquiAnim(abp, "active", 1, UnityEngine.WrapMode.Once, 0.0f);
    }
    /// <summary>
    /// Mirror of ActiveEqui with the deactivation clips.
    /// </summary>
    public void DeactiveEqui(AvatarBindPart abp)
    {
        if (RootObj == null)
        {
            return;
        }
        if (!IsTransformAbleAvatar(abp))
        {
            return;
        }
        if (modelObjs[(int)abp] == null)
        {
            return;
        }
        PlayEquiAnim(abp, "deactiveidle", 0, UnityEngine.WrapMode.Loop, 0.0f);
        PlayEquiAnim(abp, "deactive", 1, UnityEngine.WrapMode.Once, 0.0f);
    }
    /// <summary>
    /// Carries the slot and requested name through the loader to OnAsyncComplete.
    /// </summary>
    private class AsyncData
    {
        public AvatarBindPart m_abp;
        public string m_name;
        public AsyncData(AvatarBindPart abp, string name)
        {
            m_abp = abp;
            m_name = name;
        }
    }
    /// <summary>
    /// Seconds accumulated by Update for the wing activate/deactivate cycle.
    /// </summary>
    private float ftime=0.0f;
    /// <summary>
    /// Order matters: reconciling first sets NeedGenerateSkinMesh for this frame's changes, the
    /// merge follows, and parts are placed last so they see the current bones.
    /// </summary>
    public void Update()
    {
        if (!isUsing)
        {
            return;
        }
		ChangeAvatarsByTargetCCI();
		if (NeedGenerateSkinMesh)
        {
            GenerateSkinMesh();
        }
		UpdateTransAblePart();
        
        // Wings activate once ftime passes 5 (it jumps to 6 so the 5–6 window is not hit again)
        // and deactivate once it passes 10, then the cycle restarts; a frame that jumps from below
        // 5 to past 6 skips activation.
        ftime += UnityEngine.Time.deltaTime;
        if (ftime > 10.0f)
        {
            DeactiveEqui(AvatarBindPart.EM_Wings);
            ftime=0.0f;
        }
        else if (ftime > 5.0f && ftime < 6.0f)
        {
            ActiveEqui(AvatarBindPart.EM_Wings);
            ftime = 6.0f;
        }
	}
    //该对象是自动销毁的，销毁之前得标记不用了
    private bool isUsing = true;

    /// <summary>
    /// Copied from the collocation table; IsMale treats 0 as male.
    /// </summary>
    private int m_nSex;

    /// <summary>
    /// Default comes from the collocation table, target holds the requested IDs, and current holds
    /// the IDs actually applied; all three are indexed by AvatarBindPart.
    /// </summary>
    private CTBLInfo.CCollocateInfo m_cDefaultCCI = new CTBLInfo.CCollocateInfo();
    private CTBLInfo.CCollocateInfo m_cCurrentCCI = new CTBLInfo.CCollocateInfo();
    private CTBLInfo.CCollocateInfo m_cTargetCCI = new CTBLInfo.CCollocateInfo();

}
