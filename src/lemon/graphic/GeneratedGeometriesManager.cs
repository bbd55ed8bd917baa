/*
 * Keeps one GeneratedGeometryObject per geometry type in an array indexed by the type's enum
 * value, and uploads their mesh data each frame. DetermineGeometryShaderCapabilities must be
 * called before Init. Init and LateUpdate do nothing while the static flag is false, which is its
 * default. Init registers this component as the instance returned by Get and creates the objects.
 * Each object is sized from a fixed number or from an instance pool's optimalNumber. Other code
 * reaches a type's GeometryMeshData through GetMeshData, and LateUpdate pushes it to the mesh and
 * shows or hides the renderer.
 */
using lemon.graphic;
using UnityEngine;


namespace lemon.graphic
{

    public class GeneratedGeometriesManager : MonoBehaviour
    {
        /// <summary>
        /// Only Init sets this, so Get returns null until Init has run.
        /// </summary>
        private static GeneratedGeometriesManager ms_instance;

        /// <summary>
        /// Sized to Type.Count. Slots for types Init does not create, such as AnticipationCircles,
        /// TargeterSeekLines or MiniMeteorBody, stay null.
        /// </summary>
        public GeneratedGeometryObject[] generatedGeometryObjects;

        /// <summary>
        /// Static, so the capability check can run before any manager exists.
        /// </summary>
        private static bool m_geometryShadersAvailable;



        public static GeneratedGeometriesManager Get()
        {
            return ms_instance;
        }



        public void Init()
        {
            // Assigned before the capability check, so Get returns this manager even when no
            // geometry objects are made.
            ms_instance = this;

            // Without geometry shader support no objects are created and the array is not built
            // here.
            if (geometryShadersAvailable)
            {
                generatedGeometryObjects = new GeneratedGeometryObject[(int)GeneratedGeometryObject.Type.Count];

                // Each pair of lines picks a type and stores the new object at that type's enum
                // index. The array position therefore comes from the type, not from the order of
                // these blocks. The second argument is the capacity estimate passed to
                // GeometryMeshData.
                GeneratedGeometryObject.Type gg_type = GeneratedGeometryObject.Type.Trails;
                // Trails gets the largest fixed estimate in this list, 150. The other fixed sizes
                // range from 16 to 128.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 150);

                gg_type = GeneratedGeometryObject.Type.GenericQuadRoundedSquares;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 64);

                gg_type = GeneratedGeometryObject.Type.DiagonalPlatforms;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 16);

                gg_type = GeneratedGeometryObject.Type.Circles64;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 64);

