/*
 * Each shader is looked up once by name and kept in its own static field, which its property
 * passes to Find by ref. Each material property builds one shared Material from its cached shader
 * on first read, so later reads return the same instance.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// The shaders and shared materials the framework builds its objects with, found by name the
	/// first time they are asked for.
	/// </summary>
	public static class ShaderUtils
	{
		private static Shader ms_transparentDiffuse;
		private static Shader ms_diffuse;
		private static Shader ms_unlit;
		private static Shader ms_background;
		private static Shader ms_trails;
		private static Shader ms_circles64segments;
		private static Material ms_transparentDiffuseMaterial;
		private static Material ms_diffuseMaterial;

		public static Shader transparentDiffuse { get { return Find(ref ms_transparentDiffuse, "Transparent/Diffuse"); } }
		public static Shader diffuse { get { return Find(ref ms_diffuse, "Diffuse"); } }
		public static Shader unlit { get { return Find(ref ms_unlit, "Unlit/Texture"); } }
		public static Shader background { get { return Find(ref ms_background, "FlatHeroes/BackgroundGradient"); } }
		public static Shader trails { get { return Find(ref ms_trails, "FlatHeroes/Trails"); } }
		public static Shader circles64segments { get { return Find(ref ms_circles64segments, "FlatHeroes/Circles64"); } }

		/// <summary>
		/// Shared material: every renderer given it changes together.
		/// </summary>
		public static Material transparentDiffuseMaterial
		{
			get
			{
				// Unity's == reports a destroyed Material as null, so a destroyed shared material
				// is rebuilt on the next read.
				if (ms_transparentDiffuseMaterial == null)
					ms_transparentDiffuseMaterial = new Material(transparentDiffuse);
				return ms_transparentDiffuseMaterial;
			}
		}

		public static Material diffuseMaterial
		{
			get
			{
				if (ms_diffuseMaterial == null)
					ms_diffuseMaterial = new Material(diffuse);
				return ms_diffuseMaterial;
			}
		}

		/// <summary>
		/// While cache is still null, Shader.Find runs again on every call, so a shader not found
		/// earlier is looked for again later.
		/// </summary>
		private static Shader Find(ref Shader cache, string name)
		{
			if (cache == null)
				cache = Shader.Find(name);
			return cache;
		}
	}
}
