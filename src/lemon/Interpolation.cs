using UnityEngine;
using System;

namespace lemon
{
	/// <summary>
	/// TERP action.
	/// Interpolates a float value.
	/// </summary>
	/// 
	public class FloatInterpolation: Interpolation<float>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.FloatInterpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public FloatInterpolation( float start, float end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}


		protected override void OnStart()
		{
			// Starting always resets the value to the start, so the first frame never reads a
			// stale end value.
			val	=	m_start;
			base.OnStart();
		}

		protected override void OnStop()
		{
			// Stopping snaps the value to the end, even if the interpolation was cut short.
			val	=	m_end;
			base.OnStop();
		}

		protected override ActionStatus Step()
		{
			// changeRatio is active time over duration, e.g. 0.5 s into 2 s gives 0.25; it is not
			// clamped here, so values past 1 go to the ease as they are.
			float	changeRatio		=	GetActiveTime() * m_inverseTime;
			float	interpolation	=	Easings.InterpolateEase( m_ease, changeRatio );
			val						=	m_start + ( m_end - m_start ) * interpolation;
			// Stops on the update where the ratio reaches 1.
			return changeRatio >= 1.0f ? ActionStatus.Stopped : ActionStatus.Started;
		}

		/// <summary>
		/// The inverse runs end to start for the same time with the opposite ease.
		/// </summary>
		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			Action	inverseAction	=	new FloatInterpolation( m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}

		public override Action Clone()
		{
			return new FloatInterpolation( m_start, m_end, GetTime(), m_ease );
		}
	}

	/// ***************************************************
	/// <summary>
	/// TERP action.
	/// Interpolates a Vector2 value.
	/// </summary>
	/// 
	public class Vector2Interpolation: Interpolation<Vector2>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.Vector2Interpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public Vector2Interpolation( Vector2 start, Vector2 end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}


		protected override ActionStatus Step()
		{
			float	changeRatio		=	GetActiveTime() * m_inverseTime;
			float	interpolation	=	Easings.InterpolateEase( m_ease, changeRatio );
			val						=	m_start + ( m_end - m_start ) * interpolation;
			return changeRatio >= 1.0f ? ActionStatus.Stopped : ActionStatus.Started;
		}

		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			Action	inverseAction	=	new Vector2Interpolation( m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}
	}


	/// ***************************************************
	/// <summary>
	/// TERP action.
	/// Interpolates a Vector3 value.
	/// </summary>
	/// 
	public class Vector3Interpolation: Interpolation<Vector3>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.Vector3Interpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public Vector3Interpolation( Vector3 start, Vector3 end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}

		protected override ActionStatus Step()
		{
			float	changeRatio		=	GetActiveTime() * m_inverseTime;
			float	interpolation	=	Easings.InterpolateEase( m_ease, changeRatio );
			val						=	m_start + ( m_end - m_start ) * interpolation;
			return changeRatio >= 1.0f ? ActionStatus.Stopped : ActionStatus.Started;
		}

		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			Action	inverseAction	=	new Vector3Interpolation( m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}
	}

	/// ***************************************************
	/// <summary>
	/// TERP action.
	/// Interpolates a Quaternion value.
	/// </summary>
	/// 
	public class QuaternionInterpolation: Interpolation<Quaternion>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.QuaternionInterpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public QuaternionInterpolation( Quaternion start, Quaternion end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}


		protected override ActionStatus Step()
		{
			float	changeRatio		=	GetActiveTime() * m_inverseTime;
			float	interpolation	=	Easings.InterpolateEase( m_ease, changeRatio );
			// Quaternion.Lerp clamps the eased factor to 0..1.
			val						=	Quaternion.Lerp( m_start, m_end, interpolation );
			return changeRatio >= 1.0f ? ActionStatus.Stopped : ActionStatus.Started;
		}

		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			Action	inverseAction	=	new QuaternionInterpolation( m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}
	}

	/// ***************************************************
	/// <summary>
	/// TERP action.
	/// Interpolates a Color value.
	/// </summary>
	/// 
	public class ColorInterpolation : Interpolation<Color>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="lemon.ColorInterpolation"/> class.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="time">Time.</param>
		/// <param name="style">Style.</param>
		/// 
		public ColorInterpolation( Color start, Color end, float time, Ease style )
			:
		base( start, end, time, style )
		{
		}

		protected override ActionStatus Step()
		{
			float	changeRatio		=	GetActiveTime() * m_inverseTime;
			float	interpolation	=	Easings.InterpolateEase( m_ease, changeRatio );
			// Color.Lerp clamps the eased factor to 0..1.
			val						=	Color.Lerp( m_start, m_end, interpolation );
			return changeRatio >= 1.0f ? ActionStatus.Stopped : ActionStatus.Started;
		}

		public override Action GenerateInverse()
		{
			Ease	inverseEase			=	Easings.GetOpposite( m_ease );
			Action	inverseAction	=	new ColorInterpolation( m_end, m_start, GetTime(), inverseEase );
			inverseAction.CopyAttributes( this );
			return inverseAction;
		}
	}

}