                gg_type = GeneratedGeometryObject.Type.Circles16Enemy;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 16);

                gg_type = GeneratedGeometryObject.Type.ParticleEnemyCircles;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 128);

                gg_type = GeneratedGeometryObject.Type.PlayerQuads;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 16);

                gg_type = GeneratedGeometryObject.Type.ArrowsHead;
                // Pool-based sizes read optimalNumber from InstancePoolManager<T>.Get(), so those
                // pool managers must be reachable when Init runs.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Missile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.ArrowsRedHead;
                // The red arrow heads take the same Missile pool size as the plain ones.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Missile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MegaArrowsHead;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MegaMissile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.FlockersHead;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Flocker>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.EnforcerHead;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Enforcer>.Get().optimalNumber);

                // Split-triangle types use fixed estimates rather than a pool size: 256 each for
                // Isosceles and Rectangle, and 512 for the Custom variants below.
                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesSpecial;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesRed;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesEnemy;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesRectangleSpecial;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesRectangleRed;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesRectangleEnemy;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 256);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesCustomSpecial;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 512);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesCustomRed;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 512);

                gg_type = GeneratedGeometryObject.Type.SplitedTrianglesCustomEnemy;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 512);

                gg_type = GeneratedGeometryObject.Type.SeekingMinesTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.SeekingMine>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.GeneralSmallTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, 16);

                gg_type = GeneratedGeometryObject.Type.MegaMissileTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MegaMissile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.SwappersBody;
                // Plain and red swapper bodies both size from the Swapper pool.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Swapper>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.SwappersRedBody;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Swapper>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.TracersHead;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Ninja>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MegaTracersHead;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MegaNinja>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.JailsGeometry;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Jail>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.JailsRedGeometry;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Jail>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.GhostBody;
                // Ghost body and tail are separate geometry types sized from the same Ghost pool.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Ghost>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.GhostTail;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Ghost>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MiniArrowBody;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MiniArrow>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.StretchersAnticipation;
                // Stretcher anticipation and body share the Stretcher pool size. The body's
                // material was moved to render queue 3000 in GeneratedGeometryObject.Init.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Stretcher>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.StretchersBody;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Stretcher>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.SudenBossBombBody;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.SuddenBomb>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MissileTrails;
                // MissileTrails and MissileRedTrails take the same Missile pool size as the arrow
                // heads above.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Missile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MissileRedTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Missile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.FlockersTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Missile>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.EnforcerTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Enforcer>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.PiercingArrowsBody;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.PiercingArrows>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MiniArrowTrail;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MiniArrow>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.TracersTrails;
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.Ninja>.Get().optimalNumber);

                gg_type = GeneratedGeometryObject.Type.MiniMeteorsTrail;
                // Worked: if the MinigunSquared pool's optimalNumber is 10, this trail gets an
                // estimate of 90.
                generatedGeometryObjects[(int)gg_type] = GenerateGeneratedGeometryObject(gg_type, InstancePoolManager<flatHeroes.MinigunSquared>.Get().optimalNumber * 9);


            }
        }



        /// <summary>
        /// Same steps as GeneratedGeometryObject.GenerateObject: clone the prefab from GamePrefabs,
        /// name it after the type, and call Init with the estimate.
        /// </summary>
        private GeneratedGeometryObject GenerateGeneratedGeometryObject(GeneratedGeometryObject.Type type, int estimatedMaxNumber)
        {
            GeneratedGeometryObject prefab = flatHeroes.GamePrefabs.Get().generatedGeometryObjectPrefab;
            GeneratedGeometryObject output = (GeneratedGeometryObject)GameObject.Instantiate(prefab);
            output.name = "Generated Geometry: " + type;
            output.Init(type, estimatedMaxNumber);
            return output;
        }



        /// <summary>
        /// Read by Init and LateUpdate. The public setter lets code other than
        /// DetermineGeometryShaderCapabilities change it.
        /// </summary>
        public static bool geometryShadersAvailable
        {
            set
            {
                m_geometryShadersAvailable = value;
            }
            get
            {
                return m_geometryShadersAvailable;
            }
        }



        public static void DetermineGeometryShaderCapabilities()
        {
            int shaderLevel = SystemInfo.graphicsShaderLevel;
            // Unity's graphicsShaderLevel is the shader model times ten, so 40 means Shader Model
            // 4.0 and 45 means 4.5. macOS needs the higher level here: a level of 45 passes on
            // every system, while 40 passes only off macOS.
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                geometryShadersAvailable = SystemInfo.graphicsShaderLevel >= 45;
            }
            else
            {
                geometryShadersAvailable = SystemInfo.graphicsShaderLevel >= 40;
            }
        }



        /// <summary>
        /// Runs after every Update of the frame, so mesh data changed during Update is uploaded
        /// before rendering.
        /// </summary>
        void LateUpdate()
        {
            // When the flag is false Init made no objects, so there is nothing to upload.
            if (geometryShadersAvailable == false)
                return;
            
            for (int i = 0; i < (int)GeneratedGeometryObject.Type.Count; i++)
            {
                GeneratedGeometryObject geom = generatedGeometryObjects[i];
                // Null slots belong to types Init did not create. Each renderer is enabled only
                // for frames where UploadMeshData returns true, so its visibility follows that
                // result every frame.
                if (geom != null)
                    geom.renderer.enabled = geom.meshData.UploadMeshData();
            }
        }



        /// <summary>
        /// Indexes the array directly, with no null check. It is valid only for types Init created
        /// while geometry shaders were available; for any other type the lookup throws rather than
        /// returning null.
        /// </summary>
        public GeometryMeshData GetMeshData(GeneratedGeometryObject.Type geometryType)
        {
            return generatedGeometryObjects[(int)geometryType].meshData;
        }
    }
}
