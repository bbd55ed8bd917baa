/*
 * Singleton MonoBehaviour that keeps registered TrailTails in one list per update rate, updates
 * them every frame, and pools mesh arrays by vertex count. Awake stores the instance and builds
 * the lists and pools, so TrailEnabled, TrailDisabled and RequestTemporaryArraysOfSize need Awake
 * to have run. When geometry shaders are available, mesh points are gathered every frame, even
 * while updates are paused.
 */
using UnityEngine;
using lemon;
using lemon.graphic;
using System.Collections.Generic;

namespace lemon
{
	public class TrailTailManager : MonoBehaviour 
	{
		public enum UpdateRate
		{
			High,
			Low,
			Count // Do not use directly
		}
		
		//--------------------------------------------------------------//
		// DECLARATIONS
		//--------------------------------------------------------------//
		//
		int m_maxArraySize = 2048;
		/// <summary>
		/// With a max of 2048 and a step of 2 there are 1024 pool entries, and entry i holds arrays
		/// for 2 * i vertices.
		/// </summary>
		int m_arraySizeStep = 2;
		
		List<TrailTail>[] m_activeTrails;

		bool m_isProcessing = true;

		//--------------------------------------------------------------//
		// STATISTICS STUFF
		//--------------------------------------------------------------//

		int[][] m_trailsSegmentCounter;
		
		List<Vector3[]> m_verticesSharedArrays;
		List<Vector3[]> m_normalsSharedArrays;
		List<Color[]> m_colorsSharedArrays;
		List<Vector2[]> m_uvsSharedArrays;
		List<int[]> m_trianglesSharedArrays;

		//--------------------------------------------------------------//
		// SINGLETON
		//--------------------------------------------------------------//
		
		static TrailTailManager ms_instance;
		
		public static TrailTailManager Get()
		{
			return ms_instance;
		}

		//--------------------------------------------------------------//
		// METHODS
		//--------------------------------------------------------------//
		//

		void Awake()
		{
			ms_instance = this;

			Init();
		}
		
		void Init()
		{
			// Activating and deactivating
			int numTrailRates = (int)UpdateRate.Count;
			m_activeTrails = new List<TrailTail>[numTrailRates];
			for (int i = 0; i < numTrailRates; ++i)
			{
				m_activeTrails[i] = new List<TrailTail>(128);
			}

			// Shared arrays
			int totalArraySizes = m_maxArraySize / m_arraySizeStep;
			m_verticesSharedArrays = new List<Vector3[]>(totalArraySizes);
			m_normalsSharedArrays = new List<Vector3[]>(totalArraySizes);
			m_colorsSharedArrays = new List<Color[]>(totalArraySizes);
			m_uvsSharedArrays = new List<Vector2[]>(totalArraySizes);
			m_trianglesSharedArrays = new List<int[]>(totalArraySizes);

			// Normals are filled with Vector3.forward once, here. They are handed out shared, so
			// callers receive them ready-made.
			Vector3 normalUp = Vector3.forward;
			for (int i = 0; i < totalArraySizes; ++i)
			{
				int arraySize = i * m_arraySizeStep;
				
				m_verticesSharedArrays.Add(new Vector3[arraySize]);
				m_colorsSharedArrays.Add(new Color[arraySize]);
				m_uvsSharedArrays.Add(new Vector2[arraySize]);
				int triangleSize = GetTriangleArraySize(arraySize);
				m_trianglesSharedArrays.Add(new int[triangleSize]);

				m_normalsSharedArrays.Add(new Vector3[arraySize]);
				for (int ii = 0; ii < arraySize; ++ii)
				{
					m_normalsSharedArrays[i][ii] = normalUp;
				}
			}

			//--------------------//
			// STATS

			m_trailsSegmentCounter = new int[12][];
			// The stats table has 12 geometry rows and 32 row-count columns, and UpdateRowsCount
			// fills it.
			for (int i = 0; i < m_trailsSegmentCounter.Length; ++i)
			{
				m_trailsSegmentCounter[i] = new int[32];
			}
		}

		//--------------------//

		int GetTriangleArraySize(int numVertices)
		{
			if (numVertices == 0) 
			{
				return 0;
			}

			// There are two vertices per row and two triangles per gap between rows. 10 vertices
			// make 5 rows, 4 gaps and 24 indices; 2 vertices give 0.
			int triangle = 6 * (numVertices / 2 - 1);
			return triangle;
		}

		//--------------------//
		
