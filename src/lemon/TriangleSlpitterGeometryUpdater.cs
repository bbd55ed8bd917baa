/*
 * Each frame, draws all triangles of one splitter in two batches: isosceles pieces as parameter
 * sets, and other pieces as three offset vertices. Each batch goes to the mesh data picked by the
 * splitter's color. The handler lists and their transforms are read directly, so pieces moved by
 * physics are drawn where they currently are.
 */
using UnityEngine;
using lemon.graphic;

namespace lemon
{
    public class TriangleSlpitterGeometryUpdater : MonoBehaviour
    {
        public TriangleSplitter	triangleSplitter;
        public const float compressValue = 1f / 32f;

        void Update()
        {
            // This is the color's offset past Enemy, floored at 0. It relies on the color enum and
            // the geometry type enum listing colors in the same order: a color two after Enemy
            // selects SplitedTrianglesIsoscelesEnemy + 2.
            int index = Mathf.Max(0, (int)triangleSplitter.colorType - (int)flatHeroes.Palette.ColorType.Enemy);
            GeneratedGeometryObject.Type geomType = GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesEnemy + index;
            GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(geomType);

            int count = triangleSplitter.m_triangleIsoscelesHandlers.Count;
            for (int i = 0; i < count; ++i)
            {
                meshData.AddPosition2ZValuesUV0xUV0y(triangleSplitter.m_triangleIsoscelesHandlers[i].transform.position, triangleSplitter.m_triangleIsoscelesHandlers[i].transform.localRotation.eulerAngles.z * Mathf.Deg2Rad + triangleSplitter.m_triangleIsoscelesHandlers[i].rotationOffset, triangleSplitter.m_triangleIsoscelesHandlers[i].transform.lossyScale.x * compressValue, triangleSplitter.m_triangleIsoscelesHandlers[i].triangleWidth, triangleSplitter.m_triangleIsoscelesHandlers[i].triangleMainAngle);
            }

            // The same color offset picks the custom-triangle batch.
            geomType = GeneratedGeometryObject.Type.SplitedTrianglesCustomEnemy + index;
            meshData = GeneratedGeometriesManager.Get().GetMeshData(geomType);

            count = triangleSplitter.m_triangleCustomHandlersCustom.Count;
            for (int i = 0; i < count; ++i)
            {
                Vector3 posOffset = triangleSplitter.m_triangleCustomHandlersCustom[i].transform.position;
                // Holds the piece's world XY, which is added to each stored vertex.
                Vector2 rotationOffset = new Vector2 (posOffset.x, posOffset.y);

                meshData.AddPositionXYZValueAZValueBUV0UV1(triangleSplitter.m_triangleCustomHandlersCustom[i].vertex0 + rotationOffset, triangleSplitter.m_triangleCustomHandlersCustom[i].transform.rotation.eulerAngles.z * Mathf.Deg2Rad, triangleSplitter.m_triangleCustomHandlersCustom[i].transform.lossyScale.x * compressValue, triangleSplitter.m_triangleCustomHandlersCustom[i].vertex1 + rotationOffset, triangleSplitter.m_triangleCustomHandlersCustom[i].vertex2 + rotationOffset);
            }
        }
    }
}
