/*
 * Draws an X from two Rectangle children turned by minus and plus angle, and builds the show,
 * immediate-show and hide action lists that open and close it. A GenerateObject overload creates
 * the GameObject, copies length, width and angle in, then calls Init. Init collapses both bars,
 * InitAnimations fills the lists, and UpdateValues sizes the edges and retargets the stored
 * actions. UpdateValues needs InitAnimations to have run first, because it writes into the actions
 * that method keeps in fields.
 */
using UnityEngine;

namespace lemon.flat{
	public class CrossIcon : LemonObject {
		Rectangle m_rectangleA;
		Rectangle m_rectangleB;
		/// <summary>
		/// Holds A's MoveDown at index 0 and B's at index 1, which UpdateValues replaces by index.
		/// </summary>
		protected ActionList m_showCross;
		/// <summary>
		/// Index 0 is the parallel edge moves and index 1 the deactivation; UpdateValues reads
		/// index 0 back and casts it.
		/// </summary>
		protected ActionList m_disapear;
		public float startAnimationTime = 0.3f;
		public float exitAnimationTime = 0.4f;
		public float croosWidth = 0.3f;
		public float crossLenght = 4;
		public float angle = 45;
		/// <summary>
		/// The defaults give a cross 8 long and 0.6 wide with arms at plus and minus 45 degrees, so
		/// the two bars meet at right angles.
		/// </summary>
		public static CrossIcon GenerateObject() {
			return GenerateObject(8,0.6f,45);
		}

		/// <summary>
		/// The fields are set before Init because Init reads angle for the rotations and
		/// crossLenght for every action target. Only Init applies angle, so changing it afterwards
		/// has no effect.
		/// </summary>
		public static CrossIcon GenerateObject(float crossLenght, float crossWidth, float angle) {
			GameObject obj = new GameObject();
			GameObject.Destroy(obj.GetComponent<Collider>());
			obj.AddComponent<MeshFilter>();
	

			obj.AddComponent<MeshRenderer>();
			CrossIcon icon = obj.AddComponent<CrossIcon>();
			icon.croosWidth = crossWidth;
			icon.crossLenght = crossLenght;
			icon.angle = angle;
			icon.Init();
			return icon;
		}

		public void Init() {
			name = "Cross Icon";
			
			// The edges are zeroed and the vertices rebuilt, so each bar starts with no area until
			// UpdateValues and the show actions move its edges.
			m_rectangleA = Rectangle.GenerateObject();
			m_rectangleA.transform.parent = transform;
			m_rectangleA.transform.position = Vector3.zero;
			// A turns by -angle and B by +angle about the z axis, so the bars lie 2*angle apart:
			// 90 degrees for 45, or 120 for 60.
			m_rectangleA.transform.Rotate(Vector3.forward*-angle);
			m_rectangleA.leftPos = 0;
			m_rectangleA.rightPos = 0;
			m_rectangleA.topPos = 0;
			m_rectangleA.downPos = 0;
			m_rectangleA.UpdateVertices();
			
			m_rectangleB = Rectangle.GenerateObject();
			m_rectangleB.transform.parent = transform;
			m_rectangleB.transform.position = Vector3.zero;
			m_rectangleB.transform.Rotate(Vector3.forward*angle);
			m_rectangleB.leftPos = 0;
			m_rectangleB.rightPos = 0;
			m_rectangleB.topPos = 0;
			m_rectangleB.downPos = 0;
			m_rectangleB.UpdateVertices();
			
			// InitAnimations must come first, because UpdateValues calls Set on the edge actions
			// and on m_showCross, which that method creates.
			InitAnimations();
			UpdateValues();
		}

