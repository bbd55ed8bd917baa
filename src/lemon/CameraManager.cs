/*
 * Owns the scene camera's base position and rebuilds the camera transform from it in every
 * LateUpdate. On top of the base it adds the active position and rotation shakes and the average
 * of the offsets added during the frame. Shake and offsets change only the transform, so
 * GetCameraPosition and SetCameraPosition always work with the unshaken position. Init can route
 * the scene camera into a low-resolution render texture shown in front of a separate orthographic
 * post-effect camera, switched with UsePostProcessCamera. The first instance to wake becomes the
 * singleton returned by Get, and the static properties go through it.
 */
using UnityEngine;
using flatHeroes;
using lemon.graphic;

namespace lemon {

    public class CameraManager : MonoBehaviour 
    {
        public bool m_shakeEnabled = true;

        /// <summary>
        /// Set only by the first Awake; later instances leave it unchanged.
        /// </summary>
        static CameraManager ms_instance;

        ShakeVector3Action m_shakeAction;
        ShakeFloatAction m_rotationShakeAction;

        public RenderTexture sceneRenderTextureResult { get { return sceneOutputFrame.renderTexture; } }

        /// <summary>
        /// Base camera position, without shake or per-frame offsets.
        /// </summary>
        Vector3 m_currentCamPos;
        /// <summary>
        /// Sum and count of the offsets added since the last LateUpdate; the sum is divided by the
        /// count when applied.
        /// </summary>
        Vector3 m_frameAccumOffset = Vector3.zero;
        int m_numFrameOffsets;
        RenderTexture m_defaultOutput;
        CameraOutputFrame sceneOutputFrame;
        /// <summary>
        /// Makes the next LateUpdate skip its whole update, then clears itself.
        /// </summary>
        public bool m_freezeThisFrame;
        public static int numFrameOffsets { get { return Get().m_numFrameOffsets; } }

        public Camera sceneCamera
        {
            get;
            private set;
        }

        public Camera postEffectCamera
        {
            get;
            private set;
        }

        public Camera finalCamera
        {
            get;
            private set;
        }

        public static bool freezeThisFrame { get { return Get().m_freezeThisFrame; } set { Get().m_freezeThisFrame = value; } }

        public static CameraManager Get()
        {
            return ms_instance;
        }
        
        void Awake()
        {
            if (ms_instance == null)
            {
                ms_instance = this;
                ms_instance.Init();
            }
        }

        // Use this for initialization
        public void Init()
        {
            Init(Camera.main, null);
        }

