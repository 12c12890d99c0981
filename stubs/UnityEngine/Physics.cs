// Stand-in for UnityEngine's physics (Collider, SphereCollider, BoxCollider, Rigidbody, Collision, ContactPoint, Physics,
// RaycastHit): plain, holds what the code sets. No collision detection (Physics.Raycast answers false); a Rigidbody only
// integrates the forces and velocity the code gives it in the fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>World bounds: the transform's position and scale.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class Rigidbody : Component
    {
        private Vector3 force;
        private bool sleeping;

        public float mass = 1f;
        public bool freezeRotation;
        public Vector3 velocity;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);

        public void AddForce(Vector3 f, ForceMode mode)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }

        public void Sleep()
        {
            sleeping = true;
            velocity = Vector3.zero;
            force = Vector3.zero;
        }

        /// <summary>One fixed step: forces to velocity, velocity to position. There is no world gravity: the game pulls
        /// its bodies toward the planet itself.</summary>
        internal void Step(float dt)
        {
            if (sleeping || mass <= 0f) { force = Vector3.zero; return; }
            Vector3 acceleration = force / mass;
            velocity += acceleration * dt;
            transform.position += velocity * dt;
            force = Vector3.zero;
        }
    }

    /// <summary>Nothing collides here, so no Collision or RaycastHit is ever filled in: they only give what the code reads.</summary>
    public struct ContactPoint
    {
        public Vector3 point { get; }
        public Collider otherCollider { get; }
    }

    public class Collision
    {
        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts { get; } = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Vector3 point { get; }
        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>No collision detection here: nothing is ever hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>Nothing collides here, so there is nothing to leave out.</summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
    }

    public static class LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }
        };

        /// <summary>The built-in layers, then each new name gets the next free user layer (8 and up), as the project's layer list would.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (!layers.TryGetValue(layerName, out int layer))
            {
                layer = 8;
                while (layers.ContainsValue(layer)) layer++;
                if (layer > 31) return -1;
                layers[layerName] = layer;
            }
            return layer;
        }
    }
}
