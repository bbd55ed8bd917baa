/*
 * Moves this object along a randomly bent Bezier path between two transforms, run as a sequence of
 * actions. GenerateMoveAction stores the settings and returns a list that runs in order:
 * OnAnimationStart builds the spline and shows the object, ShowEffect drives a 0-to-1 value into
 * MoveToPoint, a wait follows, and OnAnimationFinish hides the object. MoveToPoint reads
 * m_bezierSpline, so OnAnimationStart must run first.
 */
using UnityEngine;

namespace lemon.flat
{
	public class BezierLineEffect : LemonObject
	{
		protected Transform m_initTransform;
		protected Transform m_endTransform;
		protected BezierSpline m_bezierSpline;
		int m_numPoints;
		float m_randomness;
		float m_perpendicularRange;
		float m_time;
		Ease m_easing;
		
		public BezierLineEffect()
		{
		
		}
		void Start()
		{
			// Keeps the object hidden until an animation starts.
			gameObject.SetActive(false);
		}
		
		private class ShowEffect : FloatInterpolation
		{
			BezierLineEffect m_target;
			
			public ShowEffect(BezierLineEffect spline, float time, Ease easing) : base(0,1,time,easing)
			{
				m_target = spline;
			}
			protected override ActionStatus Step ()
			{
				ActionStatus _status = base.Step ();
				m_target.MoveToPoint (val);
				return _status;
			}
			protected override void OnStop ()
			{
				m_target.OnAnimationFinish();
				base.OnStop ();
			}
		}
		
		public Action GenerateMoveAction(Transform startTransform, Transform endTransform, int numPoints, float randomness, float perpendicularRange, float time, Ease easing, float waitTimeAfterAnimation)
		{
			m_initTransform = startTransform;
			m_endTransform = endTransform;
			m_numPoints = numPoints;
			m_randomness = randomness;
			m_perpendicularRange = perpendicularRange;
			m_time = time;
			m_easing = easing;
			
			ActionList _list = new ActionList();
			_list.Add(new DelegateAction(OnAnimationStart));
			_list.Add(new ShowEffect(this, time, easing));
			_list.Add(new WaitAction(waitTimeAfterAnimation));
			_list.Add(new DelegateAction(OnAnimationFinish));
			
			return _list;
		}
		
		/// <summary>
		/// alpha runs from 0 at the start transform to 1 at the end transform.
		/// </summary>
		protected virtual void MoveToPoint(float alpha)
		{
			Vector3 pos = m_bezierSpline.GetPositionAt(alpha);
			transform.position = pos;
		}
		
		protected virtual void OnAnimationStart()
		{
			Vector3 startPos = m_initTransform.position;
			Vector3 endPos = m_endTransform.position;
			m_bezierSpline = new BezierSpline();
			
			// Points at right angles to the start-to-end line within the XY plane, so offsets bend
			// the path sideways on screen.
			Vector3 perpendicularVector = Vector3.Cross((endPos - startPos).normalized, Vector3.forward);
			float lastPerpendicularSign = 0;
			for (int i = 0; i < m_numPoints; ++i)
			{
				Vector3 pos;
				
				if (i == 0)
				{
					pos = startPos;
					
				}else if (i == m_numPoints-1)
				{
					pos = endPos;
					
				}else
				{
					float perpendicularDist = Random.Range(-m_perpendicularRange, m_perpendicularRange);
					float currentPerpendicularSign = Mathf.Sign(perpendicularDist);
					
					// Flips the offset when it matches the previous sign, so interior points
					// zig-zag across the straight line.
					if (currentPerpendicularSign == lastPerpendicularSign)
					{
						perpendicularDist = -perpendicularDist;
						currentPerpendicularSign = -currentPerpendicularSign;
					}
					
					// With 5 points, i = 2 and jitter 0.3, the lerp factor is (2 + 0.3) / 4 =
					// 0.575.
					pos = Vector3.Lerp(startPos, endPos, (Random.Range(-m_randomness, m_randomness) + (float)i) / (m_numPoints - 1)) + perpendicularVector * perpendicularDist;
					lastPerpendicularSign = currentPerpendicularSign;
				}
					
				BezierSpline.BezierPoint _point = m_bezierSpline.AddPoint(pos);
				_point.noTangent = false;
			}
			m_bezierSpline.UpdateTangents();
			gameObject.SetActive(true);
		}
		
		protected virtual void OnAnimationFinish()
		{
			gameObject.SetActive(false);
		}
	}
}
