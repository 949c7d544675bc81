// Stand-in for the engine's Transform: position, rotation and scale in a parent/child hierarchy (no rotation of children).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each transform stores its world position, and a move shifts every descendant by the same
    /// delta; localScale never reaches children, whereas Unity scales a child's position and size
    /// by its parents' scale.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition;

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                var delta = value - worldPosition;
                foreach (var t in SelfAndDescendants()) t.worldPosition += delta;
            }
        }
        public Vector3 localPosition
        {
            get => parentTransform == null ? worldPosition : worldPosition - parentTransform.worldPosition;
            set => position = parentTransform == null ? value : parentTransform.worldPosition + value;
        }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentTransform; }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var local = localPosition;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (newParent != null) gameObject.owner = newParent.gameObject.owner;
            if (!worldPositionStays) localPosition = local;
        }
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }
    }
}
