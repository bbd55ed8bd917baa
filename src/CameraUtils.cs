/*
 * Measures how much of the world a camera covers at a given depth. It projects the bottom-left and
 * top-right pixel corners of the screen to world points with ScreenToWorldPoint and subtracts
 * them. The variants differ only in the z value they pass and in the scale of the result. Most
 * subtract the camera's world z from the requested depth, because ScreenToWorldPoint expects a
 * distance from the camera. GetAreaSize2 passes the depth through unchanged, and GetAreaSize
 * returns half the size.
 */
using UnityEngine;

public static class CameraUtils {
    public static Camera main;
    /// <summary>
    /// Return the screen size in meters
    /// </summary>
    /// <param name="depth">World coordinate depth to project onto</param>
    public static Vector2 GetCameraAreaSize (float depth) {
        // Uses whichever camera Unity currently reports as Camera.main, not the static field
        // declared above.
        return GetCameraAreaSize(Camera.main, depth);
    }

    public static Vector2 GetCameraAreaSize(Camera camera, float depth) {
        // Turning an absolute world z into a camera distance this way only holds for a camera that
        // looks straight along the z axis.
        Vector3 botLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, depth - camera.transform.position.z));
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, depth - camera.transform.position.z));
        return new Vector2(topRight.x - botLeft.x, topRight.y - botLeft.y);
    }

    public static Vector2 GetAreaSizeWRONG (this Camera camera, float depth) {
        Vector3 botLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, depth - camera.transform.position.z));
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, depth - camera.transform.position.z));
        return new Vector2(topRight.x - botLeft.x, topRight.y - botLeft.y);
    }

    public static Vector2 GetAreaSize2(this Camera camera, float depth) {
        Vector3 botLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, depth));
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, depth));
        return new Vector2(topRight.x - botLeft.x, topRight.y - botLeft.y);
    }

    // Half size of the area, using the camera transform depth
    public static Vector2 GetAreaSize(this Camera camera, float depth) {
        Vector3 botLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, depth - camera.transform.position.z));
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, depth - camera.transform.position.z));
        // If the visible region is 20 by 10 world units at that depth, this returns (10, 5).
        return new Vector2((topRight.x - botLeft.x) * 0.5f, (topRight.y - botLeft.y) * 0.5f);
    }
}
