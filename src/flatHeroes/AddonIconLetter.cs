/*
 * Shows a single letter as an add-on icon that fades in and out. The text mesh is created from a
 * prefab picked by the style setting, starts fully transparent, and is faded by two color tweens
 * that the base show and hide lists play. SetColor keeps these tweens and the current alpha in
 * line with a new tint.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class AddOnIconLetter : AddOnIcon
	{
		TextMesh m_text;

		TextMeshColorInterpolation m_appearIcon;
		TextMeshColorInterpolation m_disappearIcon;
		
		public static AddOnIconLetter GenerateObject(string letter)
		{
			GameObject go = new GameObject("AddOnIconLetter");
			AddOnIconLetter addOnIcon = go.AddComponent<AddOnIconLetter>();
			addOnIcon.Init(letter);
			return addOnIcon;
		}
		
		public virtual void Init(string letter)
		{
			// Chooses the Comic Sans prefab when StyleManager.useComicSansWithoutControl is set,
			// and the Corbet prefab otherwise.
			TextMesh prefab = StyleManager.useComicSansWithoutControl? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;
			m_text = (TextMesh)GameObject.Instantiate(prefab);
			m_text.transform.parent = transform;
			m_text.transform.localPosition = Vector3.zero;
			m_text.transform.localScale = Vector3.one * 0.04f;
			m_text.text = letter;
			// Starts at alpha 0, so the letter stays invisible until m_appearIcon plays.
			m_text.color = new Color(0, 0, 0, 0);
			m_text.fontSize = 150;
			
			// Called after the text exists, and before m_show and m_hide are used.
			base.Init();

			m_appearIcon = new TextMeshColorInterpolation(m_text, Color.black, 0.2f, Ease.InQuartic);
			m_disappearIcon = new TextMeshColorInterpolation(m_text, new Color(0, 0, 0, 0), 0.5f, Ease.InQuartic);

			m_show.Add(m_appearIcon);
			m_hide.Add(m_disappearIcon);

			// Registers the text with the palette change action so that it gets recolored.
			ChangeColorPaletteAction.Get().AddText(m_text);
		}
		
		public void SetLetter(string letter)
		{
			m_text.text = letter;
		}

		public override void SetColor (Color color)
		{
			base.SetColor (color);

			// The text's current alpha is kept, so a visible letter changes hue without
			// flickering. For example, with alpha 1 and red, the text becomes opaque red.
			Color startColor = new Color(color.r,color.g,color.b,m_text.color.a);
			Color endColor = new Color(color.r,color.g,color.b,0);

			m_text.color = startColor;
			// Both fades are retargeted to the new hue: appear goes from transparent to the new
			// color, disappear goes back.
			m_appearIcon.Set(endColor, color);
			m_disappearIcon.Set(color, endColor);

		}
	}
	
}
