/*
 * Builds a fixed set of quad particles under one transform. GenerateGameObject creates them hidden
 * and without colliders, and the overrides pass colour and renderer switching on to every quad.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// A group of small flat quads (the particles of an effect) under one transform, all sharing
	/// its colour.
	/// </summary>
	public class Emitter : LemonObject
	{
		public Transform[] elements;
		Renderer[] m_renderers;

		public static Emitter GenerateGameObject(int numElements)
		{
			Emitter emitter = new GameObject("Emitter").AddComponent<Emitter>();
			emitter.elements = new Transform[numElements];
			emitter.m_renderers = new Renderer[numElements];
			for (int i = 0; i < numElements; ++i)
			{
				GameObject element = GameObject.CreatePrimitive(PrimitiveType.Quad);
				// Removing the collider keeps the quads out of physics.
				Destroy(element.GetComponent<Collider>());
				element.name = "element " + i;
				element.transform.SetParentAndReset(emitter.transform);
				emitter.elements[i] = element.transform;
				emitter.m_renderers[i] = element.GetComponent<Renderer>();
			}
			// Quads stay hidden until something turns the renderer on.
			emitter.ActivateRenderer(false);
			return emitter;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// The null check lets these overrides run before the renderer array exists.
			for (int i = 0; m_renderers != null && i < m_renderers.Length; ++i)
				m_renderers[i].material.color = color;
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			for (int i = 0; m_renderers != null && i < m_renderers.Length; ++i)
				m_renderers[i].enabled = active;
		}
	}
}
