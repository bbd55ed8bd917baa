/*
 * Provides a palette that turns on the post-process camera while in use and turns it off when use
 * ends. Each hook uses the CameraManager on the given camera if it has one, else the one from
 * CameraManager.Get().
 */
using System;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    [Serializable]
    public class RetroPalette : Palette
    {

        public RetroPalette(string name, LocalizationManager.FlatHeroesText translationText) : base(name, translationText)
        {
            // Marks this palette as not usable as an initial palette.
            couldBeInitialPalette = false;
        }
        public override void OnUse(Camera camera)
        {
           // OnFinishUse repeats this lookup, so enabling and disabling reach the same manager as
           // long as the camera's components stay the same.
           CameraManager cameraManager = camera.GetComponent<CameraManager>();
           if (cameraManager != null)
           {
                camera.GetComponent<CameraManager>().UsePostProcessCamera(true);
           }
           else
           {
                CameraManager.Get().UsePostProcessCamera(true);
           }
        }


         public override void OnFinishUse(Camera camera)
         {
            CameraManager cameraManager = camera.GetComponent<CameraManager>();
            if (cameraManager != null)
            {
                camera.GetComponent<CameraManager>().UsePostProcessCamera(false);
            }
            else
            {
                CameraManager.Get().UsePostProcessCamera(false);
            }
         }
       
    }
}