		/// <summary>
		/// These are kept in fields so UpdateValues can retarget them. The north and set-down
		/// actions are shared by m_show and m_showImmediate, so one Set changes both lists.
		/// </summary>
		Rectangle.SetEdgeAction m_setUpNorthA;
		Rectangle.SetEdgeAction m_setUpSouthA;
		Rectangle.SetEdgeAction m_setUpNorthB;
		Rectangle.SetEdgeAction m_setUpSouthB;
		Rectangle.SetEdgeAction m_setDownSouthA;
		Rectangle.SetEdgeAction m_setDownSouthB;
		public void InitAnimations() {
			m_show.Add(new ActivateGameObject(m_rectangleA.gameObject,true));
			m_show.Add(new ActivateGameObject(m_rectangleB.gameObject,true));

			
			// Each value is half the length. With crossLenght 8, the set-up actions target 4 and
			// the set-down actions -4.
			m_setUpNorthA = new Rectangle.SetEdgeAction(m_rectangleA,Direction.North,crossLenght*0.5f);
			m_setUpSouthA = new Rectangle.SetEdgeAction(m_rectangleA,Direction.South,crossLenght*0.5f);
			m_setUpNorthB = new Rectangle.SetEdgeAction(m_rectangleB,Direction.North,crossLenght*0.5f);
			m_setUpSouthB = new Rectangle.SetEdgeAction(m_rectangleB,Direction.South,crossLenght*0.5f);
			m_setDownSouthA = new Rectangle.SetEdgeAction(m_rectangleA,Direction.South,-crossLenght*0.5f);
			m_setDownSouthB = new Rectangle.SetEdgeAction(m_rectangleB,Direction.South,-crossLenght*0.5f);

			m_show.Add(m_setUpNorthA);
			m_show.Add(m_setUpSouthA);
			m_show.Add(m_setUpNorthB);
			m_show.Add(m_setUpSouthB);


			// The immediate list sets the south edges straight to -crossLenght*0.5, the value the
			// animated path passes to MoveDown, instead of setting them to +crossLenght*0.5 first.
			m_showImmediate.Add(new ActivateGameObject(m_rectangleA.gameObject,true));
			m_showImmediate.Add(new ActivateGameObject(m_rectangleB.gameObject,true));
			m_showImmediate.Add(m_setUpNorthA);
			m_showImmediate.Add(m_setDownSouthA);
			m_showImmediate.Add(m_setUpNorthB);
			m_showImmediate.Add(m_setDownSouthB);

			
			//show
			//intro

			m_showCross = new ActionList();
			// The order of these two Adds matters, because UpdateValues replaces index 0 with A's
			// move and index 1 with B's.
			m_showCross.Add(m_rectangleA.MoveDown(-crossLenght*0.5f,startAnimationTime,Ease.InCirc));
			m_showCross.Add(m_rectangleB.MoveDown(-crossLenght*0.5f,startAnimationTime,Ease.InCirc));
			m_show.Add(m_showCross);


			//hide

			ActionParallelList hideParallelActions = new ActionParallelList();

			// B's south edge moves at once and A's north edge 0.1 s later, both over
			// exitAnimationTime. UpdateValues relies on this order when it casts index 1 to
			// DelayedAction.
			hideParallelActions.Add(m_rectangleB.GenerateMoveEdge(Direction.South,crossLenght*0.5f,exitAnimationTime,Ease.InCirc));
			hideParallelActions.Add(new DelayedAction(m_rectangleA.GenerateMoveEdge(Direction.North,-crossLenght*0.5f,exitAnimationTime,Ease.InCirc),0.1f));

			ActionParallelList deactivateParallelActions = new ActionParallelList();
			deactivateParallelActions.Add(new ActivateGameObject(m_rectangleA.gameObject,false));
			deactivateParallelActions.Add(new ActivateGameObject(m_rectangleB.gameObject,false));
			
			// Added after the moves, the deactivation list sits at index 1, behind them.
			m_disapear = new ActionList();
			m_disapear.Add(hideParallelActions);
			m_disapear.Add(deactivateParallelActions);
			m_hide.Add(m_disapear);
		}

		/// <summary>
		/// Call after changing croosWidth or crossLenght; it rewrites the edges and the targets of
		/// the stored show and hide actions.
		/// </summary>
		public void UpdateValues() {
					
			// With width 0.6 and length 8, both bars get left -0.3, right 0.3, and top and down 4.
			m_rectangleA.leftPos = -croosWidth*0.5f;
			m_rectangleA.rightPos = croosWidth*0.5f;
			m_rectangleA.topPos = crossLenght*0.5f;
			m_rectangleA.downPos = crossLenght*0.5f;	
			
			m_rectangleB.leftPos = -croosWidth*0.5f;
			m_rectangleB.rightPos = croosWidth*0.5f;
			m_rectangleB.topPos = crossLenght*0.5f;
			m_rectangleB.downPos = crossLenght*0.5f;
			
			m_setUpNorthA.Set(crossLenght*0.5f);
			m_setUpSouthA.Set(crossLenght*0.5f);
			m_setUpNorthB.Set(crossLenght*0.5f);
			m_setUpSouthB.Set(crossLenght*0.5f);
		
			// The set-down values are negative, so the immediate path leaves each south edge at
			// minus half the length.
			m_setDownSouthA.Set(-crossLenght*0.5f);
			m_setDownSouthB.Set(-crossLenght*0.5f);

			// The stored moves are replaced by ones aimed at the new length.
			m_showCross.Set(0, m_rectangleA.MoveDown(-crossLenght*0.5f,startAnimationTime,Ease.InCirc));
			m_showCross.Set(1, m_rectangleB.MoveDown(-crossLenght*0.5f,startAnimationTime,Ease.InCirc));
			// The casts assume the layout built in InitAnimations. Reordering those Adds makes
			// these lines throw InvalidCastException or retarget the wrong bar.
			ActionParallelList hideParallelActions = (ActionParallelList)m_disapear.Get(0);
			hideParallelActions.Set(0, m_rectangleB.GenerateMoveEdge(Direction.South,crossLenght*0.5f,exitAnimationTime,Ease.InCirc));
			((DelayedAction)hideParallelActions.Get(1)).SetAction(m_rectangleA.GenerateMoveEdge(Direction.North,-crossLenght*0.5f,exitAnimationTime,Ease.InCirc));
		}

		public void SetPosition2D(float x, float y) {
			// x and y are screen coordinates and 2 is the depth passed with them. Setting the
			// position this way moves the whole icon, children included.
			transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x,y,2));
		}

		public override void SetColor(Color color) {
			base.SetColor(color);
			// Reading material gives each bar's renderer its own material instance, so the two
			// bars are colored one by one.
			m_rectangleA.GetComponent<Renderer>().material.color = color;
			m_rectangleB.GetComponent<Renderer>().material.color = color;
		}
	}

}
