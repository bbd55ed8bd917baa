/*
 * A taller pop-up text message announcing an update. Its body gets a version string and a feature
 * list, a tool icon rises and fades in beside it, and the accept button sits at the lower right.
 * Accepting stores the current build's version number as the last version seen, except when
 * TimeManager.IsAprilsFoolDay returns true. The nested ShowUpdateMessage is a wrapper action that,
 * when constructed, either builds a new message and wraps its show action or wraps
 * lemon.Action.dummy, so callers can place it in an action list either way.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System;

namespace flatHeroes
{
		public class PopUpMessageNewVersion : PopUpMessageText
		{
				public static PopUpMessageNewVersion GenerateGameObject()
				{
						GameObject messageGameObject = new GameObject ();
						PopUpMessageNewVersion messageComponent = messageGameObject.AddComponent<PopUpMessageNewVersion> ();
						// Set before Init so the background height uses it: 1.59 / (159/59) =
						// 0.59, against 0.32 with the default ratio.
						messageComponent.sizeRatio = (float)159/(float)59;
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

						name = "Update Version Message";
						title.textMesh.anchor = TextAnchor.MiddleLeft;

						title.text = "Flat Heroes has been updated!";
						// The title is raised to 0.243 to sit at the top of the taller background.
						title.transform.localPosition = new Vector3 (-0.373f, 0.243f, -0.01f);
						title.GenerateFadeMovementShow(0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);


						string features = 
								"- New survival mode!\n" +
								"- Twitch and Twitter integration\n" +
								"- Leaderboards!";

						// Used only in the body text; the stored version comes from VersionLabel.
						string version = "0.551";



						textBody.text = 
				 		"Thanks for playing Flat Heroes!\n" +
						"This game is in Early Access so please be aware \n" +
						"that things may change in the future, we're \n" +
						"trying to create the best possible experience \n" +
						"and we would love your help!\n" +
						"\n" +
						"Join us on the Steam Discussions, Twitter \n" +
						"or Facebook and let us know your thoughts and feedback!\n" +
						"\n" +
						"Current version is " + version + ", and here's a summary of\n" +
						"the latest changes, based on the community's feedback:\n";

						// The features go last, right after the line that introduces them.
						textBody.text += features;

						textBody.transform.localPosition = new Vector3 (0.061f, -0.024f, -0.01f);
						textBody.transform.localScale = Vector3.one * 0.0032f;


						textBody.GenerateFadeMovementShow(0.3f, 0.3f, Ease.OutSin, Ease.OutSin, Vector3.down * 0.015f);

						Vector3 iconOffset = Vector3.down * 0.01f; 
						GameObject gamepadIconPrefab = Resources.Load("toolIcon",typeof(GameObject)) as GameObject;
						m_gamepadIcon = UnityEngine.Object.Instantiate<GameObject>(gamepadIconPrefab);
						m_gamepadIcon.transform.parent = transform;
						m_gamepadIcon.transform.localPosition = new Vector3 (-0.432f, -0.01f, -0.001f) + iconOffset;
						// Negative X scale mirrors the icon horizontally.
						m_gamepadIcon.transform.localScale = new Vector3 (-0.15f, 0.15f, 1);

						
						Material material =  m_gamepadIcon.GetComponent<Renderer>().material;
						m_gamepadIcon.GetComponent<Renderer> ().sortingOrder = 4;


						ActionParallelList gamepadIconInAction = new ActionParallelList ();

						gamepadIconInAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, -iconOffset, 0.6f, Ease.OutQuad));
						gamepadIconInAction.Add (new ColorAlphaMaterialInterpolation (material, 1, 0.6f, Ease.OutQuad));
						// Starts at 0.7 * 1.3 = 0.91 s with the default messageInTime, once the
						// background has grown.
						messageIn.AddWithDelay (gamepadIconInAction, messageInTime * 1.3f);

						ActionParallelList gamepadIconOutAction = new ActionParallelList ();
						gamepadIconOutAction.Add (new PositionInterpolationRelative (m_gamepadIcon.transform, iconOffset, 0.2f, Ease.OutQuad));
						gamepadIconOutAction.Add (new ColorAlphaMaterialInterpolation (material, 0, 0.2f, Ease.OutQuad));
						// Fades the icon out and lowers it by the same 0.01 in 0.2 s, alongside
						// the title's hide.
						messageOut.Add (gamepadIconOutAction);


						m_showConnectMessage = new ActionParallelList ();

						m_bar = GameObject.CreatePrimitive (PrimitiveType.Quad);
						m_bar.transform.parent = transform;
						m_bar.transform.localScale = new Vector3 (0, 0, 1);
						m_bar.transform.localPosition = new Vector3 (0, -0.13f, -0.01f);
						m_bar.GetComponent<Renderer>().material.shader = ShaderUtils.diffuse;

						m_showTimerBar = new ActionParallelList ();
						m_showTimerBar.AddWithDelay (new ScaleYInterpolation (m_bar.transform, 0.002f, 0.002f, Ease.OutQuad), messageInTime * 1.8f);
						m_showTimerBar.AddWithDelay (new ExecuteAction (new ScaleXInterpolation (m_bar.transform, 0, 4, Ease.Linear)), messageInTime * 2.1f);			

						m_modeActions = new WrapAction ();
						// Wrapper appended to messageIn for content after the intro; here it holds
						// an empty list.
						m_modeActions.action = m_showConnectMessage;
						messageIn.Add (m_modeActions);
				}

				protected override void OnAccept ()
				{
						// On that day the acceptance is not stored, so the saved version stays as
						// it was.
						if ( !TimeManager.IsAprilsFoolDay() )
						{
								SaveGameManager.Get().SetGeneralStat( SaveGameManager.StatsGame.AceptedNewVersionInfo, VersionLabel.Get().versionInt );
						}
						base.OnAccept ();
				}

				protected override void InitButtons()
				{
						base.InitButtons();
						// Runs after the base placement and only moves the accept button to the
						// lower-right corner of the taller background.
						acceptButton.transform.localPosition = new Vector3 (0.359f, -0.231f, -0.01f);
				}

				public override void OnActive ()
				{
						Color color = StyleManager.currentPalette.special;
						// Alpha 0 makes the tool icon's fade-in start from invisible on each
						// activation.
						color = new Color (color.r, color.g, color.b, 0);

						m_bar.GetComponent<Renderer> ().material.color = StyleManager.currentPalette.special;
						m_bar.transform.localScale = new Vector3 (0.2f, 0, 1);

						m_gamepadIcon.GetComponent<Renderer>().material.color = color;

						base.OnActive ();
				}

				/// <summary>
				/// The choice is made once, in the constructor: saved state and system language are
				/// read there, not when the action runs.
				/// </summary>
				public class ShowUpdateMessage : WrapAction
				{
						public ShowUpdateMessage()
						{
								// Compares the build's version with the last accepted one, stored
								// by OnAccept; with no saved stat the default 0 is used.
								bool showUpdateMessage = VersionLabel.Get().versionInt > SaveGameManager.Get().GetGeneralStat( SaveGameManager.StatsGame.AceptedNewVersionInfo, 0 );

								if (TimeManager.IsAprilsFoolDay())
								{
										showUpdateMessage = true;
								}

								showUpdateMessage = false;

								SystemLanguage currentLanguage = Application.systemLanguage;

								// Russian and Arabic system languages rule the message out.
								showUpdateMessage &= currentLanguage != SystemLanguage.Russian;
								showUpdateMessage &= currentLanguage != SystemLanguage.Arabic;

								// A new message object is made for the wrapped show; otherwise the
								// wrapper holds lemon.Action.dummy instead of a show.
								if ( showUpdateMessage )
								{
										PopUpMessageNewVersion message = PopUpMessageNewVersion.GenerateGameObject();
										SetAction (message.Show());
								}
								else
								{
										SetAction (lemon.Action.dummy);
								}
						}
				}
				
		}
}
