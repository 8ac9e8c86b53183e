// Stand-in for the Unity engine (UnityEngine): Mesh as its vertices (CombineMeshes joins them), MeshFilter and CombineInstance. Draws nothing.

using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];

        /// <summary>The vertices of every instance's mesh, through its matrix, one after another.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            List<Vector3> all = new List<Vector3>();
            foreach (CombineInstance ci in combine)
                if (ci.mesh != null)
                    foreach (Vector3 v in ci.mesh.vertices)
                        all.Add(ci.transform.MultiplyPoint3x4(v));
            vertices = all.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>mesh and sharedMesh are the same mesh here (no per-filter copy).</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }
}
