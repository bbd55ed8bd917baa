/*
 * Builds and animates a four-part logo: two icon halves grouped under a Logo transform and two
 * title images under a Title transform, laid out side by side or stacked depending on Version.
 * Init creates every child and leaves each one fully transparent. It then fills the inherited
 * m_show and m_hide lists with staggered fade-and-move actions. A separate click effect drops the
 * right icon by clickYOffset; OnActive first raises the icon by that amount, and Update ties the
 * left icon's height to the right one while the effect runs. SetColor recolours all four images at
 * once.
 */
using UnityEngine;
using lemon.graphic;
using lemon;
using lemon.flat;

public class NintendoSwitchIcon : LemonObject {

	public enum Version{
		Landscape,
		Vertical
	}
	
	public enum ClickAnimationMode:int{
		None,
		OnShow,
		User
	}
	
	public Version version;
	/// <summary>
	/// OnShow appends the click effect to the show sequence, while User leaves it for the caller to
	/// run through ClickEffect. None also skips the raise in OnActive.
	/// </summary>
	public ClickAnimationMode clickAnimationMode = ClickAnimationMode.OnShow;
	
	/// <summary>
	/// Read only inside Init, where the fade actions are built, so changing these afterwards does
	/// not retime an icon that is already set up.
	/// </summary>
	public float showTime = 0.4f;
	public float hideTime = 0.2f;
	/// <summary>
	/// OnActive lifts the right icon by this height and the click effect drops it by the same
	/// amount, so the icon ends at its laid-out y of 0.
	/// </summary>
	public const float clickYOffset = 0.35f;
	
	Transform m_logo;
	TextureFrame m_iconLeft;
	TextureFrame m_iconRight;
	
	Transform m_title;
	TextureFrame m_nintendo;
	TextureFrame m_switch;
	
	ActionParallelList m_clickEffect;
	
	/// <summary>
	/// Creates a new GameObject, attaches the component and runs Init at once, so the returned icon
	/// already has its children and its show and hide actions.
	/// </summary>
	public static NintendoSwitchIcon GenerateGameObject(Version version,ClickAnimationMode clickAnimationMode){
		GameObject go = new GameObject();
		go.name = "Nintendo Switch Logo";
		NintendoSwitchIcon nsip = go.AddComponent<NintendoSwitchIcon>();
		nsip.Init(version,clickAnimationMode);
		return nsip;
	}
	
