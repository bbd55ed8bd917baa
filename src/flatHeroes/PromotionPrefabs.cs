/*
 * Holds promotional media and scene references; each Awake overwrites the static instance, so Get
 * returns the most recently awakened one, or null before any has awakened.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
    public class PromotionPrefabs : MonoBehaviour {
        public MovieTexture gifMovie;
        public MovieTexture trailerMovie;
        public MovieTexture demoTrailer;
        public Transform    switchConsole;
        public Transform    switchProControllerConsole;
        public BezierSpline cameraAnimation;
        
        private static PromotionPrefabs ms_instance = null;

        private void Awake() {
            ms_instance = this;
        }

        public static PromotionPrefabs Get() {
            return ms_instance;
        }
    }
}
