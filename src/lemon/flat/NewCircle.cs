/*
 * Builds a flat ring or arc mesh in the XY plane, optionally with one box collider per segment,
 * and offers timed actions that animate its shape. The segment-count and radius setters ask the
 * base geometry class for a refresh. UpdateVerticesInternal then rebuilds the inner and outer
 * vertex pairs and, when colliders exist, resizes and repositions them through UpdateColliders.
 * space, angleOffset, cutAlpha and elipsoidFactor are plain fields, so changes to them, including
 * those made by the nested actions, show up at the next vertex rebuild. RecentreMesh moves the
 * mesh and the transform together so the middle of the arc sits at the local origin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace lemon.flat
{

	public class NewCircle : CustomGeometryBase
	{
		/// <summary>
		/// Setting the count requests a buffer size of six per segment (two times three), so 128
		/// segments give 768. The ring itself is rebuilt with (numSegments + 1) * 2 vertices in
		/// UpdateVerticesInternal.
		/// </summary>
		public int numSegments
		{
			get{ return m_numSegments; }
			set
			{
				m_numSegments = value;
				RequestUpdateNumVertices( numSegments * 2 * 3 );
			}
		}
		public float outRadius
		{
			get
			{
				return m_outRadius;
			}
			set
			{
				// Colliders are flagged for refresh only when the radius really changes, but the
				// vertex rebuild is requested either way; inRadius below follows the same rule.
				bool doUpdateColliders = m_outRadius != value;
				m_outRadius = value;
				RequestUpdateVertices( doUpdateColliders );
			}
		}

		public float inRadius
		{
			get
			{
				return m_inRadius;
			}
			set
			{
				bool doUpdateColliders = m_inRadius != value;
				m_inRadius = value;
				RequestUpdateVertices( doUpdateColliders );
			}
		}
		/// <summary>
		/// Angular gap in radians left out of the ring. Only its absolute size shortens the arc,
		/// while its sign decides the start angle. It has no setter, so a change appears at the
		/// next vertex rebuild.
		/// </summary>
		public float space;
        public float angleOffset;
        public Rigidbody myRigidbody;

		/// <summary>
		/// Offset added to every vertex and collider position; only RecentreMesh changes it.
		/// </summary>
		public Vector3 meshOffset{ get{ return m_meshOffset; } }

		public bool areCollidersActive
		{
			get{ return m_collidersActive; }
		}
		/// <summary>
		/// True while the collider list exists, even if it is empty or its colliders are disabled;
		/// assigning goes through SetColliders.
		/// </summary>
		public bool hasColliders
		{
			get { return m_circleColliders != null; }
			set { SetColliders( value ); }
		}
		/// <summary>
		/// Scales the width and height of each collider box; a change rebuilds colliders only if
		/// they exist.
		/// </summary>
		public float collidersScale
		{
			get { return m_colliderScale; }
			set
			{
				bool doUpdateColliders = m_colliderScale != value;
				m_colliderScale = value;
				if( doUpdateColliders && hasColliders )
				{
					UpdateColliders();
				}
			}
		}
		/// <summary>
		/// These backing fields are public, so writing them directly skips the update requests the
		/// properties make. Init replaces the segment default with 128.
		/// </summary>
		public int m_numSegments = 32;
		public float m_outRadius = 1;
		public float m_inRadius = 0.4f;
		/// <summary>
		/// elipsoidFactor stretches only the Y coordinate. cutAlpha caps Y at cutAlpha * outRadius,
		/// so 0.5 with outRadius 1 flattens everything above y = 0.5, before meshOffset is added.
		/// </summary>
		public float elipsoidFactor = 1;
		public float cutAlpha = 1;


		/// <summary>
		/// The first flag keeps a negative space as the start angle instead of resetting it to 0.
		/// The second makes each step place its vertices or box before advancing the angle rather
		/// than after; both the mesh loop and the collider loop apply this.
		/// </summary>
		public bool THISISFUCKINGJOSE;
		public bool THISISFUCKINGJOSE2;

		protected Vector3 m_meshOffset = Vector3.zero;
		private string m_layerName = string.Empty;
		private bool m_collidersActive = true;
		private float m_colliderScale = 1;
		private List<BoxCollider> m_circleColliders;

		/// <summary>
		/// Creates a bare GameObject with a mesh filter, a renderer and this component; the mesh is
		/// built when Start calls Init, or earlier if Init is called directly.
		/// </summary>
		public static NewCircle GenerateGameObject()
		{
			GameObject go = new GameObject();
			Destroy( go.GetComponent<Collider>() );
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			var result = go.AddComponent<NewCircle>();
			return result;
		}



		void Start()
		{
			Init();
		}
		/// <summary>
		/// An existing mesh marks the object as initialised, so repeated calls return early.
		/// Property-driven updates are suspended while the segment count is set and then restored,
		/// so only the final UpdateGeometry rebuilds.
		/// </summary>
		public virtual void Init()
		{
			// Prevent double init
			if( m_mesh != null )
			{
				return;
			}

			InitMesh();
			bool prevFlag = updateVerticesOnPreopertyChange;
			updateVerticesOnPreopertyChange = false;
			numSegments = 128;
			updateVerticesOnPreopertyChange = prevFlag;
			UpdateGeometry();
		}

		/// <summary>
		/// Centres on the point halfway between the radii at angle angleOffset + π + space/2, the
		/// middle of an arc from space to 2π. For example, space = π/2, angleOffset = 0, in 0.4 and
		/// out 1 give angle -3π/4, a midpoint of (-0.495, -0.495) and shapeCentre (0.495, 0.495).
		/// </summary>
		public void RecentreMesh()
		{
			float startAngle = angleOffset - ( Mathf.PI * 2 - space ) * 0.5f;
			float sin = Mathf.Sin( startAngle );
			float cos = Mathf.Cos( startAngle );
			Vector3 shapeCentre = -Vector3.Lerp( new Vector3( inRadius * sin, inRadius * cos ), new Vector3( outRadius * sin, outRadius * cos ), 0.5f );
			// Moving the transform by the offset change while the vertices take the new offset
			// keeps the drawn shape where it was, provided the transform has no rotation or scale.
			transform.localPosition += m_meshOffset - shapeCentre;
			m_meshOffset = shapeCentre;
			UpdateVerticesInternal();
			if( hasColliders )
			{
				UpdateColliders();
			}
		}

		protected override void  UpdateVerticesInternal()
		{
			// The force flag is consumed here, so it covers exactly one rebuild. Otherwise a
			// disabled renderer skips the whole rebuild, colliders included.
			bool forceUpdate = forceNextVertexUpdate;
			forceNextVertexUpdate = false;
			if( ! renderer.enabled && ! forceUpdate )
			{
				return;
			}
			int numVertices = (numSegments + 1) * 2;
			Vector3[] vertices = new Vector3[ numVertices ];
			Vector3[] normals = new Vector3[ numVertices ];
			// The arc spans 2π minus |space|. Take space = π/2 and 3 segments: the spacing is π/2,
			// and with the second flag clear the pairs sit at π, 3π/2, 2π and 5π/2, leaving π/2 to
			// π empty.
			float angleSpacing = ( Mathf.PI * 2 - Mathf.Abs( space ) ) / numSegments;
			float startAngle = space;

			// A negative space keeps its gap size but starts the arc at angle 0 unless the first
			// flag is set.
			if(space < 0 && ! THISISFUCKINGJOSE)
			{
				startAngle = 0;
			}

			int j = 0;
			float cuttedOutRadius = cutAlpha * outRadius;
			for( int i = 0; i < (numSegments + 1); i++ )
			{

				if( ! THISISFUCKINGJOSE2 )
				{
					startAngle += angleSpacing;
				}

				float sin = Mathf.Sin( startAngle + angleOffset );
				float cos = Mathf.Cos( startAngle + angleOffset );
				// Angles run from +Y towards +X, with x using sin and y using cos. Each step emits
				// the inner vertex and then the outer one, so index 2k is inner and 2k + 1 is
				// outer; every normal faces -Z.
				vertices[ j ] = new Vector3( inRadius * sin, Mathf.Min( elipsoidFactor * inRadius * cos, cuttedOutRadius ), 0 ) + m_meshOffset;
				normals[ j++ ] = Vector3.back;
				vertices[ j ] = new Vector3( outRadius * sin, Mathf.Min( elipsoidFactor * outRadius * cos, cuttedOutRadius ), 0 ) + m_meshOffset;
				normals[ j++ ] = Vector3.back;
				if( THISISFUCKINGJOSE2 )
				{
					startAngle += angleSpacing;
				}
			}
			// Clearing first keeps the old triangle indices from referring past the new vertex
			// count during assignment.
			m_mesh.Clear();
			m_mesh.vertices = vertices;
			m_mesh.normals = normals;
			m_mesh.triangles = m_triangles;
			if( hasColliders )
			{
				UpdateColliders();
			}
			m_mesh.RecalculateBounds();
		}
		/// <summary>
		/// Adds a rigidbody only once. It ignores gravity, cannot move along Z and can rotate only
		/// about Z, so it stays in the ring's plane.
		/// </summary>
		public void AddRigidBody()
		{
			if(myRigidbody == null)
			{
				
				myRigidbody = gameObject.AddComponent<Rigidbody>();
				
				myRigidbody.useGravity = false;
				myRigidbody.constraints =  RigidbodyConstraints.FreezePositionZ |  RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
				myRigidbody.mass = 0.0001f;
				myRigidbody.drag = 0.05f;
				myRigidbody.drag = 10;
				myRigidbody.angularDrag = 0.5f;
				
			}
		}

		/// <summary>
		/// The flag is stored so that colliders created later by GenerateSegmentCollider start in
		/// the same state.
		/// </summary>
		public void ActivateColliders( bool value )
		{
			m_collidersActive = value;
			if( m_circleColliders != null )
			{
				for( int i = 0; i < m_circleColliders.Count; ++i )
				{
					m_circleColliders[ i ].GetComponent<Collider>().enabled = value;
				}
			}
		}

		/// <summary>
		/// Enabling creates an empty list and fills it through UpdateColliders; disabling destroys
		/// every collider object and nulls the list. A call with the current state returns early,
		/// so the disable branch never sees a null list.
		/// </summary>
		protected void SetColliders( bool value )
		{
			if( value == hasColliders )
			{	
				return;
			}
			if( value )
			{

				m_circleColliders = new List<BoxCollider>();
			}
			else
			{
				for( int i = 0; i < m_circleColliders.Count; ++i )
				{
					Destroy( m_circleColliders[ i ].gameObject );
				}
				m_circleColliders = null;
				return;
			}
			UpdateColliders();
		}

		/// <summary>
		/// Needs the list to exist. It grows or shrinks the list to numSegments, then repositions
		/// every box; going from 40 to 32, for example, destroys boxes 32 to 39 and removes their
		/// entries.
		/// </summary>
		protected void UpdateColliders()
		{
			for( int i = m_circleColliders.Count; i < numSegments; ++i )
			{
				m_circleColliders.Add( GenerateSegmentCollider( "collider box " + i ) );
			}
			for( int i = numSegments; i < m_circleColliders.Count; ++i )
			{
				Destroy( m_circleColliders[ i ].gameObject );
			}
			if( m_circleColliders.Count > numSegments )
			{
				m_circleColliders.RemoveRange( numSegments, m_circleColliders.Count - numSegments );
			}
			UpdateCollidersPosition();
		}

		/// <summary>
		/// Coroutine form of UpdateColliders that also creates the list when needed. It yields a
		/// frame after each index divisible by 8 (0, 8, 16 and so on), spreading creation or
		/// destruction over several frames.
		/// </summary>
		public IEnumerator GenerateColliders()
		{
			if( m_circleColliders == null )
			{

				m_circleColliders = new List<BoxCollider>();
			}

			for( int i = m_circleColliders.Count; i < numSegments; ++i )
			{

				m_circleColliders.Add( GenerateSegmentCollider( "collider box " + i ) );
				if( i % 8 == 0 )
				{
					yield return null;
				}
			}
			for( int i = numSegments; i < m_circleColliders.Count; ++i )
			{
				Destroy( m_circleColliders[ i ].gameObject );
				if( i % 8 == 0 )
				{
					yield return null;
				}
			}
			if( m_circleColliders.Count > numSegments )
			{
				m_circleColliders.RemoveRange( numSegments, m_circleColliders.Count - numSegments );
			}
			UpdateCollidersPosition();
		}
		/// <summary>
		/// Each box sits on its own child object so it follows this transform. The layer is set
		/// only when a name was given, and enabled follows m_collidersActive.
		/// </summary>
		BoxCollider GenerateSegmentCollider( string name )
		{
			var colliderObj = new GameObject( name );
			if( m_layerName != string.Empty )
			{
				colliderObj.layer = LayerMask.NameToLayer( m_layerName );
			}
			colliderObj.transform.parent = transform;
			var result = colliderObj.AddComponent<BoxCollider>();

			result.enabled = m_collidersActive;
			return result;
		}
		void UpdateCollidersPosition()
		{
			// This ensures the colliders won't be inside inRadius
			float radius = Mathf.Max( inRadius, (outRadius - inRadius) * 0.5f );
			// With in 0.4 and out 1, radius is max(0.4, 0.3) = 0.4, height 0.6 and headCenter 0.7,
			// so boxes span 0.4 to 1.0. With in 0.1, radius becomes 0.45 and the boxes cover only
			// 0.45 to 1.0.
			float height = outRadius - radius;
			float headCenter = radius + ( outRadius - radius ) * 0.5f;
			float angleSpacing = ( Mathf.PI * 2 - Mathf.Abs( space ) ) / numSegments;
			// The extra half spacing places each box between two consecutive vertex pairs; the
			// negative-space rule is the same as in UpdateVerticesInternal.
			float startAngle = ( space < 0 && ! THISISFUCKINGJOSE ? 0 : space ) + angleSpacing * 0.5f;

			float cuttedOutRadius = cutAlpha * outRadius;
			for( int i = 0; i < numSegments; ++i )
			{
				if( ! THISISFUCKINGJOSE2 )
				{
					startAngle += angleSpacing;
				}
				
				float sin = Mathf.Sin( startAngle + angleOffset );
				float cos = Mathf.Cos( startAngle + angleOffset );
				m_circleColliders[ i ].transform.localPosition = new Vector3( headCenter * sin, Mathf.Min(elipsoidFactor * headCenter * cos, cuttedOutRadius ) , 0 ) + m_meshOffset;
				// Box local Y points outward along (sin, cos). The X size is the arc length at
				// headCenter, so 32 segments, space 0 and headCenter 0.7 give about 0.137 before
				// scaling.
				m_circleColliders[ i ].transform.localRotation = Quaternion.LookRotation( Vector3.forward, new Vector3( sin, cos, 0 ) );
				m_circleColliders[ i ].size = new Vector3( angleSpacing * headCenter * m_colliderScale, height * m_colliderScale, 1 );

				if( THISISFUCKINGJOSE2 )
				{
					startAngle += angleSpacing;
				}
			}
		}

		/// <summary>
		/// Applies the layer to this object and to existing boxes; boxes created later read
		/// m_layerName in GenerateSegmentCollider.
		/// </summary>
		public void SetLayerName( string name )
		{
			m_layerName = name;
			gameObject.layer = LayerMask.NameToLayer( m_layerName );
			for( int i = 0; m_circleColliders != null && i < m_circleColliders.Count; ++i )
			{
				m_circleColliders[ i ].gameObject.layer = LayerMask.NameToLayer( m_layerName );
			}
		}



		/// <summary>
		/// One-shot action that sets space in its single step and stops; no rebuild is requested,
		/// since space is a plain field.
		/// </summary>
		public class SetSpace : Action
		{
			public NewCircle target;
			public float val;

			public SetSpace( NewCircle target, float val )
			{
				this.target = target;
				this.val = val;
			}

			protected override ActionStatus Step()
			{
				target.space = val;
				return ActionStatus.Stopped;
			}
		}


		/// <summary>
		/// Each step writes the base's current value through the outRadius property, so every step
		/// requests a vertex rebuild, and OnFinish writes the last value again.
		/// </summary>
		public class OutRadiusInterpolation : FloatInterpolation
		{
			private bool useCurrentValueAsStart;
			public NewCircle target;

			public OutRadiusInterpolation( NewCircle target, float end, float time, Ease ease )
				: base( target.outRadius, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}

			public OutRadiusInterpolation( NewCircle target, float start, float end, float time, Ease ease )
				: base( start, end, time, ease )
			{
				this.target = target;
			}

			/// <summary>
			/// With the end-only constructor, the start is read again when the action begins, so
			/// changes made after construction are respected.
			/// </summary>
			protected override void OnStart()
			{
				if( useCurrentValueAsStart )
				{
					m_start = target.outRadius;
				}
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.outRadius = val;
			}

			protected override ActionStatus Step()
			{
				var status = base.Step();
				target.outRadius = val;
				return status;
			}
		}


		/// <summary>
		/// Same pattern as OutRadiusInterpolation, applied to inRadius.
		/// </summary>
		public class InRadiusInterpolation : FloatInterpolation
		{
			private bool useCurrentValueAsStart;
			public NewCircle target;

			public InRadiusInterpolation( NewCircle target, float end, float time, Ease ease )
				: base( target.inRadius, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}

			public InRadiusInterpolation( NewCircle target, float start, float end, float time, Ease ease )
				: base( start, end, time, ease )
			{
				this.target = target;
			}

			protected override void OnStart()
			{
				if( useCurrentValueAsStart )
				{
					m_start = target.inRadius;
				}
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.inRadius = val;
			}

			protected override ActionStatus Step()
			{
				var status = base.Step();
				target.inRadius = val;
				return status;
			}
		}
		
		
		/// <summary>
		/// These setters go through the radius properties, so they request a vertex rebuild and,
		/// when the value changes, a collider refresh.
		/// </summary>
		public class SetOutRadious : Action
		{
			public NewCircle target;
			public float val;

			public SetOutRadious( NewCircle target, float val )
			{
				this.target = target;
				this.val = val;
			}

			protected override ActionStatus Step()
			{
				target.outRadius = val;
				return ActionStatus.Stopped;
			}
		}
		public class SetInRadious : Action
		{
			public NewCircle target;
			public float val;

			public SetInRadious( NewCircle target, float val )
			{
				this.target = target;
				this.val = val;
			}

			protected override ActionStatus Step()
			{
				target.inRadius = val;
				return ActionStatus.Stopped;
			}
		}
		


		/// <summary>
		/// Animates the plain space field; each value shows only once something triggers a vertex
		/// rebuild.
		/// </summary>
		public class SpaceInterpolation : FloatInterpolation
		{
			private bool useCurrentValueAsStart;
			public NewCircle target;

			public SpaceInterpolation( NewCircle target, float end, float time, Ease ease )
				: base( target.space, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}

			public SpaceInterpolation( NewCircle target, float start, float end, float time, Ease ease )
				: base( start, end, time, ease )
			{
				this.target = target;
			}

			protected override void OnStart()
			{
				if( useCurrentValueAsStart )
				{
					m_start = target.space;
				}
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.space = val;
			}

			protected override ActionStatus Step()
			{
				var status = base.Step();
				target.space = val;
				return status;
			}
		}


		/// <summary>
		/// OnStart reads the current angleOffset when no start was given; like space, angleOffset
		/// is a plain field.
		/// </summary>
		public class AngleOffsetInterpolation : FloatInterpolation
		{
			private bool useCurrentValueAsStart;
			public NewCircle target;

			public AngleOffsetInterpolation( NewCircle target, float end, float time, Ease ease )
				: base( target.space, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}

			public AngleOffsetInterpolation( NewCircle target, float start, float end, float time, Ease ease )
				: base( start, end, time, ease )
			{
				this.target = target;
			}

			protected override void OnStart()
			{
				if( useCurrentValueAsStart )
				{
					m_start = target.angleOffset;
				}
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.angleOffset = val;
			}

			protected override ActionStatus Step()
			{
				var status = base.Step();
				target.angleOffset = val;
				return status;
			}
		}
		/// <summary>
		/// Unlike the other interpolations, OnStart also writes the start value to cutAlpha at
		/// once, and Seek applies the sought value, so jumping within a timeline updates the cap.
		/// </summary>
		public class CutInterpolarion : FloatInterpolation
		{
			public NewCircle target;
			public bool useCurrentValueAsStart;
			
			public CutInterpolarion( NewCircle target, float start, float end, float time, Ease ease )
			: base( start, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = false;
			}
			public CutInterpolarion( NewCircle target, float end, float time, Ease ease )
			: base( target.cutAlpha, end, time, ease )
			{
				this.target = target;
				useCurrentValueAsStart = true;
			}
			

			protected override void OnStart()
			{
				if( useCurrentValueAsStart )
				{
					m_start = target.cutAlpha;
				}
				target.cutAlpha = m_start;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.cutAlpha = val;
			}

			protected override ActionStatus Step()
			{
				var status = base.Step();
				target.cutAlpha = val;
				return status;
			}

			public override ActionStatus Seek(float seekTime, out float timeTaken)
			{
				ActionStatus s = base.Seek(seekTime, out timeTaken);
				target.cutAlpha = val;
				return s;
			}
		}

		public class SetCutValue : Action
		{
			public NewCircle target;
			public float val;
			
			public SetCutValue( NewCircle target, float val )
			{
				this.target = target;
				this.val = val;
			}
			
			protected override ActionStatus Step()
			{
				target.cutAlpha = val;
				return ActionStatus.Stopped;
			}
		}
	}
}
