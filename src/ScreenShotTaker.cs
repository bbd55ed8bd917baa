/*
 * Saves PNG screenshots captured at superSize times the screen resolution, each named after the
 * current local time. TakeScreenShotPaused scales time to zero through TimeManager and only sets a
 * flag. The next Update captures the shot and then pauses the editor with Debug.Break.
 */
using System;
using UnityEngine;

using lemon;

[ExecuteInEditMode]
public class ScreenShotTaker : MonoBehaviour {

    /// <summary>
    /// Set by TakeScreenShotPaused and cleared in Update, so exactly one capture follows each
    /// request.
    /// </summary>
    private bool m_takeShootNextFrameAndBreak;
    public int superSize = 8;

    // Update is called once per frame
    void Update() {
        if (m_takeShootNextFrameAndBreak) {
            m_takeShootNextFrameAndBreak = false;
            TakeScreenShot();
            Debug.Break();
        }
    }

    public void TakeScreenShotPaused() {
        TimeManager.Get().MultiplyTime(this, 0);
        m_takeShootNextFrameAndBreak = true;
    }

    public void TakeScreenShot() {
        // The name holds day-month-year and then hours, minutes and seconds, so two shots taken
        // within the same second get the same path.
        string datetime = DateTime.Now.ToString("dd-MM-yyyy HHmmss");
        string picPath = "screenshot " + datetime + ".png";
        Camera.main.Render();
        Application.CaptureScreenshot(picPath, superSize);
    }
}
