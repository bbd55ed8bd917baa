/*
 * Each frame, adds one arbitrary triangle to the shared generated-geometry mesh data for its type.
 * It uses vertices stored relative to the piece plus the object's world XY position, its Z
 * rotation in radians, and its X scale times 1/32.
 */
using UnityEngine;
using lemon.graphic;

namespace lemon
{
    public class TriangleCustomGeometryHandler : MonoBehaviour
    {
        public void Init(GeneratedGeometryObject.Type type, Vector2 vertex0, Vector2 vertex1, Vector2 vertex2)
        {
            this.type = type;
            this.vertex0 = vertex0;
            this.vertex1 = vertex1;
            this.vertex2 = vertex2;
            my_transform = transform;
        }

        void Update()
        {
            GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(type);

            Vector3 posOffset = this.transform.position;
            // Despite its name, this holds the position's XY, which offsets each stored vertex.
            Vector2 rotationOffset = new Vector2(posOffset.x, posOffset.y);

            meshData.AddPositionXYZValueAZValueBUV0UV1(vertex0 + rotationOffset, my_transform.rotation.eulerAngles.z * Mathf.Deg2Rad, my_transform.lossyScale.x * compressValue, vertex1 + rotationOffset, vertex2 + rotationOffset);
        }

        public Vector2 vertex0;
        public Vector2 vertex1;
        public Vector2 vertex2;
        public Transform my_transform;
        public GeneratedGeometryObject.Type type;

        public const float compressValue = 1f/32f;
    }
}
