// Stand-in for UnityEngine's Transform: a real hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        #region Hierarchy

        /// <summary>Setting the parent keeps the world position, rotation and scale, as the engine does.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        private void SetParent(Transform newParent)
        {
            if (newParent == parentTransform) return;
            for (Transform t = newParent; t != null; t = t.parentTransform)
                if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Engine.ChangeActivity(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            position = pos;
            rotation = rot;
            Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
            localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        internal void AttachTo(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        internal void DetachFromParent()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        /// <summary>
        /// An index outside the child list throws the list's ArgumentOutOfRangeException in this
        /// stub, whereas Unity throws a UnityException reporting that the transform child is out of
        /// bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>Finds a direct child by name, or descends a path such as "A/B" (inactive children included).</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                current = current.children.FirstOrDefault(c => !c.isDestroyed && c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Transform FindChild(string name) => Find(name);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        #endregion

        #region Local and world values

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationValue.eulerAngles; }
            set { localRotationValue = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPositionValue) : localPositionValue; }
            set { localPositionValue = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * localRotationValue : localRotationValue; }
            set { localRotationValue = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScaleValue) : localScaleValue;

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        #endregion

        #region Conversions

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentTransform != null ? parentTransform.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform != null ? parentTransform.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
        }

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;

        #endregion

        #region Movement

        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotationValue = localRotationValue * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));

        /// <summary>Old engine form: turns around a world axis through the own position, angle in radians.</summary>
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        /// <summary>Old engine form: turns around a local axis, angle in radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            localRotationValue = localRotationValue * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }

        #endregion
    }
}
