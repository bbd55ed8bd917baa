/*
 * Tracks the primary mouse button as static, per-frame drag data. Update first clears every
 * output, then records start values when the button goes down. While the button is held, it
 * computes the total and per-frame drag in pixels and centimetres, an axis-locked copy of each,
 * how long the pointer has been still, and a double-click flag. The values hold for the rest of
 * the frame after this Update runs. All state is static, so every instance writes the same fields.
 */
using UnityEngine;

namespace lemon{
public class Touch : MonoBehaviour {

    static int touchId = 0;

    static float doubleStartTime = 0f;           //double touch
    static float doubleClickWindow = 0.2f;      //in sec
    /// <summary>
    /// True only in the frame of a press that begins within 0.2 s of the previous press.
    /// </summary>
    public static bool doubleClick { get; private set; }


    static Vector3 touchStartPos;
    public static Vector3 dragVector { get; private set; }
    public static Vector3 frameDragVector { get; private set; }

    public static Vector3 dragVectorInCm { get; private set; }
    public static Vector3 frameDragVectorInCM { get; private set; }

    public static Vector3 clampedDragVector { get; private set; }
    public static Vector3 clampedFrameDrag { get; private set; }

    public static Vector3 clampedDragInCM { get; private set; }
    public static Vector3 clampedFrameDragInCM { get; private set; }

    /// <summary>
    /// Zero until the drag locks to one axis, then right or up for the rest of the press.
    /// </summary>
    static Vector3 dirMask = Vector3.zero;

    public static float touchTime{ get; private set; }
    public static float stopedTime{ get; private set; }

    static Vector3 lastFrameMousePos;
    static float stillStartTime = 0f;

    void Update()
    {
        dragVector = Vector3.zero;
        frameDragVector = Vector3.zero;
        dragVectorInCm = Vector3.zero;
        frameDragVectorInCM = Vector3.zero;

        clampedDragVector = Vector3.zero;
        clampedFrameDrag = Vector3.zero;
        clampedDragInCM = Vector3.zero;
        clampedFrameDragInCM = Vector3.zero;

        touchTime = 0f;
        stopedTime = 0f;
        doubleClick = false;

        // A press starts a new gesture: the start position, still timer and last position are
        // reset, and the axis lock is cleared.
        if(Input.GetMouseButtonDown(0))
        {
            touchId++;
            touchStartPos = Input.mousePosition;
            stillStartTime = Time.unscaledTime;
            lastFrameMousePos = Input.mousePosition;
            

            dirMask = Vector3.zero;

            //double click
            if (Time.realtimeSinceStartup - doubleStartTime <= doubleClickWindow)
            {
                doubleClick = true;
                doubleStartTime = doubleClickWindow + 0.1f;
            }else{
                doubleStartTime = Time.realtimeSinceStartup;
            }
        }



        if(Input.GetMouseButton(0))
        {

            touchTime = Time.realtimeSinceStartup - doubleStartTime;
            dragVector = Input.mousePosition - touchStartPos;
            frameDragVector = Input.mousePosition - lastFrameMousePos;
            lastFrameMousePos = Input.mousePosition;


            Vector3 velDirection = dragVector.normalized;
            float distanceInch = (dragVector.magnitude / Screen.dpi);
            // Multiplying inches by 2.54 gives centimetres: 100 px at 100 dpi is 1 inch, about
            // 2.54 cm by this formula.
            float distanceCm = distanceInch * 2.54f;


            // Once the drag passes 0.6 cm with no axis chosen, it locks to horizontal when the
            // direction is within 60 degrees of the x axis (|cos| > 0.5), otherwise to vertical.
            // For example, a drag of (60, 20) px has a dot of about 0.95 and locks right.
            if(dirMask.sqrMagnitude == 0f && distanceCm > 0.6f)
            {
                if(Mathf.Abs( Vector3.Dot(velDirection, Vector3.right)) > 0.5)
                {
                    dirMask = Vector3.right;
                }else{
                    dirMask = Vector3.up;
                }
            }else{
                // Clamped vectors keep only the locked axis, so (60, 20) locked right becomes (60,
                // 0). Before the lock, and in the frame the lock is chosen, they stay zero.
                velDirection = dirMask;
                clampedDragVector = new Vector3(dirMask.x * dragVector.x, dirMask.y * dragVector.y, dirMask.z * dragVector.z);
                clampedFrameDrag = new Vector3(dirMask.x * frameDragVector.x, dirMask.y * frameDragVector.y, dirMask.z * frameDragVector.z);
            }

            // Pixels divided by dpi times 0.3937 gives the drag length in centimetres used by the
            // distance check above.
            dragVectorInCm = dragVector / (Screen.dpi * 0.3937f);
            frameDragVectorInCM = frameDragVector / (Screen.dpi * 0.3937f);

            clampedDragInCM = clampedDragVector / (Screen.dpi * 0.3937f);
            clampedFrameDragInCM = clampedFrameDrag / (Screen.dpi * 0.3937f);


            // Moving less than about 0.71 px this frame (squared length under 0.5) counts as
            // still, and stopedTime grows in unscaled time; any larger move restarts the still
            // timer.
            if(frameDragVector.sqrMagnitude < 0.5f)
            {
                stopedTime = Time.unscaledTime - stillStartTime;
            }else{
                stopedTime = 0.0f;
                stillStartTime = Time.unscaledTime;
            }
        }else{
            // With the button up the still time is zero; the other outputs were already cleared at
            // the top of Update.
            stopedTime = 0.0f;
        }


    }


}
    
}
