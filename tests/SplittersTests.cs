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
			Application.persistentDataPath = HostRun.NewSaveDir();
			Host.Scene.Build("GameWaves");
			EngineLoop.Step(Host.Program.frameTime);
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

	}
}
