/*
 * Actions that move or shake the game camera by passing each step to the CameraManager singleton,
 * which keeps the base position that its shake and frame offsets build on. The two interpolations
 * write to the camera in different ways. One sets the interpolated value as an absolute position.
 * The other adds only the change since its last step, so it can run alongside other camera
 * movement. The remaining actions do their work in a single Step and return Stopped at once.
 */
using UnityEngine;
using flatHeroes;

namespace lemon
{
    public class CameraPositionInterpolation : Vector3Interpolation
    {

        bool m_takeCurrentValueAsStart;
        
        public CameraPositionInterpolation(Vector3 end, float time, Ease style) : base(Vector3.zero, end, time, style)
        {
            // Always true here, so the zero start passed to the base is replaced when the action
            // starts.
            m_takeCurrentValueAsStart = true;
        }

        // Start is called when the interpolation really starts (not when it is created)
        protected override void OnStart()
        {
            // Reads the camera position when the action starts, so a queued interpolation begins
            // wherever earlier actions left the camera.
            if(m_takeCurrentValueAsStart)
                m_start = CameraManager.Get().GetCameraPosition();
        }

        // Finish is called when the interpolation reaches the end/target value
        protected override void OnFinish()
        {
            base.OnFinish();
            // Writes the final interpolated value again after the base finish handling.
            CameraManager.Get().SetCameraPosition(val);
        }

        protected override ActionStatus Step()
        {
            ActionStatus status = base.Step();
            CameraManager.Get().SetCameraPosition(val);
            return status; 
        }


    }

    public class CameraPositionInterpolationRelative : Vector3Interpolation
    {
        /// <summary>
        /// The interpolated value already applied to the camera. It is reset to zero on each start
        /// so a restart does not subtract a stale value.
        /// </summary>
        Vector3 m_previousStepPosition;

        public CameraPositionInterpolationRelative(Vector3 end, float time, Ease style)
            : base(Vector3.zero, end, time, style)
        {
        }

        // Start is called when the interpolation really starts (not when it is created)
        protected override void OnStart()
        {
            m_previousStepPosition = Vector3.zero;
        }

        // Finish is called when the interpolation reaches the end/target value
        protected override void OnFinish()
        {
            base.OnFinish();
            // Builds on the camera's base position, so this frame's shake or offset is not
            // written into it.
            Vector3 deltaPosition = CameraManager.Get().GetCameraPosition() - m_previousStepPosition + val;
            CameraManager.Get().SetCameraPosition(deltaPosition);
        }

        protected override ActionStatus Step()
        {
            ActionStatus status = base.Step();

            // Adds only this step's change: with an end of (10,0,0), values of 4 and then 10 move
            // the camera by 4 and then 6, keeping any other moves made in between.
            Vector3 deltaPosition = CameraManager.Get().GetCameraPosition() - m_previousStepPosition + val;
            CameraManager.Get().SetCameraPosition(deltaPosition);
            m_previousStepPosition = val;

            return status;
        }


    }

    public class SetCameraPosition : Action
    {
        public Vector3 position;
        public SetCameraPosition(Vector3 position)
        {
            this.position = position;
        }

        protected override ActionStatus Step()
        {
            CameraManager.Get().SetCameraPosition(position);
            return ActionStatus.Stopped;
        }
    }

    public class ShakeCameraAction : Action
    {
        /// <summary>
        /// Static, so the count is shared by every instance and clone and is never reset.
        /// </summary>
        private static int numTimes = 0;
        public float duration;
        public float speed;
        public float range;

        public ShakeCameraAction(float duration, float speed, float range)
        {
            this.duration = duration;
            this.speed = speed;
            this.range = range;
        }

        protected override ActionStatus Step()
        {
            // When trailerStageHowTo is set, the first two shakes (counts 0 and 1) are skipped;
            // the count grows either way.
            if (!TestSettings.Get().trailerStageHowTo || (TestSettings.Get().trailerStageHowTo && numTimes > 1))
                CameraManager.Get().ShakePostion2D(duration, speed, range);

            numTimes ++;

            return ActionStatus.Stopped;
        }

        public override Action Clone()
        {
            return new ShakeCameraAction(this.duration, this.speed, this.range);
        }
    }

    internal class ShakeCameraRotationZAction : Action
    {
        public float duration;
        public float speed;
        public float range;

        public ShakeCameraRotationZAction(float duration, float speed, float range)
        {
            this.duration = duration;
            this.speed = speed;
            this.range = range;
        }

        protected override ActionStatus Step()
        {
            CameraManager.Get().ShakeRotationZ(duration, speed, range);
            return ActionStatus.Stopped;
        }

        public override Action Clone()
        {
            return new ShakeCameraRotationZAction(this.duration, this.speed, this.range);
        }
    }

    /// <summary>
    /// Applies a position to the camera. 
    /// </summary>
    class SetPositionFromCameraAction : SetPositionAction
    {
        public SetPositionFromCameraAction(Transform target, Vector3 position, bool local)
            : base(target, position, local)
        { }

        override protected ActionStatus Step()
        {
            // Moves the camera by position from where it currently is, then returns whatever
            // status the base Step gives.
            CameraManager.Get().SetCameraPosition(CameraManager.Get().GetCameraPosition() + position);
            return base.Step();
        }

    }
}