		public void TrailEnabled(TrailTail trailTail, UpdateRate updateRate)
		{
			// List.Add does not check for duplicates, so a trail registered twice is updated twice
			// until each copy is removed.
			m_activeTrails[(int)updateRate].Add(trailTail);
		}
		
		//--------------------//
		
		public void TrailDisabled(TrailTail trailTail, UpdateRate updateRate)
		{
			m_activeTrails[(int)updateRate].Remove(trailTail);
		}

		//--------------------//

		void Update() 
		{
			if (m_isProcessing)
			{
				//--------------------//
				// ALL high rate trails are processed at high rate

				List<TrailTail> highRateTrail = m_activeTrails[(int)UpdateRate.High];
				UpdateTrailList(highRateTrail, false);

				//--------------------//
				// Low rate trails

				List<TrailTail> lowRateList = m_activeTrails[(int)UpdateRate.Low];
				// If there are a lot of low update rate trails, then manage to decrease update rate
				bool useLightUpdates = lowRateList.Count > 30;
				// Above 30 low-rate trails, half of them get the light-update flag each frame.
				UpdateTrailList(lowRateList, useLightUpdates);
			}

			if (graphic.GeneratedGeometriesManager.geometryShadersAvailable)
			{
				ObtainMeshPoints(m_activeTrails[(int)UpdateRate.High]);
				ObtainMeshPoints(m_activeTrails[(int)UpdateRate.Low]);
			}

			// The pause is judged from this frame's timeScale. Updates stop from the next frame
			// on, and resume the frame after timeScale rises.
			m_isProcessing = Time.timeScale > 0.000001f;
		}

		//--------------------//

		void UpdateTrailList(List<TrailTail> list, bool useLightUpdates)
		{
			float dt = Time.deltaTime;
			
			// Update two half of meshes - this increases performance and we are still able to get smooth effect
			int startNum = Time.frameCount % 2;
			
			// startNum alternates between 0 and 1 by frame. On even frames, indices 0, 2 and 4 get
			// the caller's flag and 1 and 3 get a full update; on odd frames the roles swap. Every
			// trail is updated once per frame.
			int numTrailTails = list.Count;

			// First half
			for (int i = startNum; i < numTrailTails; i += 2)
			{
				list[i].DoUpdate(dt, useLightUpdates);
			}
			
			// Second half
			for (int i = 1 - startNum; i < numTrailTails; i += 2)
			{
				list[i].DoUpdate(dt, false);
			}
		}

		//--------------------//
		
		void ObtainMeshPoints(List<TrailTail> list)
		{
			int numTrailTails = list.Count;
			for (int i = 0; i < numTrailTails; ++i)
			{
				list[i].ObtainMeshPoints();
			}
		}

		//--------------------//

		void UpdateRowsCount(List<TrailTail> list)
		{
			int numTrailTails = list.Count;
			for (int i = 0; i < numTrailTails; ++i)
			{
				// geometryObject offset by 35 picks the stats row, and the processed row count
				// picks the column.
				int graphicsIx = (int)list[i].geometryObject - 35;

				m_trailsSegmentCounter[graphicsIx][list[i].m_processedRows.Count]++;
			}
		}

		//--------------------//
		
		void PrintRowsCountResults()
		{
		}

		//--------------------//
		
		public void RequestTemporaryArraysOfSize(int numVertices, out Vector3[] verticesArray, out Vector3[] normalsArray, out Vector2[] uvsArray, out Color[] colorsArray, out int[] trianglesArray)
		{
			// Two vertices per row
			int numSegments = numVertices / 2;

			// Pool entries are indexed by row count. 10 vertices pick entry 5, whose arrays hold
			// 10 vertices and 24 indices. 2048 or more vertices get freshly allocated arrays.
			if (numSegments >= m_verticesSharedArrays.Count)
			{
				// Return new arrays
				verticesArray = new Vector3[numVertices];
				normalsArray = new Vector3[numVertices];
				uvsArray = new Vector2[numVertices];
				colorsArray = new Color[numVertices];
				trianglesArray = new int[GetTriangleArraySize(numVertices)];
				
				return;
			}

			// These are the pool's own arrays, shared by every request of the same size. Data left
			// by an earlier caller is still there and must be overwritten, and the next request of
			// that size gets the same arrays.
			verticesArray = m_verticesSharedArrays[numSegments];
			normalsArray = m_normalsSharedArrays[numSegments];
			uvsArray = m_uvsSharedArrays[numSegments];
			colorsArray = m_colorsSharedArrays[numSegments];
			
			trianglesArray = m_trianglesSharedArrays[numSegments];
		}
	}
}
