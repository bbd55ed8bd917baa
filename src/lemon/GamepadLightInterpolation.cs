/*
 * Animate a gamepad's light color and intensity with interpolations. Each step advances val
 * through the base class and writes it to the pad at the given controller index, and OnFinish
 * writes the final value. The constructors without a start value read the pad's current color or
 * intensity in OnStart and use it as the start. The inverses swap start and end and use the
 * opposite ease.
 */
using UnityEngine;


namespace lemon
{
    // Sets the color of the gamepads lights
    public class GamepadLightInterpolation : ColorInterpolation
    {
        public int controllerIndex;
        public bool useCurrentValueAsStart;

        // If only the end is specified, the start is considered to be the current color
        public GamepadLightInterpolation(int controllerIndex, Color end, float time, Ease style) : base(Color.black, end, time, style)
        {
            useCurrentValueAsStart = true;

            this.controllerIndex = controllerIndex;
        }

        public GamepadLightInterpolation(int controllerIndex, Color start, Color end, float time, Ease style) : base(start, end, time, style)
        {
            useCurrentValueAsStart = false;

            this.controllerIndex = controllerIndex;
        }


        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                start = GamePad.GetLightColor(controllerIndex);
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            // base.OnFinish runs first so that val holds its finished value before it is sent to
            // the pad.
            GamePad.SetLightColor(controllerIndex, val);
        }

        protected override ActionStatus Step()
        {
            ActionStatus ret = base.Step();

            GamePad.SetLightColor(controllerIndex, val);

            return ret;
        }

        public override Action GenerateInverse()
        {
            // The inverse runs from end back to start over the same time with the opposite ease.
            // When this action read its start from the pad, the inverse uses that read value,
            // because it is built with the explicit-start constructor.
            Ease inverse = Easings.GetOpposite(m_ease);

            Action inverseAction = new GamepadLightInterpolation(controllerIndex, m_end, m_start, GetTime(), inverse);
            inverseAction.CopyAttributes(this);

            return inverseAction;
        }
    }



    // Sets the light intensity
    public class GamepadLightIntensityInterpolation : FloatInterpolation
    {
        public int controllerIndex;
        public bool useCurrentValueAsStart;

        public GamepadLightIntensityInterpolation(int controllerIndex, float end, float time, Ease style) : base(0, end, time, style)
        {
            useCurrentValueAsStart = true;

            this.controllerIndex = controllerIndex;
        }

        public GamepadLightIntensityInterpolation(int controllerIndex, float start, float end, float time, Ease style) : base(start, end, time, style)
        {
            useCurrentValueAsStart = false;

            this.controllerIndex = controllerIndex;
        }

        protected override void OnStart()
        {
            if (useCurrentValueAsStart)
            {
                start = GamePad.GetLightIntensity(controllerIndex);
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            GamePad.SetLightIntensity(controllerIndex, val);
        }

        protected override ActionStatus Step()
        {
            ActionStatus ret = base.Step();

            GamePad.SetLightIntensity(controllerIndex, val);

            return ret;
        }

        public override Action GenerateInverse()
        {
            Ease inverse = Easings.GetOpposite(m_ease);

            Action inverseAction = new GamepadLightIntensityInterpolation(controllerIndex, m_end, m_start, GetTime(), inverse);
            inverseAction.CopyAttributes(this);

            return inverseAction;
        }
    }
}
