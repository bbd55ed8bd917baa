/*
 * A pop-up text message in accept mode, with a localized title, a word-wrapped body and a gamepad
 * icon that rises and fades in after the background. Init extends the base intro and outro lists.
 * The icon joins messageIn with a delay and messageOut with a short fade, and a wrapper is
 * appended to messageIn. Accepting adds one to a saved counter before the base handling. OnActive
 * makes the icon transparent and flattens the bar before the base recolouring.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System;

namespace flatHeroes
{
		public class PopUpMessageBetterWithGamepad : PopUpMessageText
		{
				public static PopUpMessageBetterWithGamepad GenerateGameObject()
				{
						GameObject messageGameObject = new GameObject ();
						PopUpMessageBetterWithGamepad messageComponent = messageGameObject.AddComponent<PopUpMessageBetterWithGamepad> ();
						messageComponent.Init ();
						return messageComponent;
				}


				GameObject m_gamepadIcon;

				WrapAction 		m_modeActions;
				ActionParallelList 	m_showConnectMessage;
				ActionParallelList	m_showTimerBar;

				GameObject 	m_bar;


				public override void Init()
				{
						base.Init (Mode.Accept, null);

						name = "ConnectGamepad message";
						title.textMesh.anchor = TextAnchor.MiddleLeft;

						title.text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.PlayWithGamepadTitle).stringText;
						title.transform.localPosition = new Vector3 (-0.373f, 0.1f, -0.01f);
						title.GenerateFadeMovementShow(0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);

						textBody.text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.PlayWithGamepadMessage).stringText;
						textBody.transform.localPosition = new Vector3 (0.1173f, -0.0015f, -0.01f);
						textBody.transform.localScale = Vector3.one * 0.0032f;
						int bodyLines;
						// Wraps the body to a width of 0.3 on its text mesh.
						StringUtils.WordWrapTextMesh (textBody.c_textMesh, textBody.text, 0.3f, false, out bodyLines);


						textBody.GenerateFadeMovementShow(0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);





						// The icon starts 0.01 below its rest position. The in tween moves it up
						// by that offset and the out tween moves it back down.
						Vector3 iconOffset = Vector3.down * 0.01f; 
						GameObject gamepadIconPrefab = Resources.Load("gamepadIcon",typeof(GameObject)) as GameObject;
						m_gamepadIcon = UnityEngine.Object.Instantiate<GameObject>(gamepadIconPrefab);
						m_gamepadIcon.transform.parent = transform;
						m_gamepadIcon.transform.localPosition = new Vector3 (-0.299f, -0.010f, -0.001f) + iconOffset;
						m_gamepadIcon.transform.localScale = new Vector3 (0.17f, 0.17f, 1);

				
						Material material =  m_gamepadIcon.GetComponent<Renderer>().material;
						m_gamepadIcon.GetComponent<Renderer> ().sortingOrder = 4;
						// Every child renderer also gets order 4, so all parts of the icon draw
						// above the background quad at 3.
						Renderer[] gamepadIconRenderers = m_gamepadIcon.GetComponentsInChildren<Renderer> ();
						for (int i = 0; i < gamepadIconRenderers.Length; i++)
						{
								gamepadIconRenderers [i].sortingOrder = 4;
						}


						ActionParallelList gamepadIconInAction = new ActionParallelList ();

						gamepadIconInAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, -iconOffset, 0.6f, Ease.OutQuad));
						gamepadIconInAction.Add (new ColorAlphaMaterialInterpolation (material, 1, 0.6f, Ease.OutQuad));
						// The delay is messageInTime * 1.3 = 0.91 s with the default 0.7, so the
						// icon arrives after the background settles, then fades to full alpha over
						// 0.6 s.
						messageIn.AddWithDelay (gamepadIconInAction, messageInTime * 1.3f);

						ActionParallelList gamepadIconOutAction = new ActionParallelList ();
						gamepadIconOutAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, iconOffset, 0.2f, Ease.OutQuad));
						gamepadIconOutAction.Add (new ColorAlphaMaterialInterpolation (material, 0, 0.2f, Ease.OutQuad));
						// The icon's outro takes 0.2 s, the same as the title's hide.
						messageOut.Add (gamepadIconOutAction);
			
			
						m_showConnectMessage = new ActionParallelList ();
			
						m_bar = GameObject.CreatePrimitive (PrimitiveType.Quad);
						Destroy (m_bar.GetComponent<Collider> ());
						m_bar.transform.parent = transform;
						m_bar.transform.localScale = new Vector3 (0, 0, 1);
						m_bar.transform.localPosition = new Vector3 (0, -0.13f, -0.01f);
						m_bar.GetComponent<Renderer>().material.shader = ShaderUtils.diffuse;
			
						m_showTimerBar = new ActionParallelList ();
						// Delays are 0.7 * 1.8 = 1.26 s and 0.7 * 2.1 = 1.47 s with the default
						// messageInTime.
						m_showTimerBar.AddWithDelay (new ScaleYInterpolation (m_bar.transform, 0.002f, 0.002f, Ease.OutQuad), messageInTime * 1.8f);
						m_showTimerBar.AddWithDelay (new ExecuteAction (new ScaleXInterpolation (m_bar.transform, 0, 4, Ease.Linear)), messageInTime * 2.1f);			

						// Wrapper appended to messageIn so the content it plays after the intro
						// can be replaced without rebuilding the intro list; here it holds an
						// empty parallel list.
						m_modeActions = new WrapAction ();
						m_modeActions.action = m_showConnectMessage;
						messageIn.Add (m_modeActions);
				}

				protected override void OnAccept ()
				{
						// Reads the count with default 0 and stores it plus one, so the first
						// accept stores 1.
						int beenPressed = SaveGameManager.Get().GetGeneralStat( SaveGameManager.StatsGame.NumTimesAcceptedKeyboardMessage, 0 );
						SaveGameManager.Get().SetGeneralStat( SaveGameManager.StatsGame.NumTimesAcceptedKeyboardMessage, ++beenPressed );
						base.OnAccept ();
				}

				public override void OnActive ()
				{
						Color color = StyleManager.currentPalette.special;
						// Alpha 0 makes the icon's fade-in start from invisible each time the
						// message becomes active.
						color = new Color (color.r, color.g, color.b, 0);

						m_bar.GetComponent<Renderer> ().material.color = StyleManager.currentPalette.special;
						// The bar is reset to width 0.2 with zero height.
						m_bar.transform.localScale = new Vector3 (0.2f, 0, 1);

						m_gamepadIcon.GetComponent<Renderer>().material.color = color;

						base.OnActive ();
				}
		}
}
