/*
 * Publishes shaders and materials as statics so other code can reach them without a reference to
 * this component. Awake looks the shaders up by name and copies the three Inspector-assigned
 * materials into the static fields. Any code that reads these statics must run after this
 * component has woken.
 */
using UnityEngine;
using lemon;


namespace flatHeroes
{
    public class ShaderUtilsFlatHeroes : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector; Init copies each into the static field of the same name
        /// without the suffix.
        /// </summary>
        public Material defaultEnemies_FillEditor;
        public Material defaultDanger_FillEditor;
        public Material defaultEnemiesFaded_FillEditor;

        public static Material defaultEnemies;
        public static Material defaultDanger;
        public static Material defaultEnemiesFaded;

        public static Shader seekingMinesExplosions { get; private set; }
        public static Shader targeterSeekLines { get; private set; }
        public static Shader generalSmallTrails { get; private set; }
        public static Shader anticipationCircles { get; private set; }
        public static Shader geometryQuad { get; private set; }
        public static Shader playersGeometry { get; private set; }
        public static Shader defaultDangerFakedAlphaShader { get; private set; }


        public void Awake()
        {
            Init();
        }


        void Init()
        {
            // Shader.Find returns null when no shader of that name is found, so any of these
            // properties can be null after Init.
            seekingMinesExplosions = Shader.Find("FlatHeroes/SeekingMinesExplosion");
            targeterSeekLines = Shader.Find("FlatHeroes/TargeterSeekLine");
            generalSmallTrails = Shader.Find("FlatHeroes/GeneralSmallTrails");
            anticipationCircles = Shader.Find("FlatHeroes/AnticipationCircles");
            geometryQuad = Shader.Find("FlatHeroes/QuadGeometryShader");
            playersGeometry = Shader.Find("FlatHeroes/PlayersGeometry");
            defaultDangerFakedAlphaShader = Shader.Find("FlatHeroes/DefaultDangerFakedAlpha");

            defaultEnemies = defaultEnemies_FillEditor;
            defaultDanger = defaultDanger_FillEditor;
            defaultEnemiesFaded = defaultEnemiesFaded_FillEditor;
        }


        /// <summary>
        /// Checks only the three materials, not the shaders. The third operand uses Unity's
        /// implicit bool conversion of an Object, which is false for null.
        /// </summary>
        public static bool CheckEverythingIsSet()
        {
            bool output = (defaultEnemies != null && defaultDanger != null && defaultEnemiesFaded);
            return output;
        }



    }
}
