/*
 * Builds a two-image logo, a mark and a title, under one root and positions them for a landscape
 * or vertical layout. It fills the inherited m_show and m_hide lists so the title fades in 0.1 s
 * after the mark and both fade out together. SetColor recolours both images.
 */
using UnityEngine;
using lemon.graphic;
using lemon;
using lemon.flat;

public class SteamIcon : LemonObject {

	public enum Version{
		Landscape,
		Vertical
	}

	public Version version;

	public float showTime = 0.4f;
	public float hideTime = 0.2f;

	TextureFrame m_logo;
	TextureFrame m_title;
	

	public static SteamIcon GenerateGameObject(Version version){
		GameObject go = new GameObject();
		go.name = "Nintendo Switch Logo";
		SteamIcon nsip = go.AddComponent<SteamIcon>();
		nsip.Init(version);
		return nsip;
	}
	
	public void Init(Version version){
		this.version = version;
		string logoPath = "NotGameStuff/promotion/Trailer/steam_white";
		string titlePath = "NotGameStuff/promotion/Trailer/steam_tittle_white";

		Vector3 showMovement = Vector3.up * 0.2f;

		Vector3 steamShowMovement = Vector3.up * 0.06f;
		
		m_logo = TextureFrame.GenerateGameObject(logoPath);
		// Show rises by 0.06 with OutQuad over 0.4 s; hide uses Ease.Explosion over 0.2 s.
		m_logo.GenerateFadeMovementShow3(0.4f,0.2f,Ease.OutQuad,Ease.Explosion,steamShowMovement);
		// Assigning parent directly keeps the world transform, but the switch below overwrites
		// localPosition in both layouts.
		m_logo.transform.parent = transform;

		m_title = TextureFrame.GenerateGameObject(titlePath);
		m_title.GenerateFadeMovementShow3(0.4f,0.2f,Ease.OutQuad,Ease.Explosion, steamShowMovement);
		m_title.transform.parent = transform;
		
		// Landscape places mark and title on one row at x -1.00105 and 0.5994. Vertical stacks the
		// title 0.82 below the mark and shrinks it to 0.2 scale.
		switch(version){
			case Version.Landscape:
				m_logo.transform.localPosition = new Vector3(-1.00105f,0,0);
				m_title.transform.localPosition = new Vector3(0.5994f,0,0);
			break;
			case Version.Vertical:
				m_logo.transform.localPosition = new Vector3(0,0,0);
				m_title.transform.localPosition = new Vector3(0f,-0.82f,0);
				m_title.transform.localScale = Vector3.one * 0.2f;
			break;
		}
		
		m_show.Add(m_logo.Show());
		m_show.AddWithDelay(m_title.Show(),0.1f);
		
		m_hide.Add(m_logo.Hide());
		m_hide.Add(m_title.Hide());
		
	}

	public override void SetColor(Color color){
		base.SetColor(color);
		m_logo.color = color;
		m_title.color = color;
	}
}
