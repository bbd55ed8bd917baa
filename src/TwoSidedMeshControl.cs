/*
 * Drives two back-to-back renderers as a flippable card: one renderer is the front face and the
 * other the rear, and each flip swaps the two. Awake builds the SetColor, ActivateRenderer and
 * rotation-interpolation actions once, and every later call reconfigures those same objects
 * instead of creating new ones, so Awake must run before any Set or Rotate call. m_activeFaceA is
 * the shared state behind GetFrontRenderer and GetRearRenderer; Rotate toggles it, and the
 * interpolation's OnFinish sets m_lastRotationFinished back to true. Rear colour or transparency
 * has to be configured before Rotate, because after the toggle the rear renderer becomes the front
 * one.
 */
using UnityEngine;
using lemon;

public class TwoSidedMeshControl : MonoBehaviour {
	public Renderer renderA;
	public Renderer renderB;

	public float rotationTime = .6f;
	public Ease rotationStyle = Ease.OutQuad;

	/// <summary>
	/// Horizontal values turn about the X axis and Vertical values about the Y axis, and Down and
	/// Left negate that axis. Count is not a direction: Rotate(float, Ease) uses it as the
	/// exclusive upper bound of its random pick.
	/// </summary>
	public enum RotateDirection
	{
		HorizontalUp = 0,
		HorizontalDown,
		VerticalRight,
		VerticalLeft,
		Count
	}

	/// <summary>
	/// True while renderA is the front face; Rotate and SwapActiveFace toggle it.
	/// </summary>
	protected bool 									m_activeFaceA;
	/// <summary>
	/// Cleared when a flip is set up and set again by the interpolation's OnFinish or by
	/// SetFinished; the code here only writes it.
	/// </summary>
	protected bool 									m_lastRotationFinished;
	protected TwoSidedMeshRotationInterpolation 	m_rotationInterpolation;
	protected SetColor								m_setColorAcion;
	/// <summary>
	/// m_activateRender and m_rotationInterpolation are the same instances in both parallel lists,
	/// so configuring them for one list also changes the other.
	/// </summary>
	protected ActivateRenderer						m_activateRender;
	protected ActionParallelList					m_rotateAndColorAction;
	protected ActionParallelList					m_rotateAndTransparent;
	
	/// <summary>
	/// Rotation interpolation on the owner's transform that also reports completion back to the
	/// owner.
	/// </summary>
	protected class TwoSidedMeshRotationInterpolation : RotationInterpolation
	{
		TwoSidedMeshControl m_twoSided;

		public TwoSidedMeshRotationInterpolation(TwoSidedMeshControl target, Vector3 end, float time, Ease style) : base(target.transform, end, time, style)
		{
			m_twoSided = target;
		}


		/// <summary>
		/// The base finish runs first, and only then is the owner marked finished.
		/// </summary>
		protected override void OnFinish()
		{
			base.OnFinish ();
			m_twoSided.m_lastRotationFinished = true;
		}
	}

	/// <summary>
	/// Builds a new parent with two collider-free quad children, and turns sideB 180 degrees so it
	/// faces away from sideA. AddComponent runs Awake before renderA and renderB are assigned here,
	/// so the actions start out bound to a null renderA and InternalAwake is skipped; SetRearColor
	/// later rebinds them to a real renderer.
	/// </summary>
	public static TwoSidedMeshControl GenerateGameObject()
	{
		GameObject twoSidedGameObject = new GameObject("TwoSidedMeshControl");
		GameObject sideA = GameObject.CreatePrimitive(PrimitiveType.Quad);
		GameObject sideB = GameObject.CreatePrimitive(PrimitiveType.Quad);
		GameObject.Destroy(sideA.GetComponent<Collider>());
		GameObject.Destroy(sideB.GetComponent<Collider>());
		sideA.transform.parent = twoSidedGameObject.transform;
		sideB.transform.Rotate(new Vector3(0f,-180f,-180f));
		sideB.transform.parent = twoSidedGameObject.transform;

		TwoSidedMeshControl myMesh = twoSidedGameObject.AddComponent<TwoSidedMeshControl>();
		myMesh.renderA = sideA.GetComponent<Renderer>();
		myMesh.renderB = sideB.GetComponent<Renderer>();
		return myMesh;
	}

	/// <summary>
	/// Reparents two existing renderers under a new unnamed parent, and gives sideB the same
	/// 180-degree turn as the other overload, applied after ResetLocal.
	/// </summary>
	public static TwoSidedMeshControl GenerateGameObject(Renderer sideA, Renderer sideB)
	{
		GameObject twoSidedGameObject = new GameObject();
		sideA.transform.parent = twoSidedGameObject.transform;
		sideA.transform.ResetLocal();
		sideB.transform.parent = twoSidedGameObject.transform;
		sideB.transform.ResetLocal();
		sideB.transform.Rotate(new Vector3(0f,-180f,-180f));
		
		TwoSidedMeshControl myMesh = twoSidedGameObject.AddComponent<TwoSidedMeshControl>();
		myMesh.renderA = sideA;
		myMesh.renderB = sideB;
		return myMesh;
	}

