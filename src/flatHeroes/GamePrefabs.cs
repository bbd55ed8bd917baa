/*
 * Holds the scene's references to geometry, text and game prefabs, and creates text objects from
 * them. Awake stores the instance in a static field that Get returns, so Get yields null until an
 * Awake has run, and the last Awake to run replaces any earlier instance. CheckEverythingIsSet
 * confirms that the references are assigned. The Generate methods instantiate text prefabs, and
 * two of them swap in the Comic Sans mesh when StyleManager asks for it.
 */
namespace flatHeroes
{
    using UnityEngine;
    using lemon;
    using lemon.flat;

    public class GamePrefabs : MonoBehaviour
    {
        [Header("Geometry")]
        public Shape shape;
        public Circle circlePrefab;
        public NewCircle newCirclePrefab;
        public CircleElastic circleElasticPrefab;
        public GeneratedGeometryObject generatedGeometryObjectPrefab;
  
        [Header("Text")]
        public TextMesh textMeshCorbetRegular;
        public TextMesh textOpenSansLight;
        public TextMesh textMeshComicSans;
        public TextObject textOpenSansLightTextObject;
        public TwoSidedWithTextControl twoSidedMeshControlSansLight;

        [Header("Flat Heroes")]
        public PlayerStats playerPrefab;
        public ScenarioArea scenarioPrefab;
        public GettingAwesomeParticle gettingAwesomeParticle;
        public PlayCountDown playCountDown;
        public QuadBeam quadBeam;
        public Quadrilateral quadrilateral;
        public Triangle triangle;

        public FlatHeroesLogo showLogo;
        public AnimationCurve hearbeatAnimation;

        public GameObject calreMexLogo;

        private static GamePrefabs ms_instance = null;
       
        void Awake()
        {
            ms_instance = this;
        }
        public static GamePrefabs Get()
        {
            return ms_instance;
        }
		
        /// <summary>
        /// True only when every listed reference is assigned; a single missing one, such as
        /// triangle, makes the result false.
        /// </summary>
        public bool CheckEverythingIsSet()
        {
            bool isSetCorrectly =
                shape != null &&
                circlePrefab != null &&
                newCirclePrefab != null &&
                circleElasticPrefab != null &&
                generatedGeometryObjectPrefab != null &&
                
                textMeshCorbetRegular != null &&
                textOpenSansLight != null &&
                textMeshComicSans != null &&
                textOpenSansLightTextObject != null &&
                twoSidedMeshControlSansLight != null &&

                playerPrefab != null &&
                scenarioPrefab != null &&
                gettingAwesomeParticle != null &&
                playCountDown != null &&
                quadBeam != null
                && quadrilateral != null
                && triangle != null
                && showLogo != null
                && hearbeatAnimation != null
                && calreMexLogo != null;


            return isSetCorrectly;
        }
    
        public TextMesh GenerateTextMeshCorbetRegular()
        {
            TextMesh prefabTextMesh = StyleManager.useComicSansWithoutControl ? textMeshComicSans : textMeshCorbetRegular;
            // The copy is spawned 1000 units along +x rather than at the origin.
            return Instantiate<TextMesh>(prefabTextMesh, Vector3.right*1000.0f, Quaternion.identity);
        }

		public TextMesh GenerateTextMeshOpenSansLight()
        {
            TextMesh prefabTextMesh = StyleManager.useComicSansWithoutControl ? textMeshComicSans : textOpenSansLight;
            return Instantiate<TextMesh>(prefabTextMesh);
        }

		/// <summary>
		/// The font is set before Init, which receives the instance's own text mesh; unlike the
		/// other two generators, this one ignores the Comic Sans switch.
		/// </summary>
		public TextObject GenerateTextMeshOpenSansLightTextObject()
		{
			TextObject textObject = Instantiate(textOpenSansLightTextObject);
            textObject.font = FontType.OpenSansLight;
			textObject.Init(textObject.c_textMesh);
            return textObject;
		}
    }
}
