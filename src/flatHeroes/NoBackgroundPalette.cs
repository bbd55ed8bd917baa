/*
 * Provides a palette that shows no background while in use, plus an action that pulses the
 * background vignette intensity. OnUse stores the camera's clear flags, switches to depth-only
 * clearing and hides the background renderers. OnFinishUse restores both, so it must follow OnUse
 * on the same instance.
 */
using System;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    [Serializable]
    public class NoBackgroundPalette : Palette
    {
        CameraClearFlags m_previousCameraClearFlags;

        public NoBackgroundPalette(string name, LocalizationManager.FlatHeroesText translationText)  : base(name, translationText)
        {
            // Marks this palette as not usable as an initial palette.
            couldBeInitialPalette = false;
        }
        public override void OnUse( Camera camera )
        {
            m_previousCameraClearFlags = camera.clearFlags;
            camera.clearFlags = CameraClearFlags.Depth;

            // For the main camera, the BackgroundFill renderer and its scenario shape renderer are
            // hidden; for any other camera, the unlock message background is hidden instead.
            if ( camera == Camera.main )
            {
                BackgroundFill.Get().gameObject.GetComponent<Renderer>().enabled = false;
                BackgroundFill.Get().m_scenarioBackgroundShape.gameObject.GetComponent<Renderer>().enabled = false;
            }
            else
            {
                UnlockItemMessage.Get().SetBackgroundRendererStatus(false);
            }
        }

        public override void OnFinishUse(Camera camera)
        {
            camera.clearFlags = m_previousCameraClearFlags;
            if (camera == Camera.main)
            {
                BackgroundFill.Get().gameObject.GetComponent<Renderer>().enabled = true;
                BackgroundFill.Get().m_scenarioBackgroundShape.gameObject.GetComponent<Renderer>().enabled = true;

            }
            else
            {
                UnlockItemMessage.Get().SetBackgroundRendererStatus(true);
            }
        }
    }

    public class BackgroundVignetteExplosion : ActionList
    {
        /// <summary>
        /// Splits time 30/70 between the two steps, added in this order. With time 1 and max 2,
        /// intensity goes from 0.5 to 2 over 0.3 with Explosion easing, then back to 0.5 over 0.7
        /// with OutCubic.
        /// </summary>
        public BackgroundVignetteExplosion(float time, float max)
        {
            float firstStepPerfect = 0.3f;
            float firstStepTime = time * firstStepPerfect;
            float secondStepTime = time * (1.0f - firstStepPerfect);

            Add(new lemon.ShaderGlobalFloatInterpolation(StyleManager.Get().backgroundVignetteIntensityPropertyId, 0.5f, max, firstStepTime, Ease.Explosion));
            Add(new lemon.ShaderGlobalFloatInterpolation(StyleManager.Get().backgroundVignetteIntensityPropertyId, max, 0.5f, secondStepTime, Ease.OutCubic));

        }
    }
}