	/// <summary>
	/// The Stop calls apply only when Awake runs again on an instance that already has actions;
	/// they halt the old actions before replacing them. The interpolation starts with zero time and
	/// a placeholder end, because Rotate supplies the real target, time and style through Set.
	/// </summary>
	public void Awake()
	{
		if (m_rotationInterpolation != null) m_rotationInterpolation.Stop();
		
		m_setColorAcion = new SetColor(renderA, Color.black);
		
		m_rotationInterpolation = new TwoSidedMeshRotationInterpolation(this, Vector3.one, 0f, Ease.Linear);
		m_rotationInterpolation.useCurrentValueAsStart = true;
		m_rotationInterpolation.isLocal = true;
		m_activateRender = new ActivateRenderer(renderA, true);
		
		if (m_rotateAndColorAction != null) m_rotateAndColorAction.Stop();
		
		m_rotateAndColorAction = new ActionParallelList();
		m_rotateAndColorAction.Add(m_activateRender);
		m_rotateAndColorAction.Add(m_setColorAcion);
		m_rotateAndColorAction.Add(m_rotationInterpolation);

		if (m_rotateAndTransparent != null) m_rotateAndTransparent.Stop();

		m_rotateAndTransparent = new ActionParallelList();
		m_rotateAndTransparent.Add(m_activateRender);
		m_rotateAndTransparent.Add(m_rotationInterpolation);

		m_activeFaceA = true;
		m_lastRotationFinished = true;
		
		// Hook for subclasses that runs only once renderA is assigned.
		if (renderA != null) InternalAwake();
	}

	/// <summary>
	/// Turns renderB to face the opposite way from renderA after resetting both children.
	/// </summary>
	public void ResetTransform()
	{
		renderA.transform.ResetLocal();
		renderB.transform.ResetLocal();
		renderB.transform.localRotation = Quaternion.LookRotation(Vector3.back);
	}

	protected virtual void InternalAwake()
	{
		
	}
	/// <summary>
	/// Swaps the front and rear bookkeeping without rotating anything and marks a rotation as
	/// pending; SetFinished clears that mark.
	/// </summary>
	public void SwapActiveFace()
	{
		m_activeFaceA = !m_activeFaceA;
		m_lastRotationFinished = false;
	}
	
	public void SetFinished()
	{
		m_lastRotationFinished = true;
	}

	/// <summary>
	/// The colour is queued on the current rear face before Rotate toggles the faces. Nothing is
	/// started here, so the caller has to run the returned list.
	/// </summary>
	public Action RotateToColor(Color color, float time, Ease style)
	{
		SetRearColor(color);
		Rotate(time, style);
		
		return m_rotateAndColorAction;
	}

	public RotateToColorTwoSidedAction RotateToColorAction(Color color, float time, Ease style, RotateDirection rotateDirection)
	{
		return new RotateToColorTwoSidedAction(this, color, time, style, rotateDirection);
	}
	public RotateToColorTwoSidedAction RotateToColorAction(Color color)
	{
		return new RotateToColorTwoSidedAction(this, color);
	}

	/// <summary>
	/// Defers RotateToTransparent until the action starts, so the face that is rear at that moment
	/// is the one affected.
	/// </summary>
	public Action RotateToTransparentActio()
	{
		return new RotateToTransparentAction(this);
	}
	
	class RotateToTransparentAction : Action
	{
		private TwoSidedMeshControl m_twoSided;
		private Action				m_rotateAction;

		public RotateToTransparentAction(TwoSidedMeshControl twoSided)
		{
			Set(twoSided);
		}

		public void Set(TwoSidedMeshControl twoSided)
		{
			m_twoSided = twoSided;
		}

		/// <summary>
		/// The shared actions are reconfigured at start time, and Step then forwards to that
		/// action's Update.
		/// </summary>
		protected override void OnStart()
		{
			m_rotateAction = m_twoSided.RotateToTransparent();
			m_rotateAction.Start();
		}

		protected override ActionStatus Step()
		{
			return m_rotateAction.Update();
		}
	}

	/// <summary>
	/// One-shot action: the first Step applies the colour and reports Stopped.
	/// </summary>
	public class SetFrontColorAction : Action 
	{
		public TwoSidedMeshControl target;
		public Color color;
		
		public SetFrontColorAction(TwoSidedMeshControl target, Color color)
		{
			this.target = target;
			this.color = color;
		}

		protected override ActionStatus Step()
		{
			target.SetFrontColor(color);
			return ActionStatus.Stopped;
		}
	}

	public Action RotateToColor(Color color)
	{
		SetRearColor(color);
		Rotate(rotationTime, rotationStyle);
		return m_rotateAndColorAction;
	}
	
