// The engine's stand-in (not the engine): transforms as a plain 2D affine hierarchy, rotation about z only.
// RectTransform anchors sit at the parent's centre, so anchoredPosition is the local position.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 localPos;
        float angle;
        Vector3 scale = Vector3.one;

        public Transform parent { get { return parentTransform; } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = Vector3.zero, lossy = Vector3.one;
            float worldAngle = 0f;
            if (worldPositionStays) { world = position; lossy = lossyScale; worldAngle = WorldAngle; }
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                angle = worldAngle - (newParent != null ? newParent.WorldAngle : 0f);
                Vector3 p = newParent != null ? newParent.lossyScale : Vector3.one;
                scale = new Vector3(lossy.x / p.x, lossy.y / p.y, lossy.z / p.z);
            }
            if (!was && gameObject.activeInHierarchy) EngineLoop.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy) EngineLoop.Deactivate(gameObject);
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        List<Transform> Siblings { get { return parentTransform != null ? parentTransform.children : null; } }
        /// <summary>
        /// With no parent this does nothing, where the engine would move a root object among the
        /// scene's roots.
        /// </summary>
        public void SetAsFirstSibling() { var s = Siblings; if (s == null) return; s.Remove(this); s.Insert(0, this); }
        public void SetAsLastSibling() { var s = Siblings; if (s == null) return; s.Remove(this); s.Add(this); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// The stored angle comes back as it was set, for example -90 or 450, while the engine
        /// reports euler angles from 0 to 360; the x and y given here are dropped.
        /// </summary>
        public Vector3 localEulerAngles { get { return new Vector3(0f, 0f, angle); } set { angle = value.z; } }

        float WorldAngle { get { return angle + (parentTransform != null ? parentTransform.WorldAngle : 0f); } }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0f, 0f, WorldAngle); }
            set { angle = value.z - (parentTransform != null ? parentTransform.WorldAngle : 0f); }
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPos) : localPos; }
            set { localPos = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parentTransform != null ? parentTransform.lossyScale : Vector3.one;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        Vector3 ToParent(Vector3 p, bool move)
        {
            float x = p.x * scale.x, y = p.y * scale.y;
            float c = Mathf.Cos(angle * Mathf.Deg2Rad), s = Mathf.Sin(angle * Mathf.Deg2Rad);
            var q = new Vector3(c * x - s * y, s * x + c * y, p.z * scale.z);
            return move ? q + localPos : q;
        }

        Vector3 FromParent(Vector3 p, bool move)
        {
            if (move) p = p - localPos;
            float c = Mathf.Cos(angle * Mathf.Deg2Rad), s = Mathf.Sin(angle * Mathf.Deg2Rad);
            return new Vector3((c * p.x + s * p.y) / scale.x, (-s * p.x + c * p.y) / scale.y, p.z / scale.z);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.parentTransform) p = t.ToParent(p, true);
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return FromParent(parentTransform != null ? parentTransform.InverseTransformPoint(p) : p, true);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            return FromParent(parentTransform != null ? parentTransform.InverseTransformVector(v) : v, false);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The size comes from sizeDelta alone, as though the min and max anchors met, so it never
        /// stretches with the parent as the engine's rect can.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
