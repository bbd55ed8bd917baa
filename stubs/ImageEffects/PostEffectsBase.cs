// Stand-in for Standard Assets' PostEffectsBase: the base of camera image effects. There is no GPU, so
// it only builds the effect's materials and turns the effect off when a shader is missing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
		protected bool isSupported = true;

		// Returns m2Create when it already uses shader s, otherwise a new material of s; without a shader the effect is disabled.
		protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
		{
			if (s == null)
			{
				Debug.Log("Missing shader in " + ToString());
				enabled = false;
				return null;
			}
			if (m2Create != null && m2Create.shader == s)
				return m2Create;
			isSupported = true;
			return new Material(s);
		}

		public virtual bool CheckResources()
		{
			return isSupported;
		}
	}
}
