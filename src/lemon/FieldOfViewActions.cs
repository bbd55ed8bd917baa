using UnityEngine;
using System;

namespace lemon
{
	/// <summary>
	/// TERP action.
	/// Interpolates the field of view of a camera.
	/// </summary>
	/// 
	public class FieldOfViewInterpolation : FloatInterpolation
	{
		private Camera	m_target;

		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.FieldOfViewInterpolation"/> class.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="fieldOfView">Field of view.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public FieldOfViewInterpolation( Camera target, float fieldOfView, float time, Ease style )
			:
		base( target.fieldOfView, fieldOfView, time, style )
		{
			m_target	=	target;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.FieldOfViewInterpolation"/> class.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="fieldOfViewStart">Field of view start.</param>
		/// <param name="fieldOfView">Field of view.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public FieldOfViewInterpolation( Camera target, float fieldOfViewStart, float fieldOfView, float time, Ease style )
			:
		base( fieldOfViewStart, fieldOfView, time, style )
		{
			m_target	=	target;
		}


		/// <summary>
		/// Writes the final value to the camera when the action finishes, including when finished
		/// by Seek.
		/// </summary>
		protected override void OnFinish()
		{
			base.OnFinish();
			m_target.fieldOfView	=	val;
		}


		// Action overrides
		protected override ActionStatus Step()
		{
			ActionStatus	status	=	base.Step();
			m_target.fieldOfView	=	val;
			return status;
		}
	}

	/// ***************************************************
	/// <summary>
	/// TERP action.
	/// Interpolates an offset applied to the camera.
	/// </summary>
	/// 
	public class CameraOffsetInterpolation : Vector3Interpolation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.CameraOffsetInterpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public CameraOffsetInterpolation( Vector3 start, Vector3 end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}


		// Action overrides
		protected override ActionStatus Step()
		{
			ActionStatus	status	=	base.Step();
			// The offset is added each update; how repeated calls combine is up to CameraManager.
			CameraManager.Get().AddCameraOffset( val );
			return status;
		}
	}	

	/// <summary>
	/// Sets the camera field of view action.
	/// </summary>
	public class SetFieldOfViewAction : Action
	{
		public Camera	target;
		public float	fieldOfView;

		public SetFieldOfViewAction( Camera target, float fieldOfView )
		{
			this.target			=	target;
			this.fieldOfView	=	fieldOfView;
		}

		protected override ActionStatus Step()
		{
			target.fieldOfView	=	fieldOfView;
			return ActionStatus.Stopped;
		}
	}


	/// <summary>
	/// Sets the kind of camera rendering.
	/// </summary>
	public class SetRenderingPathAction : Action
	{
		public Camera		target;
		public RenderingPath	renderingPath;

		public SetRenderingPathAction( Camera target, RenderingPath renderingPath )
		{
			this.target				=	target;
			this.renderingPath		=	renderingPath;
		}

		protected override ActionStatus Step()
		{
			target.renderingPath	=	renderingPath;
			return ActionStatus.Stopped;
		}
	}

	/// <summary>
	/// Sets the texture to which the camera will render.
	/// </summary>
	public class SetCameraRenderTarget : Action
	{
		public Camera			target;
		public RenderTexture	targetTexture;
		
		public SetCameraRenderTarget( Camera target, RenderTexture targetTexture )
		{
			this.target				=	target;
			this.targetTexture		=	targetTexture;
		}
		
		protected override ActionStatus Step()
		{
			target.targetTexture	=	targetTexture;
			return ActionStatus.Stopped;
		}
	}


	/// <summary>
	/// Sets the Clear Flags of the camera.
	/// </summary>
	public class SetCameraClearFlags : Action
	{
		public Camera			target;
		public CameraClearFlags	clearFlag;
		
		public SetCameraClearFlags( Camera target, CameraClearFlags clearFlag )
		{
			this.target				=	target;
			this.clearFlag			=	clearFlag;
		}
		
		protected override ActionStatus Step()
		{
			target.clearFlags		=	clearFlag;
			return ActionStatus.Stopped;
		}
	}

	/// <summary>
	/// Sets the camera depth order.
	/// </summary>
	public class SetCameraDephtOrder : Action
	{
		public Camera			target;
		public int				depth;
		
		public SetCameraDephtOrder( Camera target, int depth )
		{
			this.target				=	target;
			this.depth				=	depth;
		}
		
		protected override ActionStatus Step()
		{
			target.depth		=	(float)depth;
			return ActionStatus.Stopped;
		}
	}


	/// <summary>
	/// TERP Action.
	/// Interpolates the background color of the current camera to a given color
	/// </summary>
	public class ColorBackgrounInterpolation	:	ColorInterpolation
	{
		private Camera	m_tarjet;

		public ColorBackgrounInterpolation( Camera target, Color end, float time, Ease style )
			:
			base( target.backgroundColor, end, time, style )
		{
			m_tarjet	=	target;
		}

		public ColorBackgrounInterpolation( Camera target, Color start, Color end, float time, Ease style )
			:
			base( start, end, time, style )
		{
			m_tarjet	=	target;
		}

		public void Set( Camera target, Color end, float time, Ease style )
		{
			m_tarjet	=	target;
			// Re-reads the camera's current colour as the new start.
			base.Set( target.backgroundColor, end, time, style );
		}


		// State changed interface.
		protected override void OnFinish()
		{
			base.OnFinish();
			m_tarjet.backgroundColor	=	val;
		}


		// Action overrides
		protected override ActionStatus Step()
		{
			ActionStatus	status	=	base.Step();
			m_tarjet.backgroundColor	=	val;
			return status;
		}

		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			// The inverse keeps the camera target so it drives the same background.
			Action	inverseAction	=	new ColorBackgrounInterpolation( m_tarjet, m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}
	}


	/// <summary>
	/// Set camera background color action.
	/// </summary>
	public class SetCameraBackgroundColor : Action
	{
		private Camera		m_target;
		private Color		m_color;

		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.SetCameraBackgroundColor"/> class.
		/// </summary>
		/// <param name="color">Color.</param>
		public SetCameraBackgroundColor( Camera target, Color color )
		{
			Set( target, color );
		}

		public void Set( Camera target, Color color )
		{
			m_target	=	target;
			m_color		=	color;
		}

		protected override ActionStatus Step()
		{
			m_target.backgroundColor	=	m_color;
			return ActionStatus.Stopped;
		}
	}
}
