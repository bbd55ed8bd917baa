/*
 * Adds a text face to the two-sided mesh: renderA is a TextMesh and renderB a second renderer,
 * which is built as a plane when no prefab exists. InternalAwake puts the text color into the
 * inherited rotate-and-color sequence. Each frame, Update shows the text only while it faces +z
 * and turns it upright. The color setters choose between the face renderers and the text by
 * m_activeFaceA. The show and hide helpers, also wrapped as actions, decide at call time whether a
 * flip is needed.
 */
using lemon;
using UnityEngine;
using lemon.flat;
using flatHeroes;

public class TwoSidedWithTextControl : TwoSidedMeshControl
{
	private TextMesh m_textMesh;

	private Transform m_textMeshTransform;

	private TextMeshSetColor m_textMeshSetColorAcion;

	private Renderer m_textRenderer;

	public static TwoSidedWithTextControl GenerateObject(FontType font)
	{
		//If the prefab is available, return a clone of it
		TwoSidedWithTextControl prefab = GamePrefabs.Get().twoSidedMeshControlSansLight;

		// The clone needs InternalAwake only if its Awake has not already wired its text mesh and
		// color action.
		if(prefab != null)
		{
			TwoSidedWithTextControl clone = Instantiate(prefab) as TwoSidedWithTextControl;
				
			if (clone.m_textMesh == null)
			{
				clone.InternalAwake();
			}
			return clone;
		}

        //The prefabs are not available: create the item from scratch

		GameObject obj = new GameObject("TwoSidedWithTextControl");
		
		// The text is anchored at its centre, drawn at a tenth scale and turned half a turn about
		// the vertical axis, as a child of the new object.
		TextObject textObject = TextObject.GenerateObject(font);

		textObject.textMesh.anchor = TextAnchor.MiddleCenter;
		textObject.textMesh.fontSize = 50;
		textObject.transform.parent = obj.transform;
		textObject.transform.ResetLocal();
		textObject.transform.localScale = Vector3.one * 0.1f;
		textObject.transform.Rotate(Vector3.down * 180);
		
		GameObject planeObject = GameObject.CreatePrimitive(PrimitiveType.Plane);
		planeObject.transform.parent = obj.transform;
		planeObject.transform.ResetLocal();
		
		TwoSidedWithTextControl twoSidedWithTextControl = obj.AddComponent<TwoSidedWithTextControl>();
		twoSidedWithTextControl.renderA = textObject.GetComponent<Renderer>();
		twoSidedWithTextControl.renderB = planeObject.GetComponent<Renderer>();
		// Runs only after renderA and renderB are assigned, because InternalAwake reads the
		// TextMesh from renderA.
		twoSidedWithTextControl.InternalAwake();

		return twoSidedWithTextControl;
	}

	protected override void InternalAwake()
	{
		// renderA must sit on an object that has a TextMesh. The text renderer starts disabled,
		// and Update enables it once the text faces +z.
		m_textMesh = ((Component)renderA).GetComponent (typeof(TextMesh)) as TextMesh;
		m_textMeshTransform = m_textMesh.transform;
		m_textMeshSetColorAcion = new TextMeshSetColor(m_textMesh, Color.black);
		// Adding the text color action to the inherited m_rotateAndColorAction lets rotations
		// recolor the text together with the faces.
		m_rotateAndColorAction.Add (m_textMeshSetColorAcion);

		m_textRenderer = m_textMesh.GetComponent<Renderer> ();
		m_textRenderer.enabled = false;
	}
	
	public void SetText(string text)
	{
		m_textMesh.text = text;
		// Also disables renderB, which is the plane in a generated object.
		renderB.enabled = false;
	}

