/*
 * Blurs the camera image into a small single-channel texture and composites it with the original
 * frame. Start builds a normal and a flipped material and selects the normal one. SetFlipedMode
 * and SetNormalMode only swap which material OnRenderImage uses, so Start must have run before the
 * first render. OnRenderImage downsamples with pass 0, runs blurIterations
 * vertical-then-horizontal pairs through ping-ponged temporary textures, then gives the result to
 * pass 5 as _DropShadowTex while drawing the source to the destination.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Image Effects/Blur/Blur (Optimized)")]
    public class DropShadowAndPerpetua : PostEffectsBase
    {
        public enum BlurType
        {
            StandardGauss = 0,
            SgxGauss = 1,
        }

        [Range(0, 2)]
        public int downsample = 1;

        [Range(0f, 10f)]
        public float blurSize = 3.0f;

        [Range(1, 4)]
        public int blurIterations = 2;

        public BlurType blurType = BlurType.StandardGauss;

        private Shader dropShadowAndPerpetuaShader;
        private Shader dropShadowAndPerpetuaShaderFliped;
        public Material dropShadowAndPerpetuaMaterial = null;
        public Material dropShadowAndPerpetuaFlipedMaterial = null;

        private Material m_material;

        /// <summary>
        /// R8 gives every temporary blur texture a single 8-bit channel.
        /// </summary>
        RenderTextureFormat renderTextureFormat = RenderTextureFormat.R8;

        public void Start()
        {
            dropShadowAndPerpetuaShader = Shader.Find("Hidden/DropShadowAndPerpetua");
            dropShadowAndPerpetuaShaderFliped = Shader.Find("Hidden/DropShadowAndPerpetuaFliped");
            
            dropShadowAndPerpetuaMaterial = CheckShaderAndCreateMaterial(dropShadowAndPerpetuaShader, dropShadowAndPerpetuaMaterial);
            dropShadowAndPerpetuaFlipedMaterial = CheckShaderAndCreateMaterial(dropShadowAndPerpetuaShaderFliped, dropShadowAndPerpetuaFlipedMaterial);
            m_material = dropShadowAndPerpetuaMaterial;
        }

        public void SetFlipedMode()
        {
            m_material = dropShadowAndPerpetuaFlipedMaterial;
        }

        public void SetNormalMode()
        {
            m_material = dropShadowAndPerpetuaMaterial;
        }
        
        public override bool CheckResources()
        {
            return true;
        }

        public void OnDisable()
        {
        }

        public void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Scales the blur to the downsampled size: downsample 1 gives 1/2, so a blurSize of 3
            // becomes an offset of 1.5.
            float widthMod = 1 / (1.0f * (1 << downsample));

            m_material.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
            source.filterMode = FilterMode.Bilinear;

            // Each downsample level halves the size: 1920x1080 becomes 960x540 at level 1 and
            // 480x270 at level 2.
            int rtW = source.width >> downsample;
            int rtH = source.height >> downsample;

            // downsample
            RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, renderTextureFormat);
            rt.filterMode = FilterMode.Bilinear;
            Graphics.Blit(source, rt, m_material, 0);

            // StandardGauss uses passes 1 and 2, and SgxGauss uses passes 3 and 4.
            var passOffs = blurType == BlurType.StandardGauss ? 0 : 2;

            for (int i = 0; i < blurIterations; i++)
            {
                // Each iteration widens the spread by one: with blurSize 3 and downsample 1, the
                // offsets are 1.5 and then 2.5.
                float iterationOffs = (i * 1.0f);
                m_material.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

                // vertical blur
                RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, renderTextureFormat);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(rt, rt2, m_material, 1 + passOffs);
                // The previous texture is released only after it has been read, so each step holds
                // at most two temporaries.
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;

                // horizontal blur
                rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, renderTextureFormat);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(rt, rt2, m_material, 2 + passOffs);
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;
            }

            m_material.SetTexture("_DropShadowTex", rt);
            // rt stays bound to the material during this blit and is released only after it.
            Graphics.Blit(source, destination, m_material, 5);

            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