        public void Init(Camera camera, RenderTexture defaultOutput)
        {
            sceneCamera = camera;
            m_defaultOutput = defaultOutput;
            
            // Keeps the camera's aspect at a fixed height of 320: a 1920x1080 camera gives
            // 1920*320/1080 = 568.9, rounded to 569.
            int rtWidth = Mathf.RoundToInt((sceneCamera.pixelWidth * 320) / (float)sceneCamera.pixelHeight);
            sceneOutputFrame = CameraOutputFrame.GenerateGameObject(sceneCamera, rtWidth, 320, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            // Point filtering keeps pixels hard-edged when the small texture is enlarged.
            sceneOutputFrame.renderTexture.filterMode = FilterMode.Point;


            var postEffectCameraObject = new GameObject("PostEffect Camera");
            // Placed away from the scene. Its clip range of 0.1 to 0.3 takes in the output frame,
            // which sits 0.2 in front of it.
            postEffectCameraObject.transform.transform.localPosition = new Vector3(-500, 0, 0);
            postEffectCamera = postEffectCameraObject.AddComponent<Camera>();
            postEffectCamera.depth = 0;
            postEffectCamera.renderingPath = RenderingPath.Forward;
            postEffectCamera.backgroundColor = Color.gray;
            postEffectCamera.clearFlags = CameraClearFlags.SolidColor;
            postEffectCamera.nearClipPlane = 0.1f;
            postEffectCamera.farClipPlane = 0.3f;
            postEffectCamera.orthographic = true;
            // An orthographic size of 0.5 makes the view one unit tall.
            postEffectCamera.orthographicSize = 0.5f;

            sceneOutputFrame.transform.SetParentAndReset(postEffectCamera.transform);
            sceneOutputFrame.transform.localPosition = Vector3.forward * .2f;



            m_currentCamPos = sceneCamera.transform.position;
            m_shakeAction = new ShakeVector3Action(0, Vector2.zero, Vector2.zero);
            m_rotationShakeAction = new ShakeFloatAction(0,0,0);
            // Starts with the scene camera rendering to the default output and the post-effect
            // camera turned off.
            UsePostProcessCamera(false);
            
        }
        

        public void UsePostProcessCamera(bool usePostprocess)
        {
            if (usePostprocess)
            {
                postEffectCamera.gameObject.SetActive(true);
                sceneCamera.targetTexture = sceneOutputFrame.renderTexture;
                
            }
            else
            {
                postEffectCamera.gameObject.SetActive(false);
                // In Init() the default output is null, so the scene camera renders straight to
                // the screen.
                sceneCamera.targetTexture = m_defaultOutput;
            }
        }

        public void SetShakeState(bool enabled)
        {
            m_shakeEnabled = enabled;
            // Running shakes are stopped whether shaking is being turned on or off.
            m_shakeAction.Stop();
            m_rotationShakeAction.Stop();
        }

        void LateUpdate()
        {
            if (m_freezeThisFrame)
            {
                m_freezeThisFrame = false;
                // Returns before the offset sum is cleared, so offsets added this frame carry into
                // the next one.
                return;
            }
            
            // Restores the base position so last frame's shake and offsets do not accumulate.
            sceneCamera.transform.position = m_currentCamPos;

            // When a Game exists, rotation is reset every frame, so the rotation shake starts from
            // identity each time.
            if(Game.Get() != null)
                sceneCamera.transform.rotation=Quaternion.identity;
                        
            // Shake is applied only when TestSettings exists and its logo mode is None.
            if(m_shakeEnabled && TestSettings.Get() != null && TestSettings.Get().logoMode == TestSettings.LogoMode.None)
            {
                if (m_shakeAction.IsActive())
                {
                    m_shakeAction.Update();
                    sceneCamera.transform.position += m_shakeAction.GetShake();
                }

                if (m_rotationShakeAction != null && m_rotationShakeAction.IsActive())
                {
                    m_rotationShakeAction.Update();
                    sceneCamera.transform.Rotate(Vector3.forward * m_rotationShakeAction.GetShake());
                }
            }
                
            if (m_numFrameOffsets > 0)
            {
                // Offsets are averaged: (2,0,0) and (0,4,0) in one frame move the camera by
                // (1,2,0).
                Vector3 frameOffset = m_frameAccumOffset / m_numFrameOffsets;
                sceneCamera.transform.position += frameOffset;
            }

            m_frameAccumOffset = Vector3.zero;
            m_numFrameOffsets = 0;
            
        }

        

        public void ShakePostion2D(float duration, float speed, float range)
        {
            // The Vector2 values widen to Vector3 with z set to 0, so only x and y shake.
            m_shakeAction.Set(duration, Vector2.one * speed, Vector2.one * range);
            m_shakeAction.Start();
        }
        
        public void ShakePosition3D(float duration, float speed, float range)
        {
            m_shakeAction.Set(duration, Vector3.one * speed, Vector3.one * range);
            m_shakeAction.Start();
        }

        public void ShakeRotationZ(float duration, float speed, float range)
        {
            m_rotationShakeAction.Set(duration, speed, range);
            m_rotationShakeAction.Start();
        }

        public void ShakeCamX(float duration, float speed, float range)
        {
            ShakeCamDir(duration, speed, range, Vector2.right);
        }

        public void ShakeCamY(float duration, float speed, float range)
        {
            ShakeCamDir(duration, speed, range, Vector2.up);
        }

        public void ShakeCamDir(float duration, float speed, float range, Vector3 dir)
        {
            // Normalizing lets speed and range alone set the strength; a zero dir normalizes to
            // zero and gives no shake.
            Vector3 dirNorm = dir.normalized;
            m_shakeAction.Set(duration, dirNorm * speed, dirNorm * range);
            m_shakeAction.Start();
        }

        public void SetCameraPosition(Vector3 pos)
        {
            m_currentCamPos = pos;
            sceneCamera.transform.position = m_currentCamPos;
        }

        public Vector3 GetCameraPosition()
        {
            return m_currentCamPos;
        }

        public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
        {
            // Removes this frame's shake and offset so the result lines up with the base position.
            Vector3 frameOffset = GetCameraPosition() - sceneCamera.transform.position;
            return sceneCamera.ScreenToWorldPoint(screenPoint) + frameOffset;
        }

        public void AddCameraOffset(Vector3 offset)
        {
            m_frameAccumOffset += offset;
            m_numFrameOffsets ++;
        }

        public void ResetCameraOffset()
        {
            m_frameAccumOffset = Vector3.zero;
            m_numFrameOffsets = 0;
            // Drops the offsets immediately instead of waiting for the next LateUpdate.
            sceneCamera.transform.position = m_currentCamPos;
        }

        public Vector3 GetCameraOffset()
        {
            if (m_numFrameOffsets > 0)
                return m_frameAccumOffset / m_numFrameOffsets;
            else return Vector3.zero;
        }

    }

}
