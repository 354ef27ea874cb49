/*
 * A drag-and-drop item that keeps the base component's bookkeeping for the start and end of a drag
 * but hands the rest to delegates that other code sets. Start records the touch and turns off the
 * scroll view and the collider. Move only forwards the delta. Release resets the touch and turns
 * both back on, then calls the release delegate with the dragged object and the surface. Get finds
 * the component on an object or adds one.
 */
using UnityEngine;

public class CUForwardDragDropItem : UIDragDropItem {
        public delegate void VoidDelegate( GameObject go);
        public delegate void DropGameobject(GameObject drag, GameObject surface);
        public VoidDelegate ForwardDragDropStart;
        public DropGameobject ForwardDragDropRelease;
        public delegate void VectorDelegate(Vector3 delta);
        public VectorDelegate ForwardDragDropMove;

        protected override void OnDragDropStart()
        {
            // The UIRoot is looked up from the parent only while it is unset, and then kept for
            // later drags.
            if (mRoot == null) mRoot = NGUITools.FindInParents<UIRoot>(mTrans.parent);

            // Remembers which touch began the drag; release sets this back to int.MinValue.
            mTouchID = UICamera.currentTouchID;

            // Disable the drag scroll view script
           
            if (mDragScrollView != null) mDragScrollView.enabled = false;

            // Disable the collider so that it doesn't catch events
            if (mCollider != null) mCollider.enabled = false;

            if (ForwardDragDropStart != null) ForwardDragDropStart(gameObject);
        }

        protected override void OnDragDropMove(Vector3 delta)
        {
            // Nothing moves the item here, so if no delegate is set the item stays where it is
            // during the drag.
            if (ForwardDragDropMove != null) ForwardDragDropMove(delta);
        }

        /// <summary>
        /// Drop the dragged object onto the specified object.
        /// </summary>

        protected override void OnDragDropRelease(GameObject surface)
        {
            // Re-enable the collider
            mTouchID = int.MinValue;
            if (mDragScrollView != null) mDragScrollView.enabled = true;
            if (mCollider != null) mCollider.enabled = true;

         
            // Runs after the collider and scroll view are turned back on, so the handler sees an
            // item that can take events again.
            if (ForwardDragDropRelease != null) ForwardDragDropRelease(gameObject, surface);
        }

        /// <summary>
        /// Hides the base Get so callers get this type, adding the component when the object has
        /// none.
        /// </summary>
        static public new CUForwardDragDropItem Get(GameObject go)
        {
            CUForwardDragDropItem comp = go.GetComponent<CUForwardDragDropItem>();
            if (comp == null) comp = go.AddComponent<CUForwardDragDropItem>();
            return comp;
        }
    }
