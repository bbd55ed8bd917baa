/*
 * Pools seeking mines, steps them on alternating frames and, where geometry shaders are available,
 * draws them all as batched generated geometry. Init builds three batches: hexagon bodies,
 * explosions and expanding pulses, each with its own renderer or geometry object. Update refills
 * the batches from every active mine each frame, uploads them, and switches all three off while
 * the pool is empty and back on once mines return.
 */
using lemon;
using lemon.flat;
using lemon.graphic;
using UnityEngine;

namespace flatHeroes
{
    public class SeekingMinePoolManager : InstancePoolManager<SeekingMine>
    {
        GeometryMeshData m_seekingMinesDrawData = null;
        GameObject m_hexagonsObject = null;
        Renderer   m_hexagonsRenderer = null;
    
        GeometryMeshData m_seekingMinesExplosionDrawData = null;
        GameObject m_explosionsObject = null;
        Renderer   m_explosionsRenderer = null;
    
        GeneratedGeometryObject m_pulseGeometryObject = null;

        public Material material = null;

        protected override void Init()
        {
            base.Init();
            // Without geometry shader support none of the batches exist, and Update skips all
            // drawing.
            if(GeneratedGeometriesManager.geometryShadersAvailable)
            {
                m_seekingMinesDrawData = new GeometryMeshData(GeneratedGeometryObject.Type.SeekingMineHexagon, 200);
        
                m_hexagonsObject = new GameObject("Generated Geometry: SeekingMines Hexagon Object");
                MeshFilter   renderMesh = m_hexagonsObject.AddComponent<MeshFilter>();
                m_hexagonsRenderer = m_hexagonsObject.AddComponent<MeshRenderer>();
                m_hexagonsRenderer.material = new Material(Shader.Find("FlatHeroes/SeekingMinesHexagons"));
                
                renderMesh.mesh = m_seekingMinesDrawData.mesh;
        
                m_seekingMinesExplosionDrawData = new GeometryMeshData(GeneratedGeometryObject.Type.SeekingMineExplosions, 200);
        
                m_explosionsObject = new GameObject("Generated Geometry: SeekingMines Explosion Object");
                renderMesh = m_explosionsObject.AddComponent<MeshFilter>();
                m_explosionsRenderer = m_explosionsObject.AddComponent<MeshRenderer>();
                m_explosionsRenderer.material = new Material(ShaderUtilsFlatHeroes.seekingMinesExplosions);
                
                renderMesh.mesh = m_seekingMinesExplosionDrawData.mesh;
        
                // Pulse rings go through a generated geometry object instead of a hand-built mesh
                // renderer.
                m_pulseGeometryObject = GeneratedGeometryObject.GenerateObject(GeneratedGeometryObject.Type.SeekingMinesPulse, 16 * 10);
            }

            // Created whether or not geometry shaders are available.
            material = new Material(ShaderUtils.diffuse);
        }

        protected override void BeforeDeactivate(SeekingMine obj)
        {
            base.BeforeDeactivate(obj);
            // Returned mines are parked at (1000, 1000, 0) and reparented under the pool.
            obj.gameObject.transform.position = new Vector3(1000, 1000, 0);
            obj.gameObject.transform.parent = this.transform;
        }

        public void Update()
        {
            RemoveInstancesToRemove();

            // Half of the mines are stepped each frame, picked by frame parity, with twice the
            // delta time so their motion keeps pace. Example: on frame 7 the turn is 1, so indices
            // 1, 3, 5 and on advance by 2 * deltaTime.
            int numTurns = 2;
            int turnToUpdate = Time.frameCount % numTurns;

            // Read after removals and reused by the drawing loop below.
            int count = m_instancesActive.Count;
            for (int i = turnToUpdate; i < count; i += numTurns)
                m_instancesActive[i].DoUpdate(Time.deltaTime * numTurns);

            if(GeneratedGeometriesManager.geometryShadersAvailable)
            {
                float colorProgress;
                for (int i = 0; i < count; ++i)
                {
                    SeekingMine mine = m_instancesActive[i];
                    Vector3 position = mine.transform.position;
                    // Exploding mines go to the explosion batch as (x, y, progress), and those at
                    // 0.95 or more are left out.
                    if (mine.GetExplosionValues(out colorProgress))
                    {
                        if (colorProgress < 0.95f)
                        {
                            m_seekingMinesExplosionDrawData.AddPositionValue(new Vector3(position.x, position.y, colorProgress));
                        }
                    }
                    else
                    {
                        float scaleX = mine.gameObject.transform.localScale.x;
                        float rotZ = mine.gameObject.transform.rotation.eulerAngles.z * Mathf.Deg2Rad;
                        float trailing = mine.GetColorProgress();
                        float scale = mine.GetScale();

                        // z packs two values: the integer part is the rotation rounded to
                        // hundredths of a radian, and the fraction blends scale and trailing,
                        // scaled by 0.99 so it stays below the next integer while both are within
                        // 0 to 1. Example: rotZ 1.5708, scale 1, trailing 0.5 gives 157 + 0.55 *
                        // 0.99 = 157.5445.
                        m_seekingMinesDrawData.AddPositionValue(new Vector3(position.x, position.y, Mathf.Round(100.0f * rotZ) + (scale * 0.1f + trailing * 0.9f) * 0.99f));
                        mine.m_trailTail.colorProgresionGeometry = trailing;

                        Circle pulse = mine.m_circlePulse;
                        if (pulse != null)
                        {
                            // A pulse is drawn only while its expand animation runs and its ring
                            // is wider than 0.008, with both radii scaled by the mine's x scale.
                            float outRadius = pulse.outRadius;
                            float inRadius = pulse.inRadius;

                            //Animated
                            if (pulse.expandAnimation.IsActive() && outRadius - inRadius > 0.008f)//If not dot
                                m_pulseGeometryObject.meshData.AddPositionXYValueZValueAB(position, rotZ, pulse.outRadius * scaleX, pulse.inRadius * scaleX);
                        }
                    }
            }

                // Every batch is uploaded each frame, even when nothing was added to it.
                m_seekingMinesDrawData.UploadMeshData();
                m_seekingMinesExplosionDrawData.UploadMeshData();
                m_pulseGeometryObject.meshData.UploadMeshData();

                // Only the hexagon renderer's state is checked, so all three are switched together
                // and must stay in step.
                if (count == 0)
                {
                    if (m_hexagonsRenderer.enabled)
                    {
                        m_hexagonsRenderer.enabled = false;
                        m_explosionsRenderer.enabled = false;
                        m_pulseGeometryObject.enabled = false;
                    }
                }
                else if (!m_hexagonsRenderer.enabled)
                {
                    m_hexagonsRenderer.enabled = true;
                    m_explosionsRenderer.enabled = true;
                    m_pulseGeometryObject.enabled = true;
                }
            }
        }
        
        protected override void BeforeActivate(SeekingMine obj)
        {
            // Every reuse resets the mine.
            obj.Reset();
        }
    }
}
