using flatHeroes;
using lemon;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The pieces that enemies break into, split by the game's own splitters on the start's scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class SplittersTests
	{
		// The pieces a swapper and the dash-knot boss's head break into list their vertices clockwise round the piece's centre, the
		// order that each piece's fan of triangles is built from.
		[Fact]
		public void VoronoiPiecesGoRoundClockwise()
		{
			HostRun.BuildScene("GameWaves", 1);
			Random.InitState(7); // the sites that the splits are made from
			Enemy.GetInstanceFromPool(Enemy.Type.Swapper);
			Enemy.GetInstanceFromPool(Enemy.Type.DashKnotBoss);
			foreach (VoronoiSplitter splitter in Object.FindObjectsOfType<VoronoiSplitter>())
				for (int p = 0; p < splitter.numPieces; p++)
				{
					Vector3[] v = splitter.pieces[p].GetComponent<MeshFilter>().mesh.vertices;
					for (int i = 0; i < v.Length; i++)
						Assert.True(MathUtils.AngleSigned(v[i], v[(i + 1) % v.Length], Vector3.forward) <= 0.01f, splitter.name + " piece " + p);
				}
		}

		// The pieces a shotgun mine breaks into are drawn turned from upright by opposite angles where they mirror each other left to right,
		// and by half a turn apart where they face each other across its centre.
		[Fact]
		public void TrianglePiecesTurnAsTheirApexesPoint()
		{
			HostRun.BuildScene("GameWaves", 1);
			TriangleSplitter splitter = Enemy.GetInstanceFromPool(Enemy.Type.ShotgunMine).GetComponentInChildren<TriangleSplitter>();
			int pairs = 0;
			foreach (TriangleSplitter.TriangleGeometryHandlerStruct a in splitter.m_triangleIsoscelesHandlers)
				foreach (TriangleSplitter.TriangleGeometryHandlerStruct b in splitter.m_triangleIsoscelesHandlers)
				{
					Vector3 p = a.transform.localPosition, q = b.transform.localPosition;
					bool mirror = p.x > 0.01f && (new Vector3(-p.x, p.y, p.z) - q).sqrMagnitude < 1e-6f;
					bool across = p.x > 0.01f && (new Vector3(-p.x, -p.y, p.z) - q).sqrMagnitude < 1e-6f;
					if (mirror) Assert.Equal(0f, Mathf.Sin((a.rotationOffset + b.rotationOffset) * 0.5f), 3);
					if (across) Assert.Equal(0f, Mathf.Cos((a.rotationOffset - b.rotationOffset) * 0.5f), 3);
					if (mirror || across) pairs++;
				}
			Assert.True(pairs > 0);
		}
	}
}
