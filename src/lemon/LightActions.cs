/*
 * Drives a Unity Light's color or intensity, either by easing it over time on the color and float
 * interpolation bases or by setting the intensity once. The tweens write the base's current value
 * to the light after each base Step and again in OnFinish. When their start flag is set, OnStart
 * swaps in the light's live value, so the tween begins wherever the light is at that moment.
 */
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Изменит цвет света с использованием интерполяции
    public class LightColorInterpolation : ColorInterpolation
    {
        private Light target;
        public bool useCurrentValueAsStart;

        // ---------------------------------------------------

        public LightColorInterpolation(Light target, Color end, float time, Ease style) : base(target.color, end, time, style)
        {
            // The start passed to the base is the color at construction. This flag makes OnStart
            // reread it, so changes made between construction and start are honoured.
            useCurrentValueAsStart = true;
            this.target = target;
        }

        // ---------------------------------------------------
        
        public LightColorInterpolation(Light target, Color start, Color end, float time, Ease style) : base(start, end, time, style)
        {
            this.target = target;
        }

        // ---------------------------------------------------

        protected override void OnStart()
        {
            base.OnStart();
            if (useCurrentValueAsStart)
            {
                m_start = target.color;
            }
        }

        // ---------------------------------------------------
        
        protected override void OnFinish()
        {
            base.OnFinish();
            target.color = val;
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            target.color = val;
            return result;
        }

        // ---------------------------------------------------
        
        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // The four-argument constructor treats m_start as the end and sets the start flag, so
            // the inverse runs from the light's color at its own start back to this action's
            // start. For example, a red-to-blue tween yields a tween from the current color to
            // red.
            Action action = new LightColorInterpolation(target, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            return action;
        }

    }

    /// Установит интенсивность источника света
    public class SetLightIntensityAction : Action
    {
        public Light target;
        public float intensity;

        public SetLightIntensityAction(Light target, float intensity)
        {
            this.target = target;
            this.intensity = intensity;
        }

        protected override ActionStatus Step()
        {
            target.intensity = intensity;
            // Sets the value once and reports Stopped right away.
            return ActionStatus.Stopped;
        }
    }

    /// Изменит интенсивность источника света с использованием интерполяции
    public class LightIntensityInterpolation : FloatInterpolation
    {
        public Light target;
        public bool useCurrentValueAsStart;

        // ---------------------------------------------------

        public LightIntensityInterpolation(Light target, float end, float time, Ease style) : base(0, end, time, style)
        {
            // The base receives 0 as its start, but with this flag set OnStart replaces it with
            // the light's intensity before the first step.
            useCurrentValueAsStart = true;
            this.target = target;
        }

        // ---------------------------------------------------
        
        public LightIntensityInterpolation(Light target, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            useCurrentValueAsStart = false;
            this.target = target;
        }

        // ---------------------------------------------------
        
        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                // Read before base.OnStart, so base.OnStart already runs with the live intensity
                // as start.
                m_start = target.intensity;
            }
            base.OnStart();
        }
        
        // ---------------------------------------------------

        protected override void OnFinish()
        {
            base.OnFinish();
            // Writes the end field rather than val, so the light lands exactly on the target
            // intensity.
            target.intensity = end;
        }
        
        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            target.intensity = val;
            return result;
        }

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            Ease newStyle = Easings.GetOpposite(m_ease);
            // Swaps m_end and m_start through the five-argument constructor, which clears the
            // start flag, so the inverse plays from this end back to this start.
            Action action = new LightIntensityInterpolation(target, m_end, m_start, GetTime(), newStyle);
            action.CopyAttributes(this);
            return action;
        }
    }
}
