// Stand-in for Unity's UnityEngine.Transform: the hierarchy, local and world placement, and
// Find/FindChild by "a/b/c" path, which make blank children where a placeholder has none.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTran;
        List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTran; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }


        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            Detach();
            parentTran = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.ActivityChanged(before);
        }

        internal void Detach()
        {
            if (parentTran != null)
            {
                parentTran.children.Remove(this);
            }
            parentTran = null;
        }

        static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        internal Vector3 lossyScale
        {
            get
            {
                if (parentTran == null)
                {
                    return localScale;
                }
                Vector3 ps = parentTran.lossyScale;
                return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (parentTran == null)
                {
                    return localPosition;
                }
                Vector3 ps = parentTran.lossyScale;
                Vector3 scaled = new Vector3(ps.x * localPosition.x, ps.y * localPosition.y, ps.z * localPosition.z);
                return parentTran.position + parentTran.rotation * scaled;
            }
            set
            {
                if (parentTran == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 ps = parentTran.lossyScale;
                Vector3 v = Quaternion.Inverse(parentTran.rotation) * (value - parentTran.position);
                localPosition = new Vector3(Div(v.x, ps.x), Div(v.y, ps.y), Div(v.z, ps.z));
            }
        }

        internal Quaternion rotation
        {
            get { return parentTran == null ? localRotation : parentTran.rotation * localRotation; }
            set { localRotation = parentTran == null ? value : Quaternion.Inverse(parentTran.rotation) * value; }
        }



        /// <summary>
        /// The child at this "a/b/c" path; children missing on the way are made blank.
        /// </summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                // Where no child of that name exists, this stub makes a blank GameObject and
                // parents it in place, so a lookup never gives null. Unity's Transform.Find
                // returns null for a path it cannot match.
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(cur, false);
                }
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }
    }
}