	void Update()
	{
		// The text is drawn only while its forward axis has positive z. Comparing first avoids
		// writing enabled on every frame.
		bool textVisible = m_textMeshTransform.forward.z  > 0;

		if (textVisible != m_textRenderer.enabled)
		{
			m_textRenderer.enabled = textVisible;
		}

		// If a flip left the text upside down, a half turn about its own z axis rights it without
		// changing which way it faces.
		if (m_textMeshTransform.up.y < 0)
		{
			m_textMeshTransform.Rotate(0, 0, 180);
		}
	}

	public TextMesh GetTextMesh()
	{
		return m_textMesh;
	}

	public void SetTextColor(Color color)
	{
		m_textMesh.color = color;
	}
	
	public override void SetFrontColor(Color color)
	{
		// With face A active the front material is colored at once; otherwise the front is the
		// text, so the text color changes instead.
		if (m_activeFaceA)
		{
			GetFrontRenderer().material.color = color;
		}
		else
		{
			m_textMesh.color = color;
		}
	}
	
	public override void SetRearColor(Color color)
	{
		Renderer currentRender = GetRearRenderer();

		// Nothing is applied here. The color goes into a queued action: the rear renderer's when
		// face A is inactive, the text's otherwise. The rear renderer is also queued to be
		// enabled.
		if (!m_activeFaceA)
		{
			m_setColorAcion.Set(currentRender, color);
		}
		else
		{
			m_textMeshSetColorAcion.Set(color);
		}
		m_activateRender.Set(currentRender, true);
	}
	
	public override void SetRearTransparent()
	{
		Renderer currentRender = GetRearRenderer();
		// Keeps the rear material's RGB with alpha 0, and queues the rear renderer to be disabled
		// rather than enabled.
		Color transparentColor =new Color(currentRender.material.color.r, currentRender.material.color.g, currentRender.material.color.b, 0);
		if (!m_activeFaceA)
		{
			m_setColorAcion.Set(currentRender, transparentColor);
		}
		else
		{
			m_textMeshSetColorAcion.Set(transparentColor);
		}
		m_activateRender.Set(currentRender, false);
	}

	public Action RotateToShowText(RotateDirection rotateDirection)
	{
		// After a finished rotation it flips only when m_activeFaceA is true and otherwise returns
		// Action.dummy. During a rotation it forces m_activeFaceA to true and rotates again.
		if (m_lastRotationFinished)
		{
			if (m_activeFaceA)
			{
				return Rotate(rotateDirection);		
			}
		}
		else
		{
			m_activeFaceA = true;
			return Rotate(rotateDirection);		
		}

		return Action.dummy;
	}
	
	public Action RotateToHideText(RotateDirection rotateDirection)
	{
		// Mirrors RotateToShowText: the flag test is inverted, and the flag is forced to false
		// during a rotation.
		if (m_lastRotationFinished)
		{
			if (!m_activeFaceA)
			{
				return Rotate(rotateDirection);
			}
		}
		else
		{
			m_activeFaceA = false;
			return Rotate(rotateDirection);
		}

		return Action.dummy;
	}

	public class ExecuteRotateToShowText : Action
	{
		private TwoSidedWithTextControl m_target;
		private RotateDirection m_rotateDirection;

		public ExecuteRotateToShowText(TwoSidedWithTextControl target, RotateDirection rotateDirection)
		{
			m_target = target;
			m_rotateDirection = rotateDirection;
		}

		protected override ActionStatus Step ()
		{
			// Picks the rotation when the step runs, not when the action is built, then executes
			// it at once.
			m_target.RotateToShowText(m_rotateDirection).Execute();
			return base.Step();
		}
	}

	public class ExecuteRotateToHideText : Action
	{
		private TwoSidedWithTextControl m_target;
		private RotateDirection m_rotateDirection;
		
		public ExecuteRotateToHideText(TwoSidedWithTextControl target, RotateDirection rotateDirection)
		{
			m_target = target;
			m_rotateDirection = rotateDirection;
		}
		
		protected override ActionStatus Step ()
		{
			m_target.RotateToHideText(m_rotateDirection).Execute();
			return base.Step();
		}
	}
}