	public Action RotateToColor(Color color, RotateDirection rotateDirection)
	{
		SetRearColor(color);
		Rotate(rotationTime, rotationStyle, rotateDirection);
		return m_rotateAndColorAction;
	}

	public Action RotateToColor(Color color, float time, Ease style, RotateDirection rotateDirection)
	{
		SetRearColor(color);
		Rotate(time, style, rotateDirection);
		return m_rotateAndColorAction;
	}
	/// <summary>
	/// Returns the list without the SetColor action, so only the renderer toggle and the flip run.
	/// </summary>
	public Action RotateToTransparent(Color color, float time, Ease style)
    {
        SetRearTransparent();
        Rotate(time, style);

        return m_rotateAndTransparent;
    }

	/// <summary>
	/// Returns the list that includes SetColor, so the zero-alpha colour queued by
	/// SetRearTransparent runs alongside the flip.
	/// </summary>
	public Action RotateToTransparent()
    {
        SetRearTransparent();
        Rotate(rotationTime, rotationStyle);

        return m_rotateAndColorAction;
    }

	public Action Rotate(RotateDirection rotateDirection)
	{
		return Rotate(rotationTime, rotationStyle, rotateDirection);
	}

	public Action Rotate(float time, Ease style)
	{
		// Random.Range with int arguments excludes its upper bound, so the result is 0 to 3 and
		// Count is never chosen.
		int directionNumber = UnityEngine.Random.Range(0,(int)RotateDirection.Count);
		return Rotate(time, style, (RotateDirection)directionNumber);
	}


	/// <summary>
	/// Example: VerticalLeft gives an axis of up, which is then negated to (0,-1,0). Whenever the
	/// toggle makes face A the front, the target is 360 degrees on that axis; otherwise it is 180.
	/// A first HorizontalUp call from A therefore targets (180,0,0), and the next call targets
	/// (360,0,0). This returns only the interpolation, not the parallel lists.
	/// </summary>
	public Action Rotate(float time, Ease style, RotateDirection rotateDirection)
	{
		m_activeFaceA = !m_activeFaceA;
		m_lastRotationFinished = false;

		Vector3 dir;
		if (rotateDirection == RotateDirection.VerticalLeft || rotateDirection == RotateDirection.VerticalRight) 
		{
			dir = Vector3.up;
		} 
		else 
		{
			dir =Vector3.right;
		}

		if (rotateDirection == RotateDirection.HorizontalDown || rotateDirection == RotateDirection.VerticalLeft) 
		{
			dir = -dir;
		}
		
		if (m_activeFaceA)
			m_rotationInterpolation.Set(dir * 360f, time, style);
		else 
			m_rotationInterpolation.Set(dir * 180f, time, style);
		
		return m_rotationInterpolation;
	}
	
	public Color GetFrontColor()
	{
		return GetFrontRenderer().material.color;
	}

	/// <summary>
	/// Shows the front renderer immediately and colours its material instance, without going
	/// through any action.
	/// </summary>
	public virtual void SetFrontColor(Color color)
	{
		Renderer renderer = GetFrontRenderer();
		renderer.enabled = true;
		renderer.material.color = color;
	}

	/// <summary>
	/// Only configures the shared actions; nothing becomes visible until a list containing them
	/// runs. SetRearColorNow is the immediate version.
	/// </summary>
	public virtual void SetRearColor(Color color)
	{
		Renderer renderer = GetRearRenderer();
		m_setColorAcion.Set(renderer, color);
		m_activateRender.Set(renderer, true);
	}

	public void SetRearColorNow(Color color)
	{
		Renderer renderer = GetRearRenderer();
		renderer.enabled = true;
		renderer.material.color = color;
	}

	public void SetRearTransparentNow() 
	{
		GetRearRenderer().enabled = false;
	}
	
	/// <summary>
	/// Keeps the rear face's current RGB and targets alpha 0; the ActivateRenderer action is set to
	/// disable that renderer.
	/// </summary>
	public virtual void SetRearTransparent()
	{
		Renderer renderer = GetRearRenderer();
		Color targetColor = new Color(renderer.material.color.r,
		                              renderer.material.color.g,
		                              renderer.material.color.b,
		                              .0f);
		
		m_setColorAcion.Set(renderer, targetColor);
        m_activateRender.Set(renderer, false);
	}

	public void SetFrontTransparent() 
	{
		GetFrontRenderer().enabled = false;
	}

	public Action GenerateSetFrontColorAction(Color color)
	{
		return new SetFrontColorAction(this, color);
	}
	
	/// <summary>
	/// Front and rear are decided only by m_activeFaceA.
	/// </summary>
	public Renderer GetRearRenderer()
	{
		if (m_activeFaceA) return renderB;
		return renderA;
	}

	public Renderer GetFrontRenderer()
	{
		if (m_activeFaceA) return renderA;
		return renderB;
	}
}
