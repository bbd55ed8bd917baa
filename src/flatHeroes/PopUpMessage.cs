/*
 * Builds a pop-up panel attached to the camera, made of a flat quad background and a title text.
 * It animates in by sliding up from below the view while the quad grows from zero height, and it
 * animates out by the inverse of that same animation. Init must run first. It builds the show
 * sequence (activate quad, animate in, run whatever message action a subclass set, hide,
 * deactivate quad) and adds it and the hide sequence to the base object's show and hide lists.
 * Subclasses plug in content through SetActionMessage and retune the in and out tweens in pairs,
 * so each outgoing tween stays the mirror of its incoming one.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using System;

namespace flatHeroes
{
		public abstract class PopUpMessage : LemonObject
		{
				/// <summary>
				/// Local Z of the panel under the camera; the hidden and the shown positions both
				/// keep this depth.
				/// </summary>
				public float planeZpos = 1.3f;
				/// <summary>
				/// Width-to-height ratio of the background, whose height is messageWidth divided by
				/// this, e.g. 1.59 / (159/32) = 0.32. It must be set before Init to take effect.
				/// </summary>
				public float sizeRatio = (float)159/(float)32;
				public float messageWidth = 1.59f;
				public TextObject title { get; private set; }

				protected GameObject m_backgroundPlane;
				private Vector3 	 m_hidePosition;

				protected ActionParallelList 	messageIn;
				protected ActionParallelList 	messageOut;
				protected ActionList 	showInternal;
				private WrapAction 		m_messageAction;
				private ScaleInterpolation 		m_scaleBackgroundIn;
				private ScaleInterpolation 		m_scaleBackgroundOut;
				private PositionInterpolation m_moveBackgroundIn;
				private PositionInterpolation 		m_moveBackgroundOut;



				public float messageInTime = 0.7f;
				public float stripeColorPercentage = 0.98f;

				public virtual void Init()
				{
						// The hidden spot is 0.54 below the camera centre, and the panel slides
						// from here to (0, 0, planeZpos).
						m_hidePosition = new Vector3(0.0f, -0.54f, planeZpos);
						// Parenting to the main camera keeps the panel fixed in view as the camera
						// moves.
						transform.parent = Camera.main.transform;
						transform.transform.localPosition =  m_hidePosition;;
			
						float planeHeight = messageWidth/sizeRatio;
						m_backgroundPlane = GameObject.CreatePrimitive (PrimitiveType.Quad);
						// The collider is removed so the quad takes part in no collisions.
						Destroy(m_backgroundPlane.GetComponent<Collider>());
						m_backgroundPlane.name = "unlock item message";
						m_backgroundPlane.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
						m_backgroundPlane.transform.parent = transform;
						m_backgroundPlane.transform.localPosition = Vector3.zero;
						m_backgroundPlane.transform.localScale = new Vector3 (messageWidth, planeHeight, 1.0f);
						// Kept inactive until the show sequence switches it on.
						m_backgroundPlane.SetActive (false);
						// Sorting order 3 keeps the quad under the title and the subclasses'
						// content, which use 4.
						m_backgroundPlane.GetComponent<Renderer>().sortingOrder = 3;
			
						title = TextObject.GenerateObject (FontType.CorbertRegular);
						title.name = "title";
						title.SetOpaqueColor (StyleManager.currentPalette.special);
						title.textMesh.text = string.Empty;
						title.textMesh.anchor = TextAnchor.MiddleCenter;
						title.transform.localScale = Vector3.one * 0.006f;
						title.transform.parent = transform;
						title.transform.localPosition = new Vector3 (-0.4582f, 0.0825f, -0.01f);
						title.GenerateFadeMovementShow (0.2f, 0.2f, Ease.InQuad, Ease.InQuad, Vector3.down * 0.02f, Vector3.down * 0.02f);
						title.gameObject.SetActive (false);
						title.GetComponent<Renderer> ().sortingOrder = 4;
			
						m_moveBackgroundIn = new PositionInterpolation (transform, m_hidePosition, new Vector3 (0, 0, planeZpos), messageInTime, Ease.OutCubic);
						m_moveBackgroundIn.useLocalValues = true;
			
						// The background grows from zero height to full height over the same
						// messageInTime as the slide.
						m_scaleBackgroundIn = new ScaleInterpolation (m_backgroundPlane.transform, new Vector3 (messageWidth, 0, 1), new Vector3 (messageWidth, planeHeight, 1), messageInTime, Ease.OutQuad);
			
						messageIn = new ActionParallelList();
						messageIn.Add(m_moveBackgroundIn);
						messageIn.Add(m_scaleBackgroundIn);
						// The title only appears once the slide and growth are done, messageInTime
						// seconds in.
						messageIn.Add(new DelayedAction ((lemon.Action)new ActivateAndShowAction(title), messageInTime));

						// Empty wrapper that holds a slot in the show sequence; subclasses fill it
						// through SetActionMessage, and the slot exists even if they never do.
						m_messageAction = new WrapAction();
			
						messageOut = new ActionParallelList();
						messageOut.Add(new HideAndDeactivateAction(title));
						
						// The outro is generated from messageIn so it retraces it. The two tweens
						// taken from it are kept so the size and position setters can edit the in
						// and out ends together, with index 2 taken as the position tween and
						// index 1 as the scale tween.
						ActionParallelList messageOutInverse = messageIn.GenerateInverse () as ActionParallelList;
						m_moveBackgroundOut = messageOutInverse.Get (2) as PositionInterpolation;
						m_scaleBackgroundOut = messageOutInverse.Get (1) as ScaleInterpolation;
						// The stop animation lists the title hide first and the retraced
						// background outro second.
						ActionList stopAnimation = new ActionList ();
						stopAnimation.Add (messageOut);
						stopAnimation.Add (messageOutInverse);
						m_hide.Add (stopAnimation);
			
						// The show list includes Hide() after the message action, so a shown
						// message goes on to its own hide before the quad is switched off.
						showInternal = new ActionList ();
						showInternal.Add(new ActivateGameObject(m_backgroundPlane.gameObject, true));
						showInternal.Add(messageIn);
						showInternal.Add (m_messageAction);
						showInternal.Add (Hide());
						showInternal.Add(new ActivateGameObject(m_backgroundPlane.gameObject, false));
						m_show.Add( showInternal );
				}

				protected void SetActionMessage(lemon.Action messageAction)
				{
						m_messageAction.SetAction (messageAction);
				}

				protected void SetBackgroundSize(Vector3 sizeFrom, Vector3 sizeTo)
				{
						// Each in tween's start becomes the matching out tween's end and vice
						// versa, so the outro plays the intro backwards. Call only after Init,
						// which creates these tweens.
						m_scaleBackgroundIn.start = sizeFrom;
						m_scaleBackgroundOut.end = sizeFrom;
						m_scaleBackgroundIn.end = sizeTo;
						m_scaleBackgroundOut.start = sizeTo;
				}


				protected void SetBackgroundSize(Vector3 sizeFrom, Vector3 sizeTo, Vector3 sizeHide)
				{
						// Same pairing, except the outro ends at sizeHide instead of returning to
						// sizeFrom.
						m_scaleBackgroundIn.start = sizeFrom;
						m_scaleBackgroundOut.end = sizeHide;
						m_scaleBackgroundIn.end = sizeTo;
						m_scaleBackgroundOut.start = sizeTo;
				}


				protected void SetDefaultBackgroundSize()
				{
						float planeHeight = messageWidth/sizeRatio;
						SetBackgroundSize(new Vector3 (messageWidth, 0, 1), new Vector3 (messageWidth, planeHeight, 1));
				}

				protected void SetMoveInOutPositions(Vector3 inPos, Vector3 outPos)
				{
						m_moveBackgroundIn.start = inPos;
						m_moveBackgroundOut.end = inPos;
						m_moveBackgroundIn.end = outPos;
						m_moveBackgroundOut.start = outPos;
				}

				protected void SetDefaultMoveInOutPositions()
				{
						// Restores the slide from the hidden spot 0.54 below centre up to the
						// centre, as Init set it.
						SetMoveInOutPositions(m_hidePosition, new Vector3(0, 0, planeZpos));
				}						


				public override void OnActive ()
				{
						title.color = StyleManager.currentPalette.special;
						
						// Lerp at 0.98 gives a colour that is 98% background and 2% of the
						// palette's special colour, a faint tint.
						Color stripeColor = Color.Lerp (StyleManager.currentPalette.special, StyleManager.currentPalette.background, stripeColorPercentage);
						m_backgroundPlane.GetComponent<Renderer> ().material.color = stripeColor;
				}
		}
}
