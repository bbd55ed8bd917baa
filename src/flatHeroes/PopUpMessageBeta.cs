/*
 * A pop-up text message with hold-to-confirm buttons, where accepting turns stats sending on and
 * denying turns it off. GenerateGameObject creates and initialises it. Init then rewrites the
 * title, the body and the accept text, and limits the button show list to the accept button.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
		public class PopUpMessageBeta : PopUpMessageText
		{
				public static PopUpMessageBeta GenerateGameObject()
				{
						GameObject messageGameObject = new GameObject ();
						PopUpMessageBeta messageComponent = messageGameObject.AddComponent<PopUpMessageBeta> ();
						messageComponent.Init ();
						return messageComponent;
				}

				protected override void InitButtons ()
				{
						// The button X position scales with the camera aspect, e.g. a 16:9 aspect
						// of 1.78 / 3.3 gives about 0.54; the deny button sits 0.22 to its left.
						float localXPosition = CameraUtils.main.aspect/3.3f;

						acceptButton = ButtonIcon.Get (GamePad.Xbox360Button.A, "__", "Select");
						acceptButton.SetSideText("ok!", Horizontal.Left);
						acceptButton.SetColor (StyleManager.Get().GetSpecialColor ());
						acceptButton.transform.parent = transform;
						acceptButton.transform.localScale = Vector3.one * 0.025f;
						acceptButton.transform.localPosition = new Vector3 (localXPosition, -0.11f,-0.01f);
						// Hold mode with holdTime 0.6: the button must be held 0.6 seconds,
						// counted in real time.
						acceptButton.mode = ButtonIcon.Mode.Hold;
						acceptButton.holdTime = 0.6f;
						acceptButton.SetColor (StyleManager.Get().GetSpecialColor ());
						acceptButton.SetTimeMode (TimeMode.Real);
						acceptButton.SetRenderingOrder (4);
						// Registering with the interface and palette managers hands the button to
						// both, the same way for both buttons.
						InterfaceManager.Get().RegisterButton (acceptButton);
						ChangeColorPaletteAction.Get().AddButton(acceptButton);
			
						denyButton = ButtonIcon.Get (GamePad.Xbox360Button.X, "Esc", "Cancel");
						denyButton.SetSideText("again!", Horizontal.Left);
						denyButton.SetColor (StyleManager.Get().GetSpecialColor ());
						denyButton.transform.parent = transform;
						denyButton.transform.localScale = Vector3.one * 0.025f;
						denyButton.transform.localPosition = new Vector3 (localXPosition-0.22f, -0.11f, -0.01f);
						denyButton.mode = ButtonIcon.Mode.Hold;
						denyButton.SetTimeMode (TimeMode.Real);
						denyButton.holdTime = 0.6f;
						denyButton.SetColor (StyleManager.Get().GetSpecialColor ());
						InterfaceManager.Get().RegisterButton (denyButton);
						ChangeColorPaletteAction.Get().AddButton(denyButton);
				}

				public override void Init()
				{
						base.Init (Mode.TwoOptions);

						name = "Beta message";
						title.transform.localPosition = new Vector3 (-0.57f, 0.0825f, -0.01f);
						title.GenerateFadeMovementShow(0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
						title.text = "We are working on this!";
						title.textMesh.anchor = TextAnchor.MiddleLeft;


						string body = 
								"This build is an alpha version of Flat Heroes for Zensalio Games,\n" +
						 		"please do not distribute it. This is a work in progress and\n" +
						 		"does not represent the final product, expect bugs!";

						textBody.text = body;

						// Replaces the "ok!" side text set in InitButtons; acceptButton already
						// exists here, so base.Init has built the buttons.
						acceptButton.SetSideText("ok", Horizontal.Left);



						// Only the accept button's show is kept, so the deny button is built and
						// registered but not shown with the message.
						m_showButtons.Clear ();
						m_showButtons.Add (acceptButton.Show ());

				}


				/// <summary>
				/// Stats sending follows the player's choice: true on accept, false on deny.
				/// </summary>
				protected override void OnAccept ()
				{
						GameStats.sendStats = true;
				}

				protected override void OnDeny ()
				{
						GameStats.sendStats = false;
				}

		}
}
