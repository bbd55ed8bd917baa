/*
 * Owns one mesh and one material per geometry type, so many objects of that type can be drawn
 * through a single renderer. Init creates the GeometryMeshData for the type and picks a shader by
 * type. It then hooks the material and mesh onto the prefab's MeshRenderer and MeshFilter. The
 * static CompressData packs two floats into one value.
 */
using System;
using UnityEngine;
using lemon.graphic;
using lemon;


namespace lemon
{

    public class GeneratedGeometryObject : MonoBehaviour
    {
        /// <summary>
        /// Count is the last member and equals the number of real types, so it sizes per-type
        /// arrays. A type that Init has no case for must share its name with a shader called
        /// "FlatHeroes/" plus that name.
        /// </summary>
        public enum Type
        {
            GenericQuadRoundedSquares,
            AnticipationCircles,
            DiagonalPlatforms,
            PlayerQuads,
            SwappersBody,
            SwappersRedBody,
            TracersHead,
            MegaTracersHead,
            JailsGeometry,
            JailsRedGeometry,
            GhostBody,
            GhostTail,
            MiniArrowBody,
            StretchersAnticipation,
            StretchersBody,
            ArrowsHead,
            ArrowsRedHead,
            MegaArrowsHead,
            MiniMeteorBody,
            FlockersHead,
            EnforcerHead,
            TargeterSeekLines,
            SeekingMineHexagon,
            SeekingMineExplosions,
            SeekingMinesPulse,
            SplitedTrianglesIsoscelesSpecial,
            SplitedTrianglesIsoscelesRed,
            SplitedTrianglesIsoscelesEnemy,
            SplitedTrianglesRectangleSpecial,
            SplitedTrianglesRectangleRed,
            SplitedTrianglesRectangleEnemy,
            SplitedTrianglesCustomSpecial,
            SplitedTrianglesCustomRed,
            SplitedTrianglesCustomEnemy,
            SudenBossBombBody,
            MiniArrowTrail,
            MissileTrails,
            MissileRedTrails,
            FlockersTrails,
            EnforcerTrails,
            MegaMissileTrails,
            SeekingMinesTrails,
            PiercingArrowsBody,
            TracersTrails,
            MiniMeteorsTrail,
            GeneralSmallTrails,
            Trails,
            Circles16Enemy,
            Circles64,
            ParticleEnemyCircles,
            Count,
        }


        public const float triangleScaleFactor = 0.03125f;

        private Type m_type;
        private Material m_materialA;
        private Material m_materialB;
        public GeometryMeshData meshData { get; private set; }
        /// <summary>
        /// The new keyword hides Component.renderer; Init fills this field from the MeshRenderer.
        /// </summary>
        public new Renderer renderer;


        /// <summary>
        /// The GamePrefabs prefab must carry a MeshRenderer and a MeshFilter, because Init reads
        /// both.
        /// </summary>
        public static GeneratedGeometryObject GenerateObject(Type type, int estimatedMaxNumber)
        {
            GeneratedGeometryObject prefab = flatHeroes.GamePrefabs.Get().generatedGeometryObjectPrefab;
            GeneratedGeometryObject output = (GeneratedGeometryObject)GameObject.Instantiate(prefab);
            output.name = "Generated Geometry: " + type;
            output.Init(type, estimatedMaxNumber);
            return output;
        }


        public void Init(Type type, int estimatedNumObjects)
        {
            meshData = new GeometryMeshData(type, estimatedNumObjects);
            m_type = type;

            switch (type)
            {
                case Type.Trails:
                    m_materialA = new Material(ShaderUtils.trails);
                    break;
                case Type.Circles64:
                    m_materialA = new Material(ShaderUtils.circles64segments);
                    break;
                case Type.PlayerQuads:
                    // This shader comes from ShaderUtilsFlatHeroes, so its Awake must run before a
                    // PlayerQuads object is initialized.
                    m_materialA = new Material(flatHeroes.ShaderUtilsFlatHeroes.playersGeometry);
                    break;
                default:
                    Shader objectShader = Shader.Find("FlatHeroes/" + type.ToString());
                    if (objectShader != null)
                    {
                        m_materialA = new Material(objectShader);
                    }
                    else
                    {
                        // In this case m_materialA is left unassigned, and Debug.Break pauses play
                        // in the editor.
                        Debug.LogError("Not found shader for: " + type);
                        Debug.Break();
                    }
                    break;
            }




            renderer = GetComponent<MeshRenderer>();

            if (m_materialB == null)
            {
                renderer.material = m_materialA;
            }
            else
            {
                Material[] materials = new Material[] { m_materialB, m_materialA };
                renderer.materials = materials;
            }

            if (type == Type.StretchersBody)
                renderer.material.renderQueue = 3000;

            GetComponent<MeshFilter>().mesh = meshData.mesh;
        }


        public static float CompressData(float a, float b)
        {
            // Packs two values into one float. The integer part is 100·a rounded, and the fraction
            // is b·0.99, so b up to 1 stays below the next integer. Example: a = 0.25 and b = 0.5
            // give 25 + 0.495 = 25.495. The parts stay separate only for b in 0..1 and a ≥ 0.
            return Mathf.Round(100f * a) + b * 0.99f;
        }


    }
}
