/*
 * Each frame, adds one isosceles triangle to the generated-geometry mesh data for its type. It
 * passes the world position, the local Z rotation in radians plus a fixed offset, the X scale
 * times 1/32, and the width and main-angle values that Init sets once.
 */
using UnityEngine;
using lemon.graphic;

namespace lemon
{
    public class TriangleGeometryHandler : MonoBehaviour
    {
	    public void Init(GeneratedGeometryObject.Type geometryType, float triangleWidth, float triangleMainAngle, float rotationOffset)
	    {
		    this.triangleWidth = triangleWidth;
		    this.triangleMainAngle = triangleMainAngle;
		    this.rotationOffset = rotationOffset;
		    this.geometryType = geometryType;
	    }

	    void Update()
	    {
            GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(geometryType);
            // Uses localRotation, so a rotated parent does not add to the angle.
            meshData.AddPosition2ZValuesUV0xUV0y(transform.position, transform.localRotation.eulerAngles.z * Mathf.Deg2Rad + rotationOffset, transform.lossyScale.x * compressValue, triangleWidth, triangleMainAngle);
        }
        
        public float triangleWidth;
	    public float triangleMainAngle;
	    public float rotationOffset;
	    public GeneratedGeometryObject.Type geometryType;

        public const float compressValue = 1f/32f;
    }
}
