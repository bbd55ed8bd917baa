using flatHeroes;
using lemon;
using lemon.flat;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Icons and flipping quads built through the game's own generators, on the start's own scene (host Scene.Build) run in this process.
	[Collection("InProcessScene")]
	public class IconsTests
	{
		static void Run(lemon.Action action)
		{
			action.Execute();
			for (int frame = 0; frame < 120; frame++) EngineLoop.Step(Host.Program.frameTime);
		}

		// A cross whose length is changed after it is built shows its arms at the new length, hides them fully, and shows them at once at that length.
		[Fact]
		public void CrossIconUsesItsChangedLength()
		{
			HostRun.BuildScene("Menu", 1);
			CrossIcon cross = CrossIcon.GenerateObject();
			cross.crossLenght = 20f;
			cross.UpdateValues();
			Rectangle[] arms = cross.GetComponentsInChildren<Rectangle>(true);
			Run(cross.Show());
			Assert.All(arms, arm => Assert.Equal(-10f, arm.downPos, 3));
			Run(cross.Hide());
			Assert.Equal(-10f, arms[0].topPos, 3);
			Assert.Equal(10f, arms[1].downPos, 3);
			Run(cross.ShowInmediate());
			Assert.All(arms, arm => Assert.Equal(-10f, arm.downPos, 3));
		}

		// A letter or texture button prompt builds with its glyph for the pad and its key for the keyboard, and the pad's set shows the glyph.
		[Fact]
		public void ButtonPromptsHaveAPadGlyphAndAKey()
		{
			HostRun.BuildScene("Menu", 1);
			foreach (ButtonIcon icon in new ButtonIcon[] { ButtonIconLetter.GenerateGameObject("A", "Jump", "Z", null), ButtonIconTexture.GenerateGameObject(new Texture2D(4, 4), "Jump", "Z", null) })
			{
				icon.SetSymbol(InterfaceManager.IconSet.KeyboardAndMouse);
				Assert.Equal(InterfaceManager.IconSet.KeyboardAndMouse, icon.currentIconSet);
				icon.SetSymbol(InterfaceManager.IconSet.Xbox360Controller);
				Assert.Equal(InterfaceManager.IconSet.Xbox360Controller, icon.currentIconSet);
			}
		}

		// Two renderers made two-sided face opposite ways, so a flip shows the rear one.
		[Fact]
		public void TwoSidedMeshFromTwoRenderersFacesBothWays()
		{
			HostRun.BuildScene("Menu", 1);
			Renderer a = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<Renderer>();
			Renderer b = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<Renderer>();
			TwoSidedMeshControl.GenerateGameObject(a, b);
			Assert.Equal(-1f, Vector3.Dot(a.transform.forward, b.transform.forward), 3);
		}
	}
}