	public void Init(Version version, ClickAnimationMode clickAnimationMode){
		this.version = version;
		this.clickAnimationMode = clickAnimationMode;
		string iconLeftPath = "NotGameStuff/promotion/Trailer/NintendoSwitchLogo - LogoLeft";
		string iconRightPath = "NotGameStuff/promotion/Trailer/NintendoSwitchLogo - LogoRight";
		string nintendoPath = "NotGameStuff/promotion/Trailer/NintendoSwitchLogo - Nintendo";
		string switchPath = "NotGameStuff/promotion/Trailer/NintendoSwitchLogo - Switch";
		
		Vector3 showMovement = Vector3.up * 0.2f;
		// White with zero alpha; each image is given this colour right after its fade is built, so
		// nothing is visible before the show actions run.
		Color transparentColor = new Color(1,1,1,0);
		
		m_logo = new GameObject("Logo").transform;
		m_logo.SetParentAndReset(transform);
		
		m_iconLeft = TextureFrame.GenerateGameObject(iconLeftPath,TextureFrame.ScaleMode.FixedHeight);
		m_iconLeft.name = "Left";
		m_iconLeft.transform.SetParentAndReset(m_logo);
		m_iconLeft.transform.localPosition = new Vector3(-0.27505f,0,0);
		
		m_iconLeft.GenerateFadeMovementShow3(showTime,hideTime,Ease.OutCubic,Ease.OutCubic,showMovement,Vector3.up);
		m_iconLeft.color = transparentColor;
		
		m_iconRight = TextureFrame.GenerateGameObject(iconRightPath,TextureFrame.ScaleMode.FixedHeight);
		m_iconRight.name = "Right";
		m_iconRight.transform.SetParentAndReset(m_logo);
		m_iconRight.transform.localPosition = new Vector3(0.27505f,0,0);
		
		m_iconRight.GenerateFadeMovementShow3(showTime,hideTime,Ease.OutCubic,Ease.OutCubic,showMovement,Vector3.up);
		m_iconRight.color = transparentColor;
		
		
		m_title = new GameObject("Title").transform;
		m_title.SetParentAndReset(transform);
		
		m_nintendo = TextureFrame.GenerateGameObject(nintendoPath,TextureFrame.ScaleMode.FixedHeight);
		m_nintendo.name = "Nintendo";
		m_nintendo.transform.SetParentAndReset(m_title);
		m_nintendo.transform.localScale = new Vector3(0.16f,0.16f,1);
		m_nintendo.transform.localPosition = new Vector3(0,0.0113f,0);
		
		m_nintendo.GenerateFadeMovementShow3(showTime,hideTime,Ease.OutCubic,Ease.OutCubic,showMovement,Vector3.up);
		m_nintendo.color = transparentColor;
		
		
		m_switch = TextureFrame.GenerateGameObject(switchPath,TextureFrame.ScaleMode.FixedHeight);
		m_switch.name = "Switch";
		m_switch.transform.SetParentAndReset(m_title);
		m_switch.transform.localScale  = new Vector3(0.3f,0.3f,1);
		m_switch.transform.localPosition = new Vector3(0,-0.2754f,0);
		
		m_switch.GenerateFadeMovementShow3(showTime,hideTime,Ease.OutCubic,Ease.OutCubic,showMovement,Vector3.up);
		m_switch.color = transparentColor;

		// Landscape puts the logo group 1.00105 left of the root and the title 0.5994 right of it.
		// Vertical keeps the logo at the root and places the title 0.703 below it at 0.56 scale.
		switch(version){
			case Version.Landscape:
				m_logo.transform.localPosition = new Vector3(-1.00105f,0,0);
				m_title.transform.localPosition = new Vector3(0.5994f,0,0);
			break;
			case Version.Vertical:
				m_logo.transform.localPosition = new Vector3(0,0,0);
				m_title.transform.localPosition = new Vector3(0,-0.703f,0);
				m_title.transform.localScale = Vector3.one * 0.56f;
			break;
		}
		
		// Moves the right icon 0.35 down from wherever it is, over 0.3 s with an overshooting
		// ease, which cancels the lift applied in OnActive.
		m_clickEffect = new ActionParallelList();
		m_clickEffect.Add(new PositionInterpolationRelative(m_iconRight.transform,Vector3.down*clickYOffset,0.3f,Ease.OutBackStrong));
		
		// With the default showTime of 0.4 these give 0.06 s, 0.08 s and 0.38 s. The title parts
		// trail the icons slightly, and the click lands as the fades finish.
		float delayNintendo = showTime*0.15f;
		float delaySwitch = showTime*0.2f;
		float delayClick = showTime*0.95f;
		
		m_show.Add(m_iconLeft.Show());
		m_show.Add(m_iconRight.Show());
		m_show.AddWithDelay(m_nintendo.Show(),delayNintendo);
		m_show.AddWithDelay(m_switch.Show(),delaySwitch);
		if(clickAnimationMode == ClickAnimationMode.OnShow){
			m_show.AddWithDelay(m_clickEffect,delayClick);
		}

		// Hide actions are added without delays, unlike the staggered show.
		m_hide.Add(m_iconLeft.Hide());
		m_hide.Add(m_iconRight.Hide());
		m_hide.Add(m_nintendo.Hide());
		m_hide.Add(m_switch.Hide());
	
	}
	
	/// <summary>
	/// Lifts the right icon by clickYOffset so the click effect has room to drop it. This is
	/// skipped for None, where the show sequence never includes the drop.
	/// </summary>
	public override void OnActive(){
		if(clickAnimationMode != ClickAnimationMode.None){
			m_iconRight.transform.localPosition += Vector3.up * clickYOffset;
		}
	}
	
	/// <summary>
	/// While the drop runs, the left icon follows the right one only below zero. A right y of 0.1
	/// leaves the left at 0, while an overshoot to -0.05 pulls the left down to -0.05 too. Init
	/// must have run first, since this reads m_clickEffect.
	/// </summary>
	public void Update(){
		if(m_clickEffect.isActive){
			float minY = Mathf.Min(0,m_iconRight.transform.localPosition.y);
			Vector3 leftPos = m_iconLeft.transform.localPosition;
			m_iconLeft.transform.localPosition = new Vector3(leftPos.x,minY,leftPos.z);
		}
	}
	
	/// <summary>
	/// Returns the stored action reference itself; in User mode, running it is what brings the
	/// raised right icon down.
	/// </summary>
	public Action ClickEffect(){
		return m_clickEffect;
	}

	public void SetNintendoRedColor(){
		SetColor(ColorUtils.FromHex(0xe80000));
	}
	
	/// <summary>
	/// Calls the base implementation, then overwrites the transparent start colour of all four
	/// images with the given colour.
	/// </summary>
	public override void SetColor(Color color){
		base.SetColor(color);


		m_iconLeft.color = color;
		m_iconRight.color = color;
		m_nintendo.color = color;
		m_switch.color = color;
	}
}
