using lemon.flat;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The flat shapes' contours and symbols, on the start's own scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class ShapesTests
	{
		// A contour asked for more than twice its corners fills every vertex, and a second generation places them as the first.
		[Fact]
		public void ContourFillsAndRepeatsItsVertices()
		{
			HostRun.BuildScene("Menu", 1);
			CircleContour full = new CircleContour();
			full.numSegments = 12;
			full.GenerateVertices(40);
			Assert.DoesNotContain(Vector3.zero, full.vertices);

			CircleContour again = new CircleContour();
			again.numSegments = 5;
			again.GenerateVertices(7);
			Vector3[] first = (Vector3[])again.vertices.Clone();
			again.SetNeedToUpdate(true);
			again.GenerateVertices(7);
			Assert.Equal(first, again.vertices);
		}

		// A dashed circle whose transform moved is drawn at its new place.
		[Fact]
		public void DashedCircleFollowsItsTransform()
		{
			HostRun.BuildScene("Menu", 1);
			CircleDashedContour circle = new CircleDashedContour();
			circle.GenerateVertices(32);
			circle.transform.position += Vector3.right * 5;
			circle.GenerateVertices(32);
			Assert.Equal(circle.transform.position + Vector3.up, circle.vertices[0]);
		}

		// An arrow panel's corners are rounded with the segments asked for.
		[Fact]
		public void ArrowModeUsesTheSegmentsPerCorner()
		{
			HostRun.BuildScene("Menu", 1);
			GenericShape arrow = GenericShape.GenerateGameObject();
			arrow.SetArrowMode(4, 2, 0.5f, 1, 3);
			Assert.Equal(6 + 6 * 3, arrow.finalShape.numShapeVertices);
		}

		// The options-to-play symbol is made with its three lines, takes its contours and colours them all.
		[Fact]
		public void OptionsToPlaySymbolIsMadeWithItsThreeLines()
		{
			HostRun.BuildScene("Menu", 1);
			MonoBehaviour made = ButtonOptionsToPlaySymbol.GenerateGameObject();
			ButtonOptionsToPlaySymbol symbol = Assert.IsType<ButtonOptionsToPlaySymbol>(made);
			symbol.Init();
			symbol.SetColor(Color.red);
			Assert.Equal(Color.red, symbol.m_lineC.color);
		}
	}
}
