using lemon;
using lemon.graphic;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartPadTests
	{
		// The start with gamepads plugged in: the title waits; A (Select) on a pad opens the main menu, and the pad moves through it.
		// The title also builds the connect-gamepad pop-up, whose hide is the inverse of its show.
		[Theory]
		[InlineData("10:pad1:A 13:pad1:Right", 1)]
		public void PadOpensTheMainMenuFromTheTitle(string keys, int pads)
		{
			string output = HostRun.Run(15, keys, pads);
			Assert.DoesNotMatch(@"t=[1-9]\.0 .* menu=[^-\s]", output);
			Assert.Matches(@"t=12\.0 game=Menu .* menu=Campaign/", output);
			Assert.Matches(@"t=14\.0 game=Menu .* menu=(?!Campaign/)[^-\s]", output);
			Assert.DoesNotContain("not invertible", output);
		}

		[Fact]
		public void GamePadModelsAreToldByName()
		{
			Assert.Equal(GamePad.Model.DualShock4, GamePad.DetermineGamePadModel("Sony DualShock 4"));
			Assert.Equal(GamePad.Model.DualShock3, GamePad.DetermineGamePadModel("Sony PLAYSTATION(R)3 Controller"));
			Assert.Equal(GamePad.Model.Xbox360Wired, GamePad.DetermineGamePadModel("Microsoft Xbox 360 XInput Controller"));
			Assert.Equal(GamePad.Model.Xbox360Wireless, GamePad.DetermineGamePadModel("XInput Gamepad 1"));
			Assert.Equal(GamePad.Model.SwitchJoyconR, GamePad.DetermineGamePadModel("Nintendo Joy-Con (R)"));
			Assert.Equal(GamePad.Model.Generic, GamePad.DetermineGamePadModel("Logitech Dual Action"));
		}

		[Fact]
		public void GeometryShadersNeedShaderLevel40()
		{
			int level = SystemInfo.graphicsShaderLevel;
			bool available = GeneratedGeometriesManager.geometryShadersAvailable;
			try
			{
				SystemInfo.graphicsShaderLevel = 35;
				GeneratedGeometriesManager.DetermineGeometryShaderCapabilities();
				Assert.False(GeneratedGeometriesManager.geometryShadersAvailable);
				SystemInfo.graphicsShaderLevel = SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX ? 45 : 40;
				GeneratedGeometriesManager.DetermineGeometryShaderCapabilities();
				Assert.True(GeneratedGeometriesManager.geometryShadersAvailable);
			}
			finally
			{
				SystemInfo.graphicsShaderLevel = level;
				GeneratedGeometriesManager.geometryShadersAvailable = available;
			}
		}

		// The inverse of a parallel list (the pop-up's hide) runs at the list's time mode and factor, and the list keeps its own.
		[Fact]
		public void ParallelListInverseKeepsTheTimeModeAndFactor()
		{
			ActionParallelList show = new ActionParallelList();
			show.timeMode = TimeMode.Real;
			show.timeFactor = 2f;
			lemon.Action hide = show.GenerateInverse();
			Assert.Equal(TimeMode.Real, hide.timeMode);
			Assert.Equal(2f, hide.timeFactor);
			Assert.Equal(TimeMode.Real, show.timeMode);
			Assert.Equal(2f, show.timeFactor);
		}
	}

	// A pad plugged in this process, beside the in-process scenes.
	[Collection("InProcessScene")]
	public class PadVibrationTests
	{
		// Switching vibration off (the options' toggle) while a pad rumbles stops its motors.
		[Fact]
		public void SwitchingVibrationOffStopsARumblingPad()
		{
			GamePad.Init();
			Rewired.Joystick pad = Rewired.ReInput.PlugVirtualJoystick();
			try
			{
				GamePad.Vibrate(0, VibrateRotor.Strong, 1f);
				Assert.True(pad.vibrationLeftMotor > 0f);
				GamePad.AllowVibrate(false);
				Assert.Equal(0f, pad.vibrationLeftMotor);
			}
			finally
			{
				GamePad.AllowVibrate(true);
				Rewired.ReInput.UnplugVirtualJoystick(pad);
			}
		}

		// Six joysticks plugged in at once: the sixth, past the player slots, connects and unplugs without an exception.
		[Fact]
		public void ASixthJoystickConnectsAndUnplugs()
		{
			GamePad.Init();
			int connected = GamePad.numGamepadsConnected;
			var pads = new System.Collections.Generic.List<Rewired.Joystick>();
			try
			{
				for (int i = 0; i < 6; i++) pads.Add(Rewired.ReInput.PlugVirtualJoystick());
			}
			finally
			{
				foreach (Rewired.Joystick pad in pads) Rewired.ReInput.UnplugVirtualJoystick(pad);
			}
			Assert.Equal(connected, GamePad.numGamepadsConnected);
		}

		// The all-pads HD rumble moves its curves by one frame's time each frame.
		[Fact]
		public void AllPadsHDRumbleStepsItsCurvesOncePerFrame()
		{
			HostRun.BuildScene("Menu", 3);
			VibrateHDAllGamePads rumble = new VibrateHDAllGamePads(VibrateDeviceHD.All, new FloatInterpolation(0f, 1f, 1f, Ease.Linear),
				new FloatInterpolation(160f, 200f, 1f, Ease.Linear), new FloatInterpolation(0f, 1f, 1f, Ease.Linear), new FloatInterpolation(300f, 500f, 1f, Ease.Linear));
			rumble.Start();
			rumble.Update();
			Assert.Equal(TimeManager.Get().GetDeltaTime(TimeMode.Real), ((GamePadVibrateHDAction)rumble.Get(0)).m_lowAmplitude.accumTime, 4);
		}
	}
}
