/*
 * Builds a container object with two platform icons side by side and wires their show and hide
 * animations into the inherited m_show and m_hide lists, with a tint that follows the palette.
 * Create it through GenerateGameObject, since Init is private and creates the icons.
 */
using UnityEngine;
using lemon;
using flatHeroes;

public class PlatformsAvailable : LemonObject {


	public NintendoSwitchIcon nintendoSwitchIcon;
	public SteamIcon steamLogo;

	//--------------------------------------------------------------------------------

	public static PlatformsAvailable GenerateGameObject() {
		GameObject go = new GameObject();
		go.name = "PlatformsAvailable";
		PlatformsAvailable platformsAvailable = go.AddComponent<PlatformsAvailable>();
		platformsAvailable.Init();
		
		return platformsAvailable;
	}

	//--------------------------------------------------------------------------------

	private void Init() {
		nintendoSwitchIcon = NintendoSwitchIcon.GenerateGameObject(NintendoSwitchIcon.Version.Vertical, NintendoSwitchIcon.ClickAnimationMode.OnShow);
		// The icons sit 0.7 to either side of this object's origin.
		nintendoSwitchIcon.transform.parent = transform;
		nintendoSwitchIcon.transform.localPosition = Vector3.right * 0.7f;

		steamLogo = SteamIcon.GenerateGameObject(SteamIcon.Version.Vertical);
		steamLogo.transform.parent = transform;
		steamLogo.transform.localPosition = Vector3.left * 0.7f;

		// One icon starts showing 0.1 later than the other, while hiding starts both together.
		m_show.Add(steamLogo.Show());
		m_show.AddWithDelay(nintendoSwitchIcon.Show(), 0.1f);
		
		m_hide.Add(steamLogo.Hide());
		m_hide.Add(nintendoSwitchIcon.Hide());

		StyleManager.onPaletteChange.Subscribe(OnPaletteChange);
	}

	private void OnPaletteChange(lemon.Event caller) {
		// A palette change animates this object's own colour over 0.4, mixing 26% of the
		// background into the special colour.
		Color c = Color.Lerp(StyleManager.currentPalette.special, StyleManager.currentPalette.background, 0.26f);
		new LemonObject.ColorObjectInterpolation(this, c, 0.4f, Ease.OutQuad).Execute();
	}

	//================================================================================

	public override void OnActive () {
		base.OnActive ();

		// Here the icons' colours are set directly, with a slightly stronger 0.3 background blend.
		Color c = Color.Lerp(StyleManager.currentPalette.special, StyleManager.currentPalette.background, 0.3f);

		nintendoSwitchIcon.color = c;
		steamLogo.color = c;
	}

}
