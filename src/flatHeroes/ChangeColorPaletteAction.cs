using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// The one palette changer. Objects register with it (buttons, texts, lemon objects, two sided
	/// meshes, renderers, players) and are recoloured when the palette changes: an object registered
	/// with a colour type gets that colour of the new palette, one registered without a type is
	/// matched by its current colour against the old palette and gets the new colour of the same
	/// role (an object whose colour is in no role is left alone). Alpha is always kept. Shader
	/// swept objects and background objects go to the StyleSwapperAction, which the change drives.
	/// Requests made while a change runs are queued and run one after the other.
	/// </summary>
	public class ChangeColorPaletteAction : Action
	{
		public enum ChangeMode
		{
			Next,
			Previous,
			SpecificPalette
		}

		public enum ChangeStyle
		{
			Point,
			PointInverse,
			Slide
		}

		/// <summary>Dispatched when a change begins; palleteToChange holds the new palette.</summary>
		public static lemon.Event onPaletteChangeStart = new lemon.Event();
		/// <summary>Dispatched when a change ends, after the new palette is loaded.</summary>
		public static lemon.Event onPaletteChanged = new lemon.Event();

		public StyleSwapperAction m_styleSwaper;
		public Palette previusPalette;
		public Palette palleteToChange;
		public float transitionTime = 0.6f;
		public Ease ease = Ease.InOutQuad;

		// Used when the action is executed directly instead of through a request.
		public ChangeMode changeMode = ChangeMode.Next;
		public int specificPalette;
		public Vector3 swapDirection = Vector3.left;

		public Transform backgroundPlane;
		public QuadCircledContour backgroundPlaneContour;

		static ChangeColorPaletteAction ms_instance;

		class Request
		{
			public ChangeMode mode;
			public int palette;
			public ChangeStyle style;
			public Vector3 origin;
			public Vector2 size;
			public float time;
		}

		/// <summary>
		/// One recoloured thing: how to read and write its colour, and its colour type (-1 means
		/// matched by colour when a change begins).
		/// </summary>
		class Entry
		{
			public object key;
			public System.Func<Color> get;
			public System.Action<Color> set;
			public int type;
			public bool changing;
			public Color from, to;
		}

		List<Entry> m_entries = new List<Entry>();
		List<Request> m_requests = new List<Request>();
		Request m_current;
		bool m_changing;
		int m_targetIndex;
		float m_beginTime;
		Vector2 m_areaSize;

		const float c_planeDepth = 0.1f;

		ChangeColorPaletteAction()
		{
			m_styleSwaper = new StyleSwapperAction();

			backgroundPlaneContour = new QuadCircledContour();
			backgroundPlaneContour.numSegmentsPerSide = 32;
			Shape plane = Shape.GenerateGameObject();
			plane.name = "palette background plane";
			plane.SetOutContour(backgroundPlaneContour);
			backgroundPlane = plane.transform;
			ParkPlane();
		}

		public static void Create()
		{
			if (ms_instance == null)
			{
				ms_instance = new ChangeColorPaletteAction();
			}
		}

		public static ChangeColorPaletteAction Get()
		{
			return ms_instance;
		}

		// ---------------------------------------------------
		// Registration

		void Add(object key, System.Func<Color> get, System.Action<Color> set, int type)
		{
			Remove(key);
			m_entries.Add(new Entry { key = key, get = get, set = set, type = type });
		}

		void Remove(object key)
		{
			m_entries.RemoveAll(e => e.key == key);
		}

		public void AddButton(ButtonIcon button)
		{
			Add(button, button.GetColor, button.SetColor, -1);
		}

		public void RemoveButton(ButtonIcon button)
		{
			Remove(button);
		}

		public void AddText(TextMesh text)
		{
			Add(text, () => text.color, c => text.color = c, -1);
		}

		public void RemoveText(TextMesh text)
		{
			Remove(text);
		}

		public void AddLemonObject(LemonObject lemonObject)
		{
			Add(lemonObject, () => lemonObject.color, lemonObject.SetColor, -1);
		}

		public void AddLemonObject(LemonObject lemonObject, Palette.ColorType colorType)
		{
			Add(lemonObject, () => lemonObject.color, lemonObject.SetColor, (int)colorType);
		}

		public void RemoveLemonObject(LemonObject lemonObject)
		{
			Remove(lemonObject);
		}

		public void AddTwoSided(TwoSidedMeshControl twoSided)
		{
			Add(twoSided, twoSided.GetFrontColor, c => { twoSided.SetFrontColor(c); twoSided.SetRearColor(c); }, -1);
		}

		public void AddRenderer(Renderer renderer)
		{
			Add(renderer, () => renderer.material.color, c => renderer.material.color = c, -1);
		}

		public void RemoveRenderer(Renderer renderer)
		{
			Remove(renderer);
		}

		/// <summary>
		/// The players get their own colour of the new palette, by index.
		/// </summary>
		public void SetPlayers(PlayerStats[] players)
		{
			for (int i = 0; i < players.Length && i < 4; ++i)
			{
				PlayerStats player = players[i];
				Add(player, player.GetColor, c => player.SetColor(c, false), (int)Palette.ColorType.Player1 + i);
			}
		}

		public void AddRendererShader(Renderer renderer, Palette.ColorType colorType)
		{
			m_styleSwaper.AddObject(renderer, colorType);
		}

		public StyleSwapperAction.RegisteredObjectsBunch AddRenderersShader(List<Renderer> renderers, Palette.ColorType colorType)
		{
			return m_styleSwaper.AddBunch(renderers, colorType);
		}

		public void AddBackgroundObject(GameObject gameObject)
		{
			m_styleSwaper.AddBackgroundObject(gameObject.GetComponent<Renderer>());
		}

		// ---------------------------------------------------
		// Requests

		public void AddChangeRequestNext()
		{
			AddRequest(ChangeMode.Next, 0, ChangeStyle.Slide, Vector3.left, Vector2.zero, transitionTime);
		}

		public void AddChangeRequestPrevious()
		{
			AddRequest(ChangeMode.Previous, 0, ChangeStyle.Slide, Vector3.right, Vector2.zero, transitionTime);
		}

		/// <summary>
		/// origin is the sweep's centre for Point and PointInverse and its direction for Slide.
		/// size is, for Point styles, the size of the new background at the origin as a fraction of
		/// the screen (it grows from there to the full screen, or shrinks to it for PointInverse),
		/// and for Slide how many extra screen widths the sweep travels.
		/// </summary>
		public void AddChangeRequestSpecific(ChangeStyle style, Vector3 origin, Vector2 size, float time, PaletteName palette)
		{
			AddRequest(ChangeMode.SpecificPalette, (int)palette, style, origin, size, time);
		}

		void AddRequest(ChangeMode mode, int palette, ChangeStyle style, Vector3 origin, Vector2 size, float time)
		{
			m_requests.Add(new Request { mode = mode, palette = palette, style = style, origin = origin, size = size, time = time });
			if (!IsActive())
			{
				Execute();
			}
		}

		// ---------------------------------------------------
		// Change

		static int MatchColorType(Color color, Palette palette)
		{
			// The closest role by red, green and blue; a colour far from every role matches none.
			int best = -1;
			float bestDistance = 0.01f;
			for (int i = 0; i < (int)Palette.ColorType.Count; ++i)
			{
				Color p = palette.GetColor((Palette.ColorType)i);
				float d = (p.r - color.r) * (p.r - color.r) + (p.g - color.g) * (p.g - color.g) + (p.b - color.b) * (p.b - color.b);
				if (d < bestDistance)
				{
					bestDistance = d;
					best = i;
				}
			}
			return best;
		}

		int GetTargetIndex(Request request)
		{
			switch (request.mode)
			{
				case ChangeMode.Next:
					return StyleManager.palettesList.IndexOf(StyleManager.Get().GetNextAvailablePalette());
				case ChangeMode.Previous:
					return StyleManager.palettesList.IndexOf(StyleManager.Get().GetPreviousAvailablePalette());
			}
			return request.palette;
		}

		void Begin(Request request)
		{
			m_current = request;
			m_targetIndex = GetTargetIndex(request);
			previusPalette = StyleManager.currentPalette;
			palleteToChange = StyleManager.palettesList[m_targetIndex];
			transitionTime = Mathf.Max(request.time, 0.01f);
			m_beginTime = m_acccumTime;
			m_changing = true;

			m_entries.RemoveAll(e => e.key == null || (e.key is Object && (Object)e.key == null));
			foreach (Entry e in m_entries)
			{
				Color c = e.get();
				int type = e.type >= 0 ? e.type : MatchColorType(c, previusPalette);
				e.changing = type >= 0;
				if (e.changing)
				{
					e.from = c;
					e.to = palleteToChange.GetColor((Palette.ColorType)type);
				}
			}

			Camera camera = Camera.main;
			m_areaSize = CameraUtils.GetAreaSize(camera, c_planeDepth - camera.transform.position.z);

			if (m_styleSwaper.isActive)
			{
				m_styleSwaper.Stop();
			}
			m_styleSwaper.paletteA = previusPalette;
			m_styleSwaper.paletteB = palleteToChange;
			m_styleSwaper.waitTime = transitionTime;
			m_styleSwaper.radius = 0f;
			if (request.style == ChangeStyle.Slide)
			{
				m_styleSwaper.expandMode = StyleSwapperAction.ExpandMode.Band;
				m_styleSwaper.direction = request.origin;
				m_styleSwaper.centerPos = -request.origin.normalized * m_areaSize.x * 0.5f;
			}
			else
			{
				m_styleSwaper.expandMode = StyleSwapperAction.ExpandMode.Circle;
				m_styleSwaper.direction = Vector3.right;
				m_styleSwaper.centerPos = request.origin;
			}
			m_styleSwaper.Execute();

			if (request.style != ChangeStyle.Slide)
			{
				backgroundPlane.position = new Vector3(request.origin.x, request.origin.y, c_planeDepth);
				// The point grows with the new background; the inverse shrinks the old one away.
				backgroundPlane.GetComponent<Renderer>().material.color = request.style == ChangeStyle.Point ? palleteToChange.background : previusPalette.background;
			}

			onPaletteChangeStart.Dispatch();
			Apply(0f);
		}

		void Apply(float t)
		{
			float e = Easings.InterpolateEase(ease, t);
			foreach (Entry entry in m_entries)
			{
				if (!entry.changing)
				{
					continue;
				}
				// Only red, green and blue move; the live alpha is kept.
				Color c = Color.Lerp(entry.from, entry.to, e);
				c.a = entry.get().a;
				entry.set(c);
			}

			if (m_current.style == ChangeStyle.Slide)
			{
				m_styleSwaper.radius = e * m_areaSize.x * (1f + m_current.size.x);
			}
			else
			{
				Vector2 toCenter = new Vector2(m_current.origin.x, m_current.origin.y);
				m_styleSwaper.radius = e * (m_areaSize.magnitude * 0.5f + toCenter.magnitude);
				float k = m_current.style == ChangeStyle.Point ? e : 1f - e;
				Vector2 planeSize = Vector2.Lerp(new Vector2(m_areaSize.x * m_current.size.x, m_areaSize.y * m_current.size.y), m_areaSize * 1.01f + toCenter * 2f, k);
				backgroundPlaneContour.width = planeSize.x;
				backgroundPlaneContour.height = planeSize.y;
				backgroundPlaneContour.sideRadius = planeSize.y * 0.5f * (1f - k);
			}
		}

		void Complete()
		{
			Apply(1f);
			m_changing = false;
			ParkPlane();
			StyleManager.Get().LoadPalette(m_targetIndex);
			onPaletteChanged.Dispatch();
		}

		void ParkPlane()
		{
			backgroundPlane.position = new Vector3(-1000f, -1000f, 0f);
		}

		protected override void OnStart()
		{
			Request request;
			if (m_requests.Count > 0)
			{
				request = m_requests[0];
				m_requests.RemoveAt(0);
			}
			else
			{
				request = new Request { mode = changeMode, palette = specificPalette, style = ChangeStyle.Slide, origin = swapDirection, time = transitionTime };
			}
			Begin(request);
		}

		protected override ActionStatus Step()
		{
			float t = (m_acccumTime - m_beginTime) / transitionTime;
			if (t < 1f)
			{
				Apply(t);
				return ActionStatus.Started;
			}
			Complete();
			if (m_requests.Count > 0)
			{
				Request next = m_requests[0];
				m_requests.RemoveAt(0);
				Begin(next);
				return ActionStatus.Started;
			}
			return ActionStatus.Stopped;
		}

		protected override void OnStop()
		{
			// A change cut short still lands on the new palette; queued requests are dropped.
			m_requests.Clear();
			if (m_changing)
			{
				Complete();
			}
		}
	}
}
