/*
 * A pop-up text message that waits for a gamepad. In its default Custom mode it gives the base
 * class GamePad.IsAnyGamePadConnected as the condition, and after the intro it shows a pulsing
 * connect prompt. A mode wrapper inside messageIn picks what plays after the intro, either the
 * prompt or a timer bar. SetWaitForControllerMode and SetTimerMode swap the wrapper's content
 * together with the base mode. The gamepad icon rises and fades in after the background and fades
 * out with the title, and OnActive resets icon alpha and bar size before the base recolouring.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System;

namespace flatHeroes
{
		public class PopUpMessageConnectGamepad : PopUpMessageText
		{
				public static PopUpMessageConnectGamepad GenerateGameObject()
				{
						GameObject messageGameObject = new GameObject ();
						PopUpMessageConnectGamepad messageComponent = messageGameObject.AddComponent<PopUpMessageConnectGamepad> ();
						messageComponent.Init ();
						return messageComponent;
				}


				GameObject m_gamepadIcon;
				TextObject m_connectGamepad;

				BoolDelegate m_connected;

				WrapAction 		m_modeActions;
				ActionParallelList 	m_showConnectMessage;
				ActionParallelList	m_showTimerBar;

				GameObject 	m_bar;


				public override void Init()
				{
						// The delegate built from GamePad.IsAnyGamePadConnected is handed to the
						// base for its Custom mode.
						base.Init (Mode.Custom, new BoolDelegate(GamePad.IsAnyGamePadConnected));

						name = "ConnectGamepad message";
						title.textMesh.anchor = TextAnchor.MiddleLeft;
						title.text = "Gamepad is your friend!";
						title.transform.localPosition = new Vector3 (-0.373f, 0.1f, -0.01f);
						title.GenerateFadeMovementShow(0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);

						textBody.text = "In order to offer the best experience possible\nthis game can only be played with a gamepad\nas it was designed";
						textBody.transform.localPosition = new Vector3 (0.1173f, -0.0015f, -0.01f);
						textBody.transform.localScale = Vector3.one * 0.0032f;

						textBody.GenerateFadeMovementShow(0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);


						// The icon starts 0.01 below its rest spot; the in tween lifts it by that
						// offset and the out tween lowers it again.
						Vector3 iconOffset = Vector3.down * 0.01f; 
						GameObject gamepadIconPrefab = Resources.Load("gamepadIcon",typeof(GameObject)) as GameObject;
						m_gamepadIcon = UnityEngine.Object.Instantiate<GameObject>(gamepadIconPrefab);
						m_gamepadIcon.transform.parent = transform;
						m_gamepadIcon.transform.localPosition = new Vector3 (-0.299f, -0.010f, -0.001f) + iconOffset;
						m_gamepadIcon.transform.localScale = new Vector3 (0.17f, 0.17f, 1);

						Material material =  m_gamepadIcon.GetComponent<Renderer>().material;


						ActionParallelList gamepadIconInAction = new ActionParallelList ();

						gamepadIconInAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, -iconOffset, 0.6f, Ease.OutQuad));
						gamepadIconInAction.Add (new ColorAlphaMaterialInterpolation (material, 1, 0.6f, Ease.OutQuad));
						// Starts at 0.7 * 1.3 = 0.91 s with the default messageInTime, after the
						// background has finished.
						messageIn.AddWithDelay (gamepadIconInAction, messageInTime * 1.3f);

						ActionParallelList gamepadIconOutAction = new ActionParallelList ();
						gamepadIconOutAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, iconOffset, 0.2f, Ease.OutQuad));
						gamepadIconOutAction.Add (new ColorAlphaMaterialInterpolation (material, 0, 0.2f, Ease.OutQuad));
						messageOut.Add (gamepadIconOutAction);


						m_showConnectMessage = new ActionParallelList ();

						m_connectGamepad = TextObject.GenerateObject (FontType.CorbertRegular);
						m_connectGamepad.name = "Connect Gamepad";
						m_connectGamepad.SetOpaqueColor (StyleManager.currentPalette.special);
						m_connectGamepad.textMesh.text = "- connect a gamepad -";
						m_connectGamepad.textMesh.anchor = TextAnchor.MiddleCenter;
						m_connectGamepad.transform.localScale = Vector3.one * 0.002f;
						m_connectGamepad.transform.parent = transform;
						m_connectGamepad.transform.localPosition = new Vector3 (0, -0.102f, -0.01f);
						m_connectGamepad.GenerateFadeShow (0.2f, 0.2f, Ease.OutQuad, Ease.OutQuad);

						// The prompt fades in 0.7 * 1.8 = 1.26 s after the intro starts, with the
						// default messageInTime.
						m_showConnectMessage.AddWithDelay (m_connectGamepad.Show (), messageInTime * 1.8f);
						
						ActionList connectGamepadAnimation = new ActionList();
						connectGamepadAnimation.name = "connectGamepadAnimation";
						// Looping pulse that takes alpha down to 0.4 over 1.6 s, then back to 1.0
						// over 1.0 s, and repeats.
						connectGamepadAnimation.SetLooped(true);
						connectGamepadAnimation.Add(new LemonObject.ColorAlphaObjectInterpolation(m_connectGamepad,  0.4f, 1.6f, Ease.OutQuad));
						connectGamepadAnimation.Add(new LemonObject.ColorAlphaObjectInterpolation(m_connectGamepad, 1.0f, 1.0f,  Ease.Explosion));
				
						// Launched through ExecuteAction at 0.7 * 2.1 = 1.47 s, after the prompt's
						// 0.2 s fade-in has ended.
						m_showConnectMessage.AddWithDelay(new ExecuteAction(connectGamepadAnimation), messageInTime * 2.1f);
				
						// The loop never ends on its own, so the outro stops it explicitly before
						// hiding the prompt.
						messageOut.Add(new StopAction(connectGamepadAnimation));
						messageOut.Add(m_connectGamepad.Hide());



						m_bar = GameObject.CreatePrimitive (PrimitiveType.Quad);
						Destroy (m_bar.GetComponent<Collider> ());
						m_bar.transform.parent = transform;
						m_bar.transform.localScale = new Vector3 (0, 0, 1);
						m_bar.transform.localPosition = new Vector3 (0, -0.13f, -0.01f);
						// Each instance gets its own material built from the diffuse shader.
						m_bar.GetComponent<Renderer>().material = new Material(ShaderUtils.diffuse) ;

						m_showTimerBar = new ActionParallelList ();
						m_showTimerBar.AddWithDelay (new ScaleYInterpolation (m_bar.transform, 0.002f, 0.002f, Ease.OutQuad), messageInTime * 1.8f);
						// Timer bar list: height set at 1.26 s, X tween launched at 1.47 s. It
						// only plays once SetTimerMode puts it in the wrapper.
						m_showTimerBar.AddWithDelay (new ExecuteAction (new ScaleXInterpolation (m_bar.transform, 0, 4, Ease.Linear)), messageInTime * 2.1f);			

						m_modeActions = new WrapAction ();
						m_modeActions.action = m_showConnectMessage;
						messageIn.Add (m_modeActions);
				}

				public void SetWaitForControllerMode()
				{
						// The wrapper sits inside messageIn, so calling this before a show changes
						// what plays after the intro.
						m_modeActions.action = m_showConnectMessage;
						SetMode (Mode.Custom);
				}

				public void SetTimerMode()
				{
						// waitTime is set before SetMode so the WaitTime mode runs with 4 seconds.
						waitTime = 4.0f;
						m_modeActions.action = m_showTimerBar;
						SetMode(Mode.WaitTime);
				}

				public override void OnActive ()
				{
						Color color = StyleManager.currentPalette.special;
						color = new Color (color.r, color.g, color.b, 0);

						m_bar.GetComponent<Renderer> ().material.color = StyleManager.currentPalette.special;
						// The bar is reset to width 0.2 and zero height, and the timer bar tweens
						// later set its height.
						m_bar.transform.localScale = new Vector3 (0.2f, 0, 1);

						m_gamepadIcon.GetComponent<Renderer>().material.color = color;

						base.OnActive ();
				}
		}
}
