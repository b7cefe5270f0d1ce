// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, world and local position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Quaternion rot = Quaternion.identity;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        internal Transform Root => parentField == null ? this : parentField.Root;
        internal Vector3 Lossy => parentField == null ? localScale : Vector3.Scale(parentField.Lossy, localScale);

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.position + parentField.rotation * Vector3.Scale(parentField.Lossy, localPosition);
            set
            {
                if (parentField == null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(parentField.rotation) * (value - parentField.position), s = parentField.Lossy;
                localPosition = new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Quaternion rotation
        {
            get => parentField == null ? rot : parentField.rotation * rot;
            set => rot = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Vector3 right
        {
            get => rotation * new Vector3(1, 0, 0);
            // Unity sets rotation to FromToRotation(right, value); this stub always turns about
            // the z axis only, so the z component of value is ignored.
            set => rotation = Quaternion.AngleAxis(Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg, Vector3.forward);
        }

        public Transform parent { get => parentField; set => SetParent(value); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            for (Transform t = p; t != null; t = t.parentField) if (t == this) return;
            Vector3 wp = position, ws = Lossy;
            Quaternion wr = rotation;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.Lossy;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            gameObject.Activate();
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(float xAngle, float yAngle, float zAngle) => rot = rot * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Unity uses anchors to place the rect within its parent; in this stub they are only
        /// stored and never affect position.
        /// </summary>
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
    }
}
