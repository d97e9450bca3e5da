// Stand-in for the Unity engine: Transform and RectTransform. A child sits at its parent's
// position plus the parent's scale times its local position; parent rotation is not applied.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        private Vector3 localPos;
        private Vector3 localEuler;

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world position, as Unity does.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            // Only the position is restored here, whereas Unity also keeps the world rotation and
            // scale by changing the local ones.
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos); }
            set
            {
                if (parentTransform == null)
                {
                    localPos = value;
                    return;
                }
                Vector3 scale = parentTransform.lossyScale;
                Vector3 offset = value - parentTransform.position;
                localPos = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Vector3 localEulerAngles
        {
            // The angles come back exactly as set, so -90 stays -90, whereas Unity reads them from
            // the rotation in 0..360 and gives 270.
            get { return localEuler; }
            set { localEuler = value; }
        }

        public Vector3 eulerAngles
        {
            // This gives the same angles as localEulerAngles and ignores any parent, whereas in
            // Unity it is the world rotation.
            get { return localEuler; }
            set { localEuler = value; }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(localEuler); }
            set { localEuler = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
