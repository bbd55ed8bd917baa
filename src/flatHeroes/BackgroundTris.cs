/*
 * Animates a background mesh of separate triangles that sink in z around moving rigid bodies and
 * spring back. Init lays out triangle centres, builds the mesh, and must run before Update uses
 * those arrays. Bodies that enter the trigger are tracked, and their speed and mass feed
 * AddPressure, which raises per-vertex target depths. Update advances a rolling window of
 * triangles toward their targets each frame and pulls vertices toward their triangle's centre as
 * they sink. Get returns the last instance to wake.
 */
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes
{
	public class BackgroundTris : MonoBehaviour 
	{
		static private BackgroundTris ms_instance;
		
		public Transform emptyMeshPrefab;
		
		public int numQuads = 30;
		public float normalZ = 0.5f;
		public float springForce = 2f;
		
		/// <summary>
		/// Centre of each triangle, with normalZ as the resting depth.
		/// </summary>
		private Vector3[] m_trisPos;
		private int m_numTris = 0;
		public ScenarioArea scenearioArea;
		private Vector2 m_scenearioSize;
		private float m_trisHeight;

		/// <summary>
		/// Per-frame budget. With numQuads 30 there are 60×60/2 = 1800 triangles, so a full sweep
		/// takes about four frames.
		/// </summary>
		private int m_trisComputedPerFrame = 500;
		private int m_lastTriComputed = 0;
		
		private List<Rigidbody> m_bodiesComputed;
		
		public BackgroundFill c_backgroundFill;
		
			
		void Awake()
		{	
			
			ms_instance = this;
		}
		
		public static BackgroundTris Get()
		{
			return ms_instance;
		}
		
		private Mesh m_mesh;
		private Vector3[] m_vertices;
		/// <summary>
		/// Extra depth per vertex on top of normalZ. Pressure sets it, and Update decays it toward
		/// 0.
		/// </summary>
		private float[] m_vertexTargetPos;
		
		private static float[] trisType1PosX = new float[]{ -0.25f, 0.75f, -0.25f };
		private static float[] trisType1PosY = new float[]{ 0.25f, 0.25f, -0.75f };
		
		private static float[] trisType2PosX = new float[]{ -0.75f, 0.25f, 0.25f };
		private static float[] trisType2PosY = new float[]{ -0.25f, 0.75f, -0.25f };
			
		public void Init()
		{
			// The covered area is the scenario enlarged by 20% on each axis.
			m_scenearioSize = new Vector2( scenearioArea.m_width * 1.2f,  scenearioArea.m_height * 1.2f );
			
			m_numTris = numQuads * 2;
			
			// For example, a width of 20 becomes 24, and with 60 triangles the height is 2×24/60 =
			// 0.8.
			m_trisHeight = 2f * m_scenearioSize.x / m_numTris;
			
			m_mesh = (GetComponent (typeof(MeshFilter)) as MeshFilter).mesh;
			
			// Triangles share no vertices, so each of the numTris²/2 triangles owns three.
			m_vertices = new Vector3[(3*m_numTris * m_numTris)/2];
			m_vertexTargetPos = new float[m_vertices.Length];
			
			m_trisPos = new Vector3[(m_numTris * m_numTris)/2];
			
			// Columns x run 0..numTris-1 and rows y run 0..numTris/2-1, with index x + y·numTris.
			// An even column and the odd column after it form one cell, offset by opposite quarter
			// steps.
			for(int x = 0 ; x < m_numTris ; x++)
			{
				for(int y = 0 ; y < m_numTris/2 ; y++ )
				{
					int i = x + y * m_numTris;
					
					if(x % 2 == 0)
					{
						m_trisPos[i] = new Vector3( m_trisHeight * 0.5f +  1f * (x/2- m_numTris * 0.25f - 0.25f) * m_trisHeight, 
								                    m_trisHeight * 0.5f +  1f * (y - m_numTris * 0.25f + 0.25f) * m_trisHeight, 
								                    normalZ );
					}else{
						m_trisPos[i] = new Vector3( m_trisHeight * 0.5f +  1f * (x/2- m_numTris * 0.25f + 0.25f) * m_trisHeight, 
								                    m_trisHeight * 0.5f +  1f * (y - m_numTris * 0.25f - 0.25f)* m_trisHeight, 
						                            normalZ );
					}
				}
			}
			
			InitMesh();
			
			m_bodiesComputed = new List<Rigidbody>();
		
			c_backgroundFill = FindObjectOfType( typeof( BackgroundFill ) ) as BackgroundFill;

		}
		
		void Update()
		{
			for(int i = 0 ; i < m_bodiesComputed.Count ; i++)
			{
				// A destroyed body is removed, and the loop ends for this frame.
				if(m_bodiesComputed[i] == null)
				{
					m_bodiesComputed.RemoveAt(i);
					break;
				}
			
				// Speed is |vx|+|vy|. For speed 2 and mass 1, mult is 4, giving pressure 0.002 and
				// radius 0.02.
				float speed = Mathf.Abs(m_bodiesComputed[i].velocity.x) + Mathf.Abs(m_bodiesComputed[i].velocity.y);
				
				if(speed > 0.1f)
				{
					float mass = Mathf.Max( 0.1f, m_bodiesComputed[i].mass );
					
					float mult = speed*speed*mass;
				
					AddPressure( m_bodiesComputed[i].transform.position, 0.0005f * mult, mass*0.02f );
				}
			}
		
		
			// Integer sweep length in frames, 1800/500 = 3, used to scale the lerp steps because
			// each triangle is updated only once per sweep.
			int iter = m_numTris*m_numTris/2 / m_trisComputedPerFrame;
			
			for(int i = 0 ; i < m_trisComputedPerFrame ; i++)
			{
				int index = m_lastTriComputed++;
				
				if(m_lastTriComputed >= (m_numTris*m_numTris)*0.5f)
				{
					m_lastTriComputed = 0;
				}
				
				int vertId = index * 3;
				
				for(int v = 0 ; v < 3 ; v++)
				{
					Vector3 mod = new Vector3(trisType1PosX[v] * m_trisHeight, trisType1PosY[v] * m_trisHeight, 0);
							
					// vertId = 3·index has the same parity as index. Since numTris is even, that
					// is the parity of column x, which matches the shape chosen in InitMesh.
					if( vertId % 2 == 1)
					{
						mod = new Vector3(trisType2PosX[v] * m_trisHeight, trisType2PosY[v] * m_trisHeight, 0);
					}
					
					float force = springForce;
					
					// Sinking toward a deeper target runs five times faster than springing back.
					if(m_vertices[vertId+v].z < m_trisPos[index].z + m_vertexTargetPos[vertId+v])
					{
						force *= 5;
					}
					
					float z = Mathf.Lerp( m_vertices[vertId+v].z, m_trisPos[index].z + m_vertexTargetPos[vertId+v], Time.deltaTime * force * iter );
					
					
					// The lerp factor is the depth below rest, clamped to 0..1. At rest the vertex
					// sits at its full offset, and one unit deep it collapses onto the centre.
					float x = Mathf.Lerp( m_trisPos[index].x + mod.x, m_trisPos[index].x, z - m_trisPos[index].z );
					float y = Mathf.Lerp( m_trisPos[index].y + mod.y, m_trisPos[index].y, z - m_trisPos[index].z);
					
					m_vertices[vertId+v] = new Vector3( x, y, z);
					
					// The target relaxes toward 0, so pressure must be reapplied to keep a dent.
					m_vertexTargetPos[vertId+v] = Mathf.Lerp( m_vertexTargetPos[vertId+v], 0, Time.deltaTime * springForce * iter );
					
				}
				
				
			}
			
			m_mesh.vertices = m_vertices;
		}
		
		public void AddPressure(Vector3 pos, float amount, float radius)
		{
			int origTri = GetTriAtPos(pos);
			
			if(origTri == -1)
			{
				return;
			}
			
			// Scans a 17×17 block of index offsets around the hit triangle, skipping indices
			// outside the array.
			for(int x = -8 ; x <= 8 ; x++)
			{
				for(int y = -8 ; y <= 8 ; y++)
				{
					int i = origTri+x+y*m_numTris;
					
					if(i < (m_numTris*m_numTris)*0.5f && i >= 0)
					{
						ApplyPressureToTri( i, pos, amount, radius );
					}
				}
			}
		}
		
		void ApplyPressureToTri(int index, Vector3 fromPos, float amount, float radius )
		{
			int vertId = index * 3;
			
			
			for(int v = 0 ; v < 3 ; v++)
			{
				Vector3 dist = m_vertices[vertId+v] - fromPos;
			
				
				dist.z = 0;
				
				// Squared XY distance over radius, capped at 10 and inverted, gives 10 at the
				// centre. With amount 0.002 that is 0.02. A target only rises, up to 0.5.
				float val = Vector3.SqrMagnitude(dist)/radius;
				
				val = Mathf.Min(val, 10);
				
				val = 10-val;
				
				val *= amount;
				
				m_vertexTargetPos[vertId+v] = Mathf.Max(m_vertexTargetPos[vertId+v], Mathf.Min(0.5f, val));
			}
			
		}
		
		
		int GetTriAtPos(Vector3 pos)
		{
			if(pos.x > m_scenearioSize.x * 0.5f || pos.x < -m_scenearioSize.x * 0.5f
			   || pos.y > m_scenearioSize.y * 0.5f || pos.y < -m_scenearioSize.y * 0.5f)
			{
				return -1;
			}
			
			// Inverts the centre formula from Init, so x counts half-cells and becomes the column
			// index.
			int x = Mathf.RoundToInt(2f * (m_numTris * 0.25f + (pos.x-m_trisHeight * 0.5f)/m_trisHeight));
			int y = Mathf.RoundToInt(m_numTris * 0.25f + (pos.y-m_trisHeight * 0.5f)/m_trisHeight);
			
			return x+y*m_numTris;
		}
		
		void InitMesh ()
		{
			// positions of the mesh 1
			float[]  type1PosX = new float[]{ -0.25f, 0.75f, -0.25f };
			float[]  type1PosY = new float[]{ 0.25f, 0.25f, -0.75f };
			
			// positions of the mesh 2
			float[]  type2PosX = new float[]{ -0.75f, 0.25f, 0.25f };
			float[]  type2PosY = new float[]{ -0.25f, 0.75f, -0.25f };
			
			// construct the triangles
			int[] triangles = new int[3*(m_numTris * m_numTris)/2];			
									
			Vector2[] uvs = new Vector2[3*(m_numTris * m_numTris)/2];
			
			
			for(int x = 0 ; x < m_numTris ; x++)
			{
				for(int y = 0 ; y < m_numTris/2 ; y++)
				{
					int index = x + y*m_numTris;
					int vertId = index*3;
					
					if( x % 2 == 0 )
					{
						for(int v = 0 ; v < 3 ; v++)
						{
							m_vertices[vertId+v] = m_trisPos[index] + new Vector3( type1PosX[v]*m_trisHeight, type1PosY[v]*m_trisHeight, 0);
						}
					}else{
						for(int v = 0 ; v < 3 ; v++)
						{
							m_vertices[vertId+v] = m_trisPos[index] + new Vector3( type2PosX[v]*m_trisHeight, type2PosY[v]*m_trisHeight, 0);
						}
					}
					
					// Indices are sequential because every triangle owns its three vertices, and
					// all triangles get the same UVs.
					triangles[vertId] = vertId;
					triangles[vertId+1] = vertId + 1;
					triangles[vertId+2] = vertId + 2;
					
					uvs[vertId] = new Vector2(0, 0);
					uvs[vertId+1] = new Vector2(0, 1);
					uvs[vertId+2] = new Vector2(1, 0);
					
				}
			}
			
			m_mesh.Clear();
			
			m_mesh.vertices = m_vertices;
	        m_mesh.triangles = triangles;
			m_mesh.uv = uvs;
			
			
			m_mesh.RecalculateBounds();
	        m_mesh.RecalculateNormals();
	        
			
			GetComponent<Renderer>().material.color = StyleManager.Get().GetBackgroundColour();
		}
		
		public void SetColor(Color color)
		{
			GetComponent<Renderer>().material.color = color;
			// Relies on Init having found c_backgroundFill.
			c_backgroundFill.SetColor(color);
		}
		
		public void Activate()
		{
			// Enabling the component as well as the renderer resumes the Update animation.
			enabled = true;
			GetComponent<Renderer>().enabled = true;
		}
		
		public void Deactivate()
		{
			enabled = false;
			GetComponent<Renderer>().enabled = false;
		}
		
		public Vector2 GetSize()
		{
			return m_scenearioSize;
		}
		
		void OnTriggerEnter(Collider col)
		{
			// Enemy-tagged colliders never press the background.
			if( col.CompareTag(Enemy.enemyTag))
			{
				return;
			}
			
			Rigidbody body = col.GetComponent<Rigidbody>();
			
			if(body != null)
			{
				// A body is tracked at most once while inside the trigger.
				if(!m_bodiesComputed.Contains(body))
				{
					m_bodiesComputed.Add(body);
				}
			}
		}
			
		void OnTriggerExit(Collider col)
		{
			if( col.CompareTag(Enemy.enemyTag))
			{
				return;
			}
			
			Rigidbody body = col.GetComponent<Rigidbody>();
			
			if(body != null)
			{
				m_bodiesComputed.Remove(body);
			}
			
		}
	}
}
