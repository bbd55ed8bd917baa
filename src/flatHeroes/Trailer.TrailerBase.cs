/*
 * Builds trailer captions and lays out sentences word by word. TrailerBase creates centred text
 * objects and keeps them by key so subclasses can fetch them later. SetStartSentence must run
 * before any CopyTextPropertiesAndSetPosition call, because it sets up the shared measuring text.
 * Each later call places a word after the measured width, then appends that word to the measuring
 * text. Trailer's nested actions switch the logo mode and set the coop-wave shields to auto-hide
 * when finished.
 */
using System;
using lemon;
using UnityEngine;
using System.Collections.Generic;

namespace flatHeroes {
	public partial class Trailer : ActionList {
		private class SetLogoMode : lemon.Action {
			private TestSettings.LogoMode m_logoMode;

			public SetLogoMode( TestSettings.LogoMode logoMode ) {
				m_logoMode = logoMode;
			}

			protected override ActionStatus Step() {
				TestSettings.Get().logoMode = m_logoMode;
				// Assigning the mode alone is not enough; CheckLogoMode is called to act on the
				// new value.
				TestSettings.Get().CheckLogoMode();

				return base.Step();
			}
		}

		private partial class BiggerTrailer : ActionParallelList {
			private struct TextInfo {
				public string text;
				public Vector3 textPosition;
				public Vector3 textScale;
				public Vector3 inDir;
				public float showDelay;
			}

			protected override void OnFinish() {
				Game.coopWaves.shieldMode = Shield.Mode.AutoHide;
				base.OnFinish();
			}
		}
	}

	public class TrailerBase : ActionParallelList {
		private Dictionary<string, TextObject> m_textObjects = new Dictionary<string, TextObject>();
		private TextObject dummySizeText;

		public TrailerBase() {}

		protected TextObject CreateText( string name, FontType font ) {
			return CreateText( name, name, font );
		}

		protected TextObject CreateText( string name, string key, FontType font ) {
			TextObject newText = TextObject.GenerateObject( font );
			newText.name = key;
			newText.text = name;
			newText.textMesh.alignment = TextAlignment.Center;
			newText.textMesh.anchor = TextAnchor.MiddleLeft;
			newText.SetOpaqueColor( StyleManager.currentPalette.special );
			newText.transform.localScale = Vector3.one * 0.12f;
			newText.transform.position = Vector3.zero;
			// A repeated key replaces the stored entry, but the earlier object is not destroyed.
			m_textObjects[key] = newText;
			return newText;
		}

		protected void SetStartSentence( TextObject textObject ) {
			// The measuring text is only regenerated when the font changes, since the font is
			// chosen at generation; otherwise only its text is swapped.
			if( dummySizeText == null || textObject.font != dummySizeText.font ) {
				if( dummySizeText != null ) {
					GameObject.Destroy( dummySizeText.gameObject );
					m_textObjects.Remove( "dummy_text" );
				}
				dummySizeText = CreateText( textObject.text, "dummy_text", textObject.font );
			} else {
				dummySizeText.text = textObject.text;
			}

			CopyTextProperties( textObject, dummySizeText );
			// The trailing space makes the next word's offset include a gap.
			dummySizeText.text += " ";
			dummySizeText.transform.Copy( textObject.transform, true );
		}

		protected void CopyTextPropertiesAndSetPosition( TextObject textReference, TextObject target ) {
			CopyTextProperties( textReference, target );
			float textWidht = dummySizeText.GetComponent<Renderer>().bounds.size.x;
			float parentScale = dummySizeText.transform.parent != null ? dummySizeText.transform.parent.lossyScale.x : 1;
			// The renderer width is in world units, so dividing by the parent's scale gives a
			// local offset: a width of 2 under a parent scaled 0.5 gives 4.
			float nextPos = textWidht / parentScale;
			target.transform.localPosition = dummySizeText.transform.localPosition + new Vector3( nextPos, 0f, 0f );
			dummySizeText.text += target.text + " ";
		}

		protected void CopyTextProperties( TextObject textReference, TextObject target ) {
			target.transform.parent = textReference.transform.parent;
			target.textMesh.anchor = textReference.textMesh.anchor;
			target.textMesh.fontSize = textReference.textMesh.fontSize;
			target.transform.localScale = textReference.transform.localScale;
		}

		protected TextObject GetText( string name ) {
			// An unknown name throws KeyNotFoundException.
			return m_textObjects[name];
		}
	}
}
