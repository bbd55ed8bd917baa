/*
 * Animates a change from paletteA to paletteB across the scene. Renderers are registered into
 * eight per-color slots indexed by Palette.ColorType, either singly or as bunches that share one
 * expansion. OnStart launches shader-global interpolations for the palette values and puts the
 * chosen swap material on every registered renderer. It also writes both palette colors and the
 * direction and centerPos/radius vectors into each renderer's material. Step projects the swap
 * front into screen space and starts a renderer's own radius expansion once the front reaches its
 * bounds. OnFinish and OnStop put the original materials back on single objects.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

using flatHeroes;

public class StyleSwapperAction : lemon.Action {

	/// <summary>
	/// Source and target palettes. OnStart reads each slot's colors from both, and OnFinish/OnStop
	/// leave single objects tinted with their paletteB color.
	/// </summary>
	public Palette paletteA, paletteB;
	/// <summary>
	/// When true, OnStart runs the global interpolations from paletteB to paletteA instead.
	/// </summary>
	public bool inversed = false;

	/// <summary>
	/// Set to Camera.main at construction. Every world-to-screen projection, and the aspect value
	/// sent to materials, comes from this camera.
	/// </summary>
	public Camera camera;
	public float timeAnimationFactor = 0.789f;

	/// <summary>
	/// World point the swap spreads from. It is sent in xyz of the _SwapPositionAndSize vector,
	/// with radius in w.
	/// </summary>
	public Vector3 centerPos;
	/// <summary>
	/// World length of the front. In PerObject mode the point centerPos + direction*radius is
	/// projected to get the front's screen extent.
	/// </summary>
	public float radius;

	/// <summary>
	/// Only SetDirection writes this field, so it is always stored normalized.
	/// </summary>
	private Vector3 m_direction;
	public Vector3 direction{
		set{
			SetDirection(value);
		}
		get{
			return m_direction;
		}
	}

	/// <summary>
	/// Counts entries across all eight slots, and a bunch counts once however many renderers it
	/// holds. Three single objects in slot 0 plus one bunch of ten in slot 2 gives 4. Renderers
	/// added through AddBackgroundObject are not counted.
	/// </summary>
	public int numObjects{
		get{
			int count=0;
			for (int i = 0; i < m_registeredObjects.Length; ++i)
			{
				count+=m_registeredObjects[i].Count;
				count+=m_registeredObjectsBunch[i].Count;
			}
			return count;
		}
	}

	// interpolation actions:
	ShaderGlobalColorInterpolation m_interpolateBackgroundTopLeftColor;
	ShaderGlobalColorInterpolation m_interpolateBackgroundTopRightColor;
	ShaderGlobalColorInterpolation m_interpolateBackgroundDownLeftColor;
	ShaderGlobalColorInterpolation m_interpolateBackgroundDownRightColor;
	ShaderGlobalFloatInterpolation m_interpolateBackgroundVignetteWeight;
	ShaderGlobalFloatInterpolation m_interpolateBackgroundVignetteIntensity;
	
	ShaderGlobalFloatInterpolation m_interpolateExtrudeFactor;
	
	ShaderGlobalFloatInterpolation m_interpolateShadowSoftness;
	ShaderGlobalFloatInterpolation m_interpolatePerpetuaWeight;

	ShaderGlobalColorInterpolation m_interpolatePlayer1Color;
	ShaderGlobalColorInterpolation m_interpolatePlayer2Color;
	ShaderGlobalColorInterpolation m_interpolatePlayer3Color;
	ShaderGlobalColorInterpolation m_interpolatePlayer4Color;
	ShaderGlobalColorInterpolation m_interpolateSpecialColor;
	ShaderGlobalColorInterpolation m_interpolateEnemyColor;
	ShaderGlobalColorInterpolation m_interpolateDangerColor;
	ShaderGlobalColorInterpolation m_interpolateBackgroundColor;

	StyleManager.DropShadowBrulInterpolation m_dropShadowBlurInterpolation;
	
	// scene elements
	List<RegisteredObject>[] m_registeredObjects;
	/// <summary>
	/// Slot i of both arrays holds renderers swapped to the color GetColor returns for
	/// (Palette.ColorType)i. Each array has eight lists, so a ColorType whose int value is 8 or
	/// more indexes out of range.
	/// </summary>
	List<RegisteredObjectsBunch>[] m_registeredObjectsBunch;

	/// <summary>
	/// Renderers given the background gradient shader. This list is only ever added to.
	/// </summary>
	List<Renderer> m_registeredBackgroundObjects;


	// illusion actions
	Material m_swapMaterialCircle;
	/// <summary>
	/// One instance of each is built in the constructor and assigned to every registered renderer
	/// in OnStart. Per-renderer values land on the copies that Renderer.material makes.
	/// </summary>
	Material m_swapMaterialBand;

	public enum ExpandMode
	{
		Circle,
		Band
	}
	/// <summary>
	/// Selects the swap material in OnStart and the reach test in PerObject Step. Circle compares
	/// squared screen distance with the front's squared length; Band projects onto the screen
	/// direction.
	/// </summary>
	public ExpandMode expandMode = ExpandMode.Circle;

	public enum SwapMode
	{
		PerObject,
		General
	}
	/// <summary>
	/// General rewrites centerPos/radius into every single object's material each step and starts
	/// no expansions. PerObject starts a per-renderer expansion when the front reaches that
	/// renderer.
	/// </summary>
	public SwapMode swapMode = SwapMode.PerObject;


	/// <summary>
	/// Cached in the constructor so the many per-frame SetVector and SetColor calls skip string
	/// lookups.
	/// </summary>
	int m_colorAPropertyId;
	int m_colorBPropertyId;
	int m_swaperPosPropertyId;
	int m_swaperVectorPropertyId;

	Shader m_backgroundShader;

	/// <summary>
	/// objectExpandTime is the duration of each per-renderer expansion. waitTime is the minimum
	/// accumulated time before Step can return Stopped.
	/// </summary>
	public float objectExpandTime=0.2f;
	public float waitTime = 5;
	/// <summary>
	/// When false, OnStart leaves the four background corner colors and the vignette weight
	/// untouched.
	/// </summary>
	public bool updateBackgroundCorners = true;

	/// <summary>
	/// Builds both swap materials, the eight empty slot lists and every global interpolation. The
	/// interpolations get placeholder endpoints (black or 0) and a 0.4 second InOutQuad curve;
	/// OnStart supplies the real endpoints on each run. Resources.Load only finds shaders placed
	/// under a Resources folder.
	/// </summary>
	public StyleSwapperAction()
	{
		Shader illusionShader = (Shader) Resources.Load("shaders/Alpha-SwapColorCircle",typeof(Shader));
		m_swapMaterialCircle = new Material(illusionShader);

		illusionShader = (Shader) Resources.Load("shaders/Alpha-SwapColorBand",typeof(Shader));
		m_swapMaterialBand = new Material(illusionShader);

		m_registeredObjects = new List<RegisteredObject>[8];
		m_registeredObjectsBunch = new List<RegisteredObjectsBunch>[8];
		
		for (int i = 0; i < 8; ++i)
		{
			m_registeredObjects[i] = new List<RegisteredObject>();
			m_registeredObjectsBunch[i] = new List<RegisteredObjectsBunch>();
		}
		m_registeredBackgroundObjects = new List<Renderer>();
		
		camera = Camera.main;
		
		float time = 0.4f;
		Ease easeStyle = Ease.InOutQuad;
		m_interpolateBackgroundTopLeftColor = new ShaderGlobalColorInterpolation(StyleManager.Get().backgroundColorTopLeftPropertyId,Color.black,Color.black,time,easeStyle);	
		m_interpolateBackgroundTopRightColor = new ShaderGlobalColorInterpolation(StyleManager.Get().backgroundColorTopRightPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateBackgroundDownLeftColor = new ShaderGlobalColorInterpolation(StyleManager.Get().backgroundColorDownLeftPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateBackgroundDownRightColor = new ShaderGlobalColorInterpolation(StyleManager.Get().backgroundColorDownRightPropertyId,Color.black,Color.black,time,easeStyle);		
		m_interpolateBackgroundVignetteWeight = new ShaderGlobalFloatInterpolation(StyleManager.Get().backgroundVignetteWeightPropertyId,0,0,time,easeStyle);	
		m_interpolateBackgroundVignetteIntensity = new ShaderGlobalFloatInterpolation(StyleManager.Get().backgroundVignetteIntensityPropertyId,0,0,time,easeStyle);	
		
		m_interpolateExtrudeFactor = new ShaderGlobalFloatInterpolation(StyleManager.Get().extrudeFactorPropertyId,0,0,time,easeStyle);

		m_interpolatePlayer1Color = new ShaderGlobalColorInterpolation(StyleManager.Get().player1ColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolatePlayer2Color = new ShaderGlobalColorInterpolation(StyleManager.Get().player2ColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolatePlayer3Color = new ShaderGlobalColorInterpolation(StyleManager.Get().player3ColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolatePlayer4Color = new ShaderGlobalColorInterpolation(StyleManager.Get().player4ColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateSpecialColor = new ShaderGlobalColorInterpolation(StyleManager.Get().specialColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateEnemyColor = new ShaderGlobalColorInterpolation(StyleManager.Get().enemyColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateDangerColor = new ShaderGlobalColorInterpolation(StyleManager.Get().dangerColorPropertyId,Color.black,Color.black,time,easeStyle);
		m_interpolateBackgroundColor = new ShaderGlobalColorInterpolation(StyleManager.Get().backgroundColorPropertyId,Color.black,Color.black,time,easeStyle);

		m_interpolateShadowSoftness = new ShaderGlobalFloatInterpolation(StyleManager.Get().shadowSoftnessPropertyId,0,0,time,easeStyle);
		m_interpolatePerpetuaWeight = new ShaderGlobalFloatInterpolation(StyleManager.Get().perpetuaWeightPropertyId,0,0,time,easeStyle);
		
		m_dropShadowBlurInterpolation = new StyleManager.DropShadowBrulInterpolation(0,0,time,easeStyle);

		// Property names used by the swap shaders: two colors, the position with radius in w, and
		// the direction with camera aspect in w.
		m_colorAPropertyId = Shader.PropertyToID("_Color");
		m_colorBPropertyId = Shader.PropertyToID("_ColorB");
		m_swaperPosPropertyId = Shader.PropertyToID("_SwapPositionAndSize");
		m_swaperVectorPropertyId = Shader.PropertyToID("_SwapVector");

		// Shader.Find only returns shaders included in the build. AddBackgroundObject assigns
		// whatever this returned.
		m_backgroundShader = Shader.Find("FlatHeroes/BackgroundGradient");
	}

	/// <summary>
	/// Unlike the Renderer overload, this one files ColorType.Background into the Background slot
	/// of m_registeredObjects rather than calling AddBackgroundObject.
	/// </summary>
	public void AddObject(GameObject gameObject,Palette.ColorType colorToSwap){
		CheckIsInTheList(gameObject.GetComponent<Renderer>(),false);		
		m_registeredObjects[(int)colorToSwap].Add(new RegisteredObject(gameObject,this));
	}

	public void AddObject(Renderer renderer,Palette.ColorType colorToSwap){
		CheckIsInTheList(renderer,false);	
		// Background renderers get the gradient shader instead of swap colors, so they never enter
		// the per-color slots.
		if (colorToSwap == Palette.ColorType.Background){
			AddBackgroundObject(renderer);
		}else{
			m_registeredObjects[(int)colorToSwap].Add(new RegisteredObject(renderer,this));
		}
	}

	/// <summary>
	/// The bunch keeps a reference to the passed list, so its Add, Remove and Clear also change the
	/// caller's list. The bunch is returned so the caller can edit its membership later.
	/// </summary>
	public RegisteredObjectsBunch AddBunch(List<Renderer> renderers,Palette.ColorType colorToSwap){
		RegisteredObjectsBunch bunch = new RegisteredObjectsBunch(renderers,this);
		m_registeredObjectsBunch[(int)colorToSwap].Add(bunch);
		return bunch;
	}

	public void AddBackgroundObject(Renderer renderer){
		m_registeredBackgroundObjects.Add(renderer);
		// Reading renderer.material gives this renderer its own material instance, so changing the
		// shader does not touch other renderers that share the asset.
		renderer.material.shader = m_backgroundShader;
	}

	/// <summary>
	/// Removes at most the first match in each of the eight slots. Bunches and background renderers
	/// are not searched. The break is needed because RemoveAt shifts the list under the index.
	/// </summary>
	public void RemoveObject(Renderer renderer)
	{
		CheckIsInTheList(renderer,true);
		
		for (int i = 0; i < m_registeredObjects.Length; ++i)
		{
			for(int j = 0; j < m_registeredObjects[i].Count; ++j)
			{
				if (m_registeredObjects[i][j].renderer == renderer){
					m_registeredObjects[i].RemoveAt(j);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Moves an existing entry to another slot, keeping its expand interpolation and reached flag.
	/// The obj == null conditions end both loops right after the first match, so no index is read
	/// after the RemoveAt.
	/// </summary>
	public void ChangeColorToSwap(Renderer renderer,Palette.ColorType newColorToSwap){
		RegisteredObject obj = null;

		for (int i = 0; i < m_registeredObjects.Length && obj == null; ++i)
		{
			for(int j = 0; j < m_registeredObjects[i].Count && obj==null; ++j)
			{
				if (m_registeredObjects[i][j].renderer == renderer){
					obj = m_registeredObjects[i][j];
					m_registeredObjects[i].RemoveAt(j);
				}
			}
		}

		// The found entry is appended to the end of the new slot's list.
		DebugTools.Assert (obj != null, "Couldn't find registered object for passed renderer");
		m_registeredObjects[(int)newColorToSwap].Add(obj);
	}
	
	void CheckIsInTheList(Renderer renderer,bool shouldBe)
	{
	}

	/// <summary>
	/// Linear search over single objects only. It returns the first entry whose renderer matches,
	/// or null when there is none.
	/// </summary>
	RegisteredObject FindObjectIsInTheList(Renderer renderer)
	{
		for (int i = 0; i < m_registeredObjects.Length; ++i)
		{
			for(int j = 0; j < m_registeredObjects[i].Count; ++j)
			{
				if (m_registeredObjects[i][j].renderer == renderer){
					return m_registeredObjects[i][j];
				}
			}
		}
		return null;
	}
	
	bool CheckIsInTheList(Renderer renderer)
	{
		return FindObjectIsInTheList(renderer) != null;
	}

	/// <summary>
	/// Normalizes before storing: (3,4,0) is kept as (0.6,0.8,0). Materials are updated only while
	/// the action is active; otherwise OnStart writes the stored direction later. The w component
	/// carries camera.aspect.
	/// </summary>
	void SetDirection(Vector3 direction){
		m_direction = direction.normalized;
		float aspect = camera.aspect;

		if (isActive){
			for (int i = 0; i < m_registeredObjects.Length; ++i)
			{
				for(int j = 0; j < m_registeredObjects[i].Count; ++j)
				{
					Renderer renderer = m_registeredObjects[i][j].renderer;
					// GetComponent<Renderer>() called on a Renderer looks up a Renderer on the
					// same GameObject.
					renderer.GetComponent<Renderer>().material.SetVector(m_swaperVectorPropertyId,new Vector4(m_direction.x,m_direction.y,m_direction.z,aspect));
				}
				for(int j = 0; j < m_registeredObjectsBunch[i].Count; ++j)
				{
					List<Renderer> renderers = m_registeredObjectsBunch[i][j].renderers;
					foreach(Renderer renderer in renderers)
					{
						renderer.material.SetVector(m_swaperVectorPropertyId,new Vector4(m_direction.x,m_direction.y,m_direction.z,aspect));
					}
					
				}
			}
		}
	}

	#region overrides
	/// <summary>
	/// Runs once per swap. It first starts the global interpolations, then applies the per-renderer
	/// swap material and values, then runs one Step so reach tests and positions apply at once.
	/// </summary>
	protected override void OnStart(){
		Material swapMaterial = null;


		// pA and pB feed only the global interpolations below. The per-renderer colors further
		// down read paletteA and paletteB directly.
		Palette pA = paletteA;
		Palette pB = paletteB;
		
		if (inversed){
			pA = paletteB;
			pB = paletteA;
		}

		// These interpolations restart only when the two values differ. They are also the only
		// global ones that Step waits on.
		if (updateBackgroundCorners){
			// set colors
			if (pA.backgroundTopLeft!=pB.backgroundTopLeft){
				m_interpolateBackgroundTopLeftColor.Set(pA.backgroundTopLeft,pB.backgroundTopLeft);
				m_interpolateBackgroundTopLeftColor.Execute();
			}
			if (pA.backgroundTopRight!=pB.backgroundTopRight){
				m_interpolateBackgroundTopRightColor.Set(pA.backgroundTopRight,pB.backgroundTopRight);
				m_interpolateBackgroundTopRightColor.Execute();
			}
			if (pA.backgroundDownLeft!=pB.backgroundDownLeft){
				m_interpolateBackgroundDownLeftColor.Set(pA.backgroundDownLeft,pB.backgroundDownLeft);
				m_interpolateBackgroundDownLeftColor.Execute();
			}
			if (pA.backgroundDownRight!=pB.backgroundDownRight){
				m_interpolateBackgroundDownRightColor.Set(pA.backgroundDownRight,pB.backgroundDownRight);
				m_interpolateBackgroundDownRightColor.Execute();
			}
			
			if (pA.vignetteWeight != pB.vignetteWeight)
			{
				m_interpolateBackgroundVignetteWeight.Set(pA.vignetteWeight,pB.vignetteWeight);
				m_interpolateBackgroundVignetteWeight.Execute();
			}
		}
			
		if (pA.extrudeFactor != pB.extrudeFactor)
		{
			m_interpolateExtrudeFactor.Set(pA.extrudeFactor,pB.extrudeFactor);
			m_interpolateExtrudeFactor.Execute();
		}

		// Stop comes before Set, so an interpolation still running from an earlier swap halts
		// before its endpoints change. These run every time, even when both palettes hold the same
		// value.
		m_interpolatePlayer1Color.Stop();
		m_interpolatePlayer1Color.Set(pA.player1,pB.player1);
		m_interpolatePlayer1Color.Execute();
		
		m_interpolatePlayer2Color.Stop();
		m_interpolatePlayer2Color.Set(pA.player2,pB.player2);
		m_interpolatePlayer2Color.Execute();
		
		m_interpolatePlayer3Color.Stop();
		m_interpolatePlayer3Color.Set(pA.player3,pB.player3);
		m_interpolatePlayer3Color.Execute();
		
		m_interpolatePlayer4Color.Stop();
		m_interpolatePlayer4Color.Set(pA.player4,pB.player4);
		m_interpolatePlayer4Color.Execute();
		
		m_interpolateSpecialColor.Stop();
		m_interpolateSpecialColor.Set(pA.special,pB.special);
		m_interpolateSpecialColor.Execute();
		
		m_interpolateEnemyColor.Stop();
		m_interpolateEnemyColor.Set(pA.enemy,pB.enemy);
		m_interpolateEnemyColor.Execute();
		
		m_interpolateDangerColor.Stop();
		// The danger color interpolates between the palettes' attack fields.
		m_interpolateDangerColor.Set(pA.attack,pB.attack);
		m_interpolateDangerColor.Execute();
		
		m_interpolateBackgroundColor.Stop();
		m_interpolateBackgroundColor.Set(pA.background,pB.background);
		m_interpolateBackgroundColor.Execute();
		
		m_interpolateBackgroundVignetteIntensity.Stop();
		m_interpolateBackgroundVignetteIntensity.Set(pA.vignetteIntensity,pB.vignetteIntensity);
		m_interpolateBackgroundVignetteIntensity.Execute();
		
		m_interpolateShadowSoftness.Stop();
		m_interpolateShadowSoftness.Set(pA.shadowSoftness,pB.shadowSoftness);
		m_interpolateShadowSoftness.Execute();

		m_interpolatePerpetuaWeight.Stop();
		m_interpolatePerpetuaWeight.Set(pA.perpetuaWeight,pB.perpetuaWeight);
		m_interpolatePerpetuaWeight.Execute();

		m_dropShadowBlurInterpolation.Stop();
		m_dropShadowBlurInterpolation.Set(pA.dropShadowBlurSize,pB.dropShadowBlurSize);
		m_dropShadowBlurInterpolation.Execute();

		// Any other ExpandMode value leaves swapMaterial null.
		switch(expandMode){
		case ExpandMode.Circle:
			swapMaterial = m_swapMaterialCircle;
			break;
		case ExpandMode.Band:
			swapMaterial = m_swapMaterialBand;
			break;
		}

		// Aspect is read once here and packed into w of the direction vector for every renderer.
		float aspect = camera.aspect;

		for (int i = 0; i < m_registeredObjects.Length; ++i)
		{
			
			for(int j = 0; j < m_registeredObjects[i].Count; ++j)
			{
				// SetSwapMaterial must come first: it saves the current material and assigns the
				// shared swap material. The renderer.material reads that follow then give this
				// renderer its own copy, so each color written here stays per renderer. The call
				// also clears reached, so the object can be hit again.
				m_registeredObjects[i][j].SetSwapMaterial(swapMaterial);
				Renderer renderer = m_registeredObjects[i][j].renderer;
				renderer.GetComponent<Renderer>().material.SetColor(m_colorAPropertyId,GetColor((Palette.ColorType)i,paletteA));
				renderer.GetComponent<Renderer>().material.SetColor(m_colorBPropertyId,GetColor((Palette.ColorType)i,paletteB));
				renderer.GetComponent<Renderer>().material.SetVector(m_swaperVectorPropertyId,new Vector4(m_direction.x,m_direction.y,m_direction.z,aspect));
				// w holds radius here; an expansion's OnStart later overwrites w with 0.
				renderer.material.SetVector(m_swaperPosPropertyId,new Vector4(centerPos.x,centerPos.y,centerPos.z,radius));
			}
			
			for(int j = 0; j < m_registeredObjectsBunch[i].Count; ++j)
			{
				m_registeredObjectsBunch[i][j].SetSwapMaterial(swapMaterial);
				List<Renderer> renderers = m_registeredObjectsBunch[i][j].renderers;
				foreach(Renderer renderer in renderers)
				{
					renderer.GetComponent<Renderer>().material.SetColor(m_colorAPropertyId,GetColor((Palette.ColorType)i,paletteA));
					renderer.GetComponent<Renderer>().material.SetColor(m_colorBPropertyId,GetColor((Palette.ColorType)i,paletteB));
					renderer.GetComponent<Renderer>().material.SetVector(m_swaperVectorPropertyId,new Vector4(m_direction.x,m_direction.y,m_direction.z,aspect));
					renderer.material.SetVector(m_swaperPosPropertyId,new Vector4(centerPos.x,centerPos.y,centerPos.z,radius));
				}
			}
		}

		// Runs one step right away and discards the returned status.
		Step();
	}
	/// <summary>
	/// Restores only single objects, tinting each with its slot's paletteB color through the main
	/// color of the restored material. Bunches keep the swap material. OnStop does the same.
	/// </summary>
	protected override void OnFinish(){
		for (int i = 0; i < m_registeredObjects.Length; ++i)
		{
			for(int j = 0; j < m_registeredObjects[i].Count; ++j)
			{
				m_registeredObjects[i][j].RestoreMaterial();

				m_registeredObjects[i][j].renderer.material.color = GetColor((Palette.ColorType)i,paletteB);
			}
		}
	}
	protected override void OnStop(){
		for (int i = 0; i < m_registeredObjects.Length; ++i)
		{
			for(int j = 0; j < m_registeredObjects[i].Count; ++j)
			{
				m_registeredObjects[i][j].RestoreMaterial();
				
				m_registeredObjects[i][j].renderer.material.color = GetColor((Palette.ColorType)i,paletteB);
			}
		}
	}
	/// <summary>
	/// reachedFinalState starts true and is ANDed with each check. Starting any new expansion
	/// forces it false, so the action cannot stop on that step.
	/// </summary>
	protected override ActionStatus Step(){

		bool reachedFinalState = true;

		// Of the global interpolations, only the corners and the vignette weight gate completion;
		// the palette color interpolations are not checked.
		reachedFinalState &= !(m_interpolateBackgroundTopLeftColor.isActive);
		reachedFinalState &= !(m_interpolateBackgroundTopRightColor.isActive);
		reachedFinalState &= !(m_interpolateBackgroundDownLeftColor.isActive);
		reachedFinalState &= !(m_interpolateBackgroundDownRightColor.isActive);
		
		reachedFinalState &= !(m_interpolateBackgroundVignetteWeight.isActive);
		
		switch (swapMode)
		{
		// Keeps every single object's position and radius in sync with the public fields.
		// Direction xyz is zeroed and w keeps the aspect.
		case SwapMode.General:
			
			for (int i = 0; i < m_registeredObjects.Length; ++i)
			{
				for(int j = 0; j < m_registeredObjects[i].Count; ++j)
				{
					m_registeredObjects[i][j].renderer.material.SetVector(m_swaperPosPropertyId,new Vector4(centerPos.x,centerPos.y,centerPos.z,radius));
					m_registeredObjects[i][j].renderer.material.SetVector(m_swaperVectorPropertyId,new Vector4(0,0,0,camera.aspect));
				}
			}
			
			break;
			
		case SwapMode.PerObject:
			
			// set positions and circle size for each material
			Vector3 screenPosOrigin = camera.WorldToScreenPoint(centerPos);

			// The front is measured in screen pixels: the projected origin, a unit screen
			// direction, and the screen vector out to centerPos + direction*radius.
			Vector3 screenDirection = (camera.WorldToScreenPoint(centerPos+direction) - screenPosOrigin).normalized;
			// Utils.FloatToSign is applied to x and y, with z set to 0 so depth does not move the
			// test point.
			Vector3 screenDirectionSigned = new Vector3(Utils.FloatToSign(screenDirection.x), Utils.FloatToSign(screenDirection.y),0);

			Vector3 screenPosEnd = camera.WorldToScreenPoint(centerPos+direction*radius);
			Vector3 screenPosDirection = screenPosEnd - screenPosOrigin;
			
			switch(expandMode){
			
			//CIRCLE MODE------------------------------------------------------------------
			case ExpandMode.Circle:
				
				// Squared lengths avoid a square root per object. With origin (400,300) and front
				// end (500,300) this is 10000. A test point at (450,350) is 5000 away squared and
				// triggers; one at (460,380) is exactly 10000 and does not.
				float maxRadiusSquared = screenPosDirection.sqrMagnitude;
				for (int i = 0; i < m_registeredObjects.Length; ++i)
				{
					for(int j = 0; j < m_registeredObjects[i].Count; ++j)
					{
						RegisteredObject registeredObject = m_registeredObjects[i][j];
						// Objects already reached are skipped and, in Circle mode, do not affect
						// reachedFinalState.
						if (!registeredObject.reached){
							Vector3 maxScreenPos = camera.WorldToScreenPoint(registeredObject.renderer.bounds.max);
							Vector3 centerScreenPos = camera.WorldToScreenPoint(registeredObject.renderer.bounds.center);
							
							// ext runs from the projected bounds center to the projected max
							// corner. The test point is the center offset by ext, scaled per axis
							// by the negated signed direction.
							Vector3 ext = (maxScreenPos - centerScreenPos);

							// check min radius
							Vector3 nextExt = Vector3.Scale(ext,-screenDirectionSigned);
							Vector3 nextPos = centerScreenPos + nextExt;
							Vector3 nextDist = nextPos - screenPosOrigin;
							if (nextDist.sqrMagnitude < maxRadiusSquared){
								
								// This local hides the radius field. It equals the length used on
								// the next line, so the expansion's start and end come out the
								// same in Circle mode.
								float radius = (nextPos-screenPosOrigin).magnitude;
								
								// Each screen length is laid out horizontally from the screen
								// center at the origin's depth and turned into a world point. The
								// magnitude of that point is what the shader receives as radius.
								Vector3 worldRadiusInPixels = camera.ScreenToWorldPoint(new Vector3((screenPosOrigin - nextPos).magnitude + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								Vector3 worldRadiusInPixelsMax = camera.ScreenToWorldPoint(new Vector3(radius + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								
								float finalRadiusInPixels = worldRadiusInPixels.magnitude;
								float finalRadiusInPixelsMax = worldRadiusInPixelsMax.magnitude;
								
								
								// Marking reached right after Execute keeps later steps from
								// restarting this object's expansion.
								registeredObject.expand.start = finalRadiusInPixels;
								registeredObject.expand.end = finalRadiusInPixelsMax;
								registeredObject.expand.time = objectExpandTime;
								registeredObject.expand.Execute();
								registeredObject.reached = true;

								reachedFinalState = false;
							}
						}
					}
				}
				
				break;
				//-------------------------------------------------------------------------------
				
				
				
				//BAND MODE--------------------------------------------------------------------
			case ExpandMode.Band:
				
				// Band mode uses the unsquared screen length because it is compared with the
				// absolute value of a signed projection.
				float directionMagnitude = screenPosDirection.magnitude;
				// set positions and band size for each material
				for (int i = 0; i < m_registeredObjects.Length; ++i)
				{
					for(int j = 0; j < m_registeredObjects[i].Count; ++j)
					{
						RegisteredObject registeredObject = m_registeredObjects[i][j];
						if (!registeredObject.reached){
							
							
							Vector3 maxScreenPos = camera.WorldToScreenPoint(registeredObject.renderer.bounds.max);
							Vector3 centerScreenPos = camera.WorldToScreenPoint(registeredObject.renderer.bounds.center);

							Vector3 ext = (maxScreenPos - centerScreenPos);
							Vector3 nextExt = Vector3.Scale(ext,-screenDirectionSigned);
							Vector3 nextPos = centerScreenPos + nextExt;
							Vector3 nextDist = nextPos - screenPosOrigin;
							// Signed distance of the test point along the screen direction. For
							// example, with direction (1,0,0) and origin x 100, a test point at x
							// 250 gives 150, which triggers against a screen length of 200. A
							// point at x -150 gives -250 and does not.
							float distance = Vector3.Dot(nextDist,screenDirection);
							if (Mathf.Abs(distance) < directionMagnitude){
								// move external bounds of object to world coords
								Vector3 targetRadiusScreen = centerScreenPos + Vector3.Scale(ext, screenDirectionSigned);
								// targetRadiusScreen is the opposite side of the bounds from the
								// test point. Its projection along the direction becomes the
								// expansion's end.
								float targetRadius = Vector3.Dot(targetRadiusScreen - screenPosOrigin, screenDirection);
								
								Vector3 worldRadiusInPixels = camera.ScreenToWorldPoint(new Vector3(distance + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								Vector3 worldRadiusInPixelsMax = camera.ScreenToWorldPoint(new Vector3(targetRadius + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								
								float finalRadiusInPixels = worldRadiusInPixels.magnitude;
								float finalRadiusInPixelsMax = worldRadiusInPixelsMax.magnitude;
								
								
								registeredObject.expand.start = finalRadiusInPixels;
								registeredObject.expand.end = finalRadiusInPixelsMax;
								registeredObject.expand.time = objectExpandTime;
								registeredObject.expand.Execute();								
								registeredObject.reached = true;
								
								reachedFinalState = false;
							}
						}else{
							// Reached objects hold the action open until their expansion finishes.
							reachedFinalState &= !registeredObject.expand.isActive;
						}
					}

					for(int j = 0; j < m_registeredObjectsBunch[i].Count; ++j)
					{
						RegisteredObjectsBunch registeredObjects = m_registeredObjectsBunch[i][j];
						
						
						if (!registeredObjects.reached){
							
							
							// A bunch is tested as one box, the union of its renderers' bounds.
							Bounds bounds = registeredObjects.GetBounds();
							Vector3 maxScreenPos = camera.WorldToScreenPoint(bounds.max);
							Vector3 centerScreenPos = camera.WorldToScreenPoint(bounds.center);
							
							Vector3 ext = (maxScreenPos - centerScreenPos);
							Vector3 nextExt = Vector3.Scale(ext,-screenDirectionSigned);
							Vector3 nextPos = centerScreenPos + nextExt;
							Vector3 nextDist = nextPos - screenPosOrigin;
							float distance = Vector3.Dot(nextDist,screenDirection);
							if (Mathf.Abs(distance) < directionMagnitude){
								// move external bounds of object to world coords
								Vector3 targetRadiusScreen = centerScreenPos + Vector3.Scale(ext, screenDirectionSigned);
								float targetRadius = Vector3.Dot(targetRadiusScreen - screenPosOrigin, screenDirection);
								
								Vector3 worldRadiusInPixels = camera.ScreenToWorldPoint(new Vector3(distance + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								Vector3 worldRadiusInPixelsMax = camera.ScreenToWorldPoint(new Vector3(targetRadius + camera.pixelWidth*0.5f,camera.pixelHeight*0.5f,screenPosOrigin.z));
								
								float finalRadiusInPixels = worldRadiusInPixels.magnitude;
								float finalRadiusInPixelsMax = worldRadiusInPixelsMax.magnitude;
								
								
								float expandTime = objectExpandTime;

								// One interpolation drives every renderer in the bunch with the
								// same radius.
								registeredObjects.Expand(finalRadiusInPixels,finalRadiusInPixelsMax,expandTime);

								registeredObjects.reached = true;
								
								reachedFinalState = false;
							}
						}else{
							reachedFinalState &= !registeredObjects.IsExpanding();
						}
					}
				}
				break;
				//------------------------------------------------------------------------------
				
			}
			break;
		}
		// Returns Stopped only when accumulated time is at least waitTime and every checked
		// interpolation is idle. With waitTime 5 and all expansions done by 1.2 seconds, Step
		// still returns Started until 5 seconds.
		return (m_acccumTime>=waitTime && reachedFinalState?ActionStatus.Stopped:ActionStatus.Started);
	}
	#endregion

	/// <summary>
	/// Maps a slot index back to a palette field. Any ColorType not listed here yields black.
	/// </summary>
	public static Color GetColor(Palette.ColorType colorToSwap,Palette palette){
		switch(colorToSwap){
		case Palette.ColorType.Player1:
			return palette.player1;
		case Palette.ColorType.Player2:
			return palette.player2;
		case Palette.ColorType.Player3:
			return palette.player3;
		case Palette.ColorType.Player4:
			return palette.player4;
		case Palette.ColorType.Special:
			return palette.special;
		case Palette.ColorType.Attack:
			return palette.attack;
		case Palette.ColorType.Background:
			return palette.background;
		case Palette.ColorType.Enemy:
			return palette.enemy;
		}

		return Color.black;
	}

	void SetCircleMode(Vector3 origin){

	}

	#region classes
	// --registered objects
	
	class RegisteredObject{
		/// <summary>
		/// Pairs one renderer with the material it had before the swap and its own radius
		/// expansion. reached marks that Step has already started that expansion.
		/// </summary>
		public Material originalMaterial;
		public Renderer renderer;

		public ExpandMaterialRadius expand;
		public bool reached = false;

		public RegisteredObject(GameObject gameObject,StyleSwapperAction styleSwaper) : this(gameObject.GetComponent<Renderer>(),styleSwaper) {}

		public RegisteredObject(Renderer renderer,StyleSwapperAction styleSwaper){
			this.renderer = renderer;
			this.originalMaterial = null;
			// Placeholder expansion from 0 to 1 over 0.8 seconds. Step overwrites start, end and
			// time before each Execute.
			expand = new ExpandMaterialRadius(styleSwaper,renderer,Vector3.zero,0,1,0.8f,expandStyle);
			reached = false;
		}
		
		// set material it is Illusion
		public void SetSwapMaterial(Material material){
			// Each call must be followed by RestoreMaterial before the next one, since a second
			// call would save the swap material as the original.
			originalMaterial = renderer.material;
			renderer.material = material;
			reached = false;
		}
		
		// restore original material in Illusion
		public void RestoreMaterial(){
			// Depends on SetSwapMaterial having run first; otherwise null is assigned to the
			// renderer.
			renderer.material = originalMaterial;
			originalMaterial = null;
		}
	}


	/// <summary>
	/// Treats a group of renderers as one target for the reach test. originalMaterials stays
	/// index-aligned with renderers for restoring.
	/// </summary>
	public class RegisteredObjectsBunch{
		public List<Material> originalMaterials;
		public List<Renderer> renderers;
		
		ExpandBunchRadius m_expand;
		
		public bool reached = false;
		
		public RegisteredObjectsBunch(List<Renderer> renderers,StyleSwapperAction styleSwaper){
			this.renderers = renderers;
			// Adds one null slot per renderer so SetSwapMaterial can index by position.
			this.originalMaterials = new List<Material>(renderers.Count+2);
			
			for(int i = 0; i < renderers.Count; ++i)
			{
				originalMaterials.Add(null);
			}

			m_expand = new ExpandBunchRadius(styleSwaper,renderers,Vector3.zero,0,1,0.8f,expandStyle);
			reached = false;
		}

		public void Add(Renderer renderer){
			renderers.Add(renderer);
			originalMaterials.Add(null);
		}
		
		/// <summary>
		/// Removes the renderer wherever it sits but drops the last material slot. The two lists
		/// keep equal length only when the renderer was present. Call this between swaps, since
		/// saved materials are matched by position.
		/// </summary>
		public void Remove(Renderer renderer){
			renderers.Remove(renderer);
			originalMaterials.RemoveAt(originalMaterials.Count-1);
		}

		public void Clear(){
			renderers.Clear();
			originalMaterials.Clear();
		}

		/// <summary>
		/// Sets new endpoints and duration; ExecuteNow then starts the shared interpolation.
		/// </summary>
		public void Expand(float start,float end,float time){
			m_expand.Set(start,end);
			m_expand.time = time;
			m_expand.ExecuteNow();
		}

		public bool IsExpanding(){
			return m_expand.isActive;
		}
		
		// set material it is Illusion
		public void SetSwapMaterial(Material material){
			int n = renderers.Count;
			for(int i = 0; i < n; ++i)
			{
				originalMaterials[i] = renderers[i].material;
				renderers[i].material = material;
			}
			
			// Hands the expansion the same list reference and clears reached, so Step tests the
			// bunch again.
			m_expand.renderers = renderers;
			reached = false;
		}
		
		// restore original material in Illusion
		public void RestoreMaterial(){
			int n = renderers.Count;
			for(int i = 0; i < n; ++i)
			{
				renderers[i].material = originalMaterials[i];
				originalMaterials[i] = null;
			}
		}

		/// <summary>
		/// Builds the union of all renderer bounds per axis. Boxes spanning x 0..2 and 5..6 give
		/// center x 3 and size x 6. With no renderers the extremes stay infinite, so center and
		/// size are not finite.
		/// </summary>
		public Bounds GetBounds(){
			float minX = float.PositiveInfinity;
			float minY = float.PositiveInfinity;
			float minZ = float.PositiveInfinity;			
			float maxX = float.NegativeInfinity;			
			float maxY = float.NegativeInfinity;			
			float maxZ = float.NegativeInfinity;
			
			int n = renderers.Count;
			for(int i = 0; i < n; ++i)
			{
				minX = Mathf.Min(minX,renderers[i].bounds.min.x);
				minY = Mathf.Min(minY,renderers[i].bounds.min.y);
				minZ = Mathf.Min(minZ,renderers[i].bounds.min.z);
				maxX = Mathf.Max(maxX,renderers[i].bounds.max.x);
				maxY = Mathf.Max(maxY,renderers[i].bounds.max.y);
				maxZ = Mathf.Max(maxZ,renderers[i].bounds.max.z);
			}
			
			Vector3 center = new Vector3(minX+maxX,minY+maxY,minZ+maxZ)*0.5f;
			Vector3 size = new Vector3(maxX-minX,maxY-minY,maxZ-minZ);
			Bounds b = new Bounds(center,size);

			return b;
		}
	}

	#endregion

	#region auxiliar actions


	/// <summary>
	/// Easing shared by every per-renderer and per-bunch expansion constructor.
	/// </summary>
	static Ease expandStyle = Ease.OutQuintic;

	/// <summary>
	/// Per-renderer radius interpolation whose current val is written into w of the position vector
	/// on each step.
	/// </summary>
	class ExpandMaterialRadius : lemon.FloatInterpolation {

		public Vector3 center;
		public Renderer renderer;
		public StyleSwapperAction styleSwaper;
		
		public ExpandMaterialRadius(StyleSwapperAction styleSwaper,Renderer renderer,Vector3 center,float start, float end,float time,Ease ease):
		base(start,end,time,ease)
		{
			this.styleSwaper = styleSwaper;
			this.center = center;
			this.renderer = renderer;
		}
		protected override void OnStart(){
			base.OnStart();
			// Opens the area at radius 0 as the expansion begins.
			renderer.material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,0));
		}
		protected override void OnFinish(){
			base.OnFinish();
			// Ends at 1.2 times the final value, so a val of 2.5 is written as 3.0.
			renderer.material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val*1.2f));
		}
		protected override void OnStop(){
			Stop();
			// Leaves the radius at whatever value the interpolation had reached.
			renderer.material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val));
		}
		protected override ActionStatus Step()
		{
			// Unity does not clear Transform.hasChanged by itself, so once set, this recompute
			// runs each step until other code resets the flag. It repeats the band-mode projection
			// whatever expandMode is, re-aiming start and end at the object's current screen
			// bounds.
			if (renderer.transform.hasChanged)
			{
				Vector3 screenPosOrigin = styleSwaper.camera.WorldToScreenPoint(styleSwaper.centerPos);
				Vector3 screenDirection = (styleSwaper.camera.WorldToScreenPoint(styleSwaper.centerPos+styleSwaper.direction) - screenPosOrigin).normalized;
				Vector3 screenDirectionSigned = new Vector3(Utils.FloatToSign(screenDirection.x), Utils.FloatToSign(screenDirection.y),0);
				
				// min
				Vector3 maxScreenPos = styleSwaper.camera.WorldToScreenPoint(renderer.bounds.max);
				Vector3 centerScreenPos = styleSwaper.camera.WorldToScreenPoint(renderer.bounds.center);
				
				Vector3 ext = (maxScreenPos - centerScreenPos);
				Vector3 nextExt = Vector3.Scale(ext,-screenDirectionSigned);
				Vector3 nextPos = centerScreenPos + nextExt;
				Vector3 nextDist = nextPos - screenPosOrigin;
				float distance = Vector3.Dot(nextDist,screenDirection);
				
				// move external bounds of object to world coords
				Vector3 targetRadiusScreen = centerScreenPos + Vector3.Scale(ext, screenDirectionSigned);
				float targetRadius = Vector3.Dot(targetRadiusScreen - screenPosOrigin, screenDirection);
				
				Vector3 worldRadiusInPixels = styleSwaper.camera.ScreenToWorldPoint(new Vector3(distance + styleSwaper.camera.pixelWidth*0.5f,styleSwaper.camera.pixelHeight*0.5f,screenPosOrigin.z));
				Vector3 worldRadiusInPixelsMax = styleSwaper.camera.ScreenToWorldPoint(new Vector3(targetRadius + styleSwaper.camera.pixelWidth*0.5f,styleSwaper.camera.pixelHeight*0.5f,screenPosOrigin.z));
				
				float finalRadiusInPixels = worldRadiusInPixels.magnitude;
				float finalRadiusInPixelsMax = worldRadiusInPixelsMax.magnitude;
				start = finalRadiusInPixels;
				end = finalRadiusInPixelsMax;
			}

			// The base step advances val first, so the value written afterwards is current.
			ActionStatus ret = base.Step();
			renderer.material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val));
			return ret;
		}
	}

	/// <summary>
	/// Bunch counterpart: every renderer in the list gets the same val, and the endpoints set by
	/// Expand are not recomputed during the run.
	/// </summary>
	class ExpandBunchRadius : lemon.FloatInterpolation {
		
		public Vector3 center;
		public List<Renderer> renderers;
		public StyleSwapperAction styleSwaper;

		public ExpandBunchRadius(StyleSwapperAction styleSwaper,List<Renderer> renderers,Vector3 center,float start, float end,float time,Ease ease):
		base(start,end,time,ease)
		{
			this.styleSwaper = styleSwaper;
			this.center = center;
			this.renderers = renderers;
		}
		protected override void OnStart(){
			base.OnStart();

			for(int i = 0,n=renderers.Count; i < n; ++i)
			{
				renderers[i].material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,0));
			}
		}
		protected override void OnFinish(){
			base.OnFinish();
			for(int i = 0,n=renderers.Count; i < n; ++i)
			{
				// Same 1.2 overshoot as the single-renderer version, applied to every renderer in
				// the bunch.
				renderers[i].material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val*1.2f));
			}
		}
		protected override void OnStop(){
			Stop();
			for(int i = 0,n=renderers.Count; i < n; ++i)
			{
				renderers[i].material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val));
			}
		}
		protected override ActionStatus Step()
		{
			ActionStatus ret = base.Step();

			for(int i = 0,n=renderers.Count; i < n; ++i)
			{
				renderers[i].material.SetVector(styleSwaper.m_swaperPosPropertyId,new Vector4(styleSwaper.centerPos.x,styleSwaper.centerPos.y,styleSwaper.centerPos.z,val));
			}
			return ret;
		}
	}
	#endregion
}
