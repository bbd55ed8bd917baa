/*
 * Runs a pooled laser turret enemy. DoUpdate steps a state machine, and each state waits for
 * m_actionAnimation to finish before moving on. Appearing grows the body and shows a faint beam up
 * to the nearest wall, and ReadyToFire starts one full turn with a looping sound. While firing,
 * UpdateBeam resizes the beam each frame and hits players and platforms in its path. Dying shrinks
 * the parts, then calls the base Die and Remove, which returns the instance to the pool. Init must
 * run before DoUpdate, and Reset rebuilds the shapes for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

using lemon;
using lemon.flat;

namespace flatHeroes{
public class Beamer : Enemy {

	/// <summary>
	/// Appearing → ReadyToFire → FiringMaLazor → Dying in DoUpdate.
	/// </summary>
	enum State{Appearing, ReadyToFire, FiringMaLazor, Dying, Off}

    //Layers
    int m_wallLayer;
    /// <summary>
    /// Layer fields hold bit masks (1 &lt;&lt; layer index) so they can be OR-ed into cast masks.
    /// </summary>
    int m_platformLayer;
    int m_enemiesCollideWithEnemiesLayer;

    int m_playerLayer;
    int m_playerGhostLayer;

	//Shapes
	Circle m_circle;
	QuadBeam m_quadBeam;
	Quadrilateral m_quadPointer;
	Circle m_outterCircle;

	/// <summary>
	/// m_appearTime is the outer ring fill time; m_turnTime is the seconds for one full beam
	/// rotation.
	/// </summary>
	float m_appearTime = 0.8f;
	float m_turnTime = 8;

	float m_pointerWidth = 0.01f;
	float m_pointerLength = 0.08f;
	float m_innerCircleRadius = 0.08f;
	float m_beamWidth = 0.02f;

    Vector3     m_initialPosition;
    /// <summary>
    /// Quick beamers skip the anticipation step when appearing.
    /// </summary>
    bool        m_quickBeamer = false;

    float m_lastParticleEmittedTime;
	/// <summary>
	/// Caps collision particle spawns at about one every 1/30 s.
	/// </summary>
	int m_particlesPerSecond = 30;

	ActionList m_actionAnimation = new ActionList();

    AudioSource m_rayLoopSource;

	State m_currentState;

    VolumeInterpolation m_volumeInterpolation;
    DelayedAction       m_fadeOutVolumeAction;

    public float    fadeOutLoopSoundTime    = 0.2f;
    public Ease     fadeOutLoopSoundEase    = Ease.OutQuad;

    //-------------------------------------------------------------------------------------------- 
    public override void Init (){

        m_playerLayer   = 1 << LayerMask.NameToLayer("Player");
        m_playerGhostLayer   = 1 << LayerMask.NameToLayer("PlayerGhost");

        m_wallLayer      = 1 << LayerMask.NameToLayer("WallLayer");
        m_platformLayer     = 1 << LayerMask.NameToLayer("PlatformLayer");
        m_enemiesCollideWithEnemiesLayer     = 1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies");

		m_circle = Circle.GenerateGameObject();
		m_circle.name = "beamer centre";
		m_circle.transform.parent = transform;
		m_circle.transform.localPosition = Vector3.zero;
		m_circle.transform.localRotation = Quaternion.identity;
		m_circle.GetComponent<Renderer>().sharedMaterial = ShaderUtilsFlatHeroes.defaultEnemies;


		m_quadPointer = Quadrilateral.GenerateGameObject();
		m_quadPointer.name = "beamer quadPointer";
		m_quadPointer.transform.parent = m_circle.transform;
		m_quadPointer.transform.localPosition = new Vector3(m_beamWidth+m_pointerWidth, 0.247f, 0);
		m_quadPointer.transform.localRotation = Quaternion.identity;
		m_quadPointer.GetComponent<Renderer>().sharedMaterial = ShaderUtilsFlatHeroes.defaultEnemies;


		m_quadBeam = QuadBeam.GenerateGameObject();
		m_quadBeam.name = "beamer quadBeam";
		m_quadBeam.Init(50, 2);
		m_quadBeam.AddOffset(Vector3.up);
        m_quadBeam.name = "bomberman bomb quad";
        m_quadBeam.sparkDensity = 0;
        m_quadBeam.sparksExtension = 0.2f;
        m_quadBeam.sparkSize = 2;
		m_quadBeam.transform.parent = m_circle.transform;
		m_quadBeam.transform.localPosition = Vector3.forward*0.001f;
		m_quadBeam.transform.localRotation = Quaternion.identity;
       	// Assigning .material gives this beam its own material instance, so its color changes
       	// don't affect other renderers.
       	m_quadBeam.GetComponent<Renderer>().material = new Material(ShaderUtilsFlatHeroes.defaultDangerFakedAlphaShader );


		m_outterCircle = Circle.GenerateGameObject();
		m_outterCircle.name = "beamer circle";
		m_outterCircle.transform.parent = transform;
		m_outterCircle.transform.localPosition = Vector3.zero;
		m_outterCircle.transform.localRotation = Quaternion.Euler(-Vector3.forward*8);
		m_outterCircle.THISISFUCKINGJOSE2 = true;
		m_outterCircle.GetComponent<Renderer>().sharedMaterial = ShaderUtilsFlatHeroes.defaultEnemies;

        // The volume fade has no target yet; ReadyToFire points it at the ray loop source and sets
        // the delay.
        m_volumeInterpolation = new VolumeInterpolation(null, 0, fadeOutLoopSoundTime, fadeOutLoopSoundEase);
        m_fadeOutVolumeAction = new DelayedAction(m_volumeInterpolation, 0);

		base.Init();
	}

	//-------------------------------------------------------------------------------------------- 
	public void BeQuickBeamer(){
		// OnSpawn clears this flag, so it only takes effect when called after spawning.
		m_quickBeamer = true;
	}

    //--------------------------------------------------------------------------------------------
    public override bool OnSpawn(float spawnedWithDelay){
        m_quickBeamer       = false;
        // The stored spawn point is the centre for the jitter in UpdateBeam.
        m_initialPosition   = transform.position;
        return base.OnSpawn(spawnedWithDelay);
    }

	//-------------------------------------------------------------------------------------------- 
	void InitCircle(){
		// Full ring between radii 0.25 and 0.3; ReadyToFire later animates its space.
		m_outterCircle.numSegments = 32;
		m_outterCircle.outRadius = 0.3f;
		m_outterCircle.inRadius = 0.25f;
		m_outterCircle.space = Mathf.PI*2;
		m_outterCircle.Init(false);
	}

    //--------------------------------------------------------------------------------------------
    public override void Reset(){

    	// Each shape is rebuilt only if Init already created it, so Reset can run earlier without
    	// touching missing objects.
    	if(m_outterCircle != null){
    		InitCircle();
    	}

        m_currentState = State.Appearing;
        if(m_circle != null)
        {
        	m_circle.numSegments = 16;
			m_circle.outRadius = m_innerCircleRadius;
			m_circle.inRadius = 0;
			m_circle.space = 0;
			m_circle.Init(false);

			m_circle.transform.localRotation = Quaternion.identity;
        	// The body starts near zero scale; the appear animation grows it to one.
        	m_circle.transform.localScale = Vector3.one * 0.001f;
        }
        if(m_quadPointer != null){
        	m_quadPointer.SetShapeSquare(1);
			m_quadPointer.AddOffset(Vector3.up*1f);
			m_quadPointer.transform.localScale = new Vector3(m_pointerWidth, 0.01f, 0.01f); 
        }
        if(m_quadBeam != null){
        	m_quadBeam.SetSineFrame(0, 0, 0);
			m_quadBeam.transform.localScale = new Vector3(m_beamWidth, 0.01f, 0.01f);
        }
        if(m_outterCircle != null){
        	SetColor(StyleManager.Get().GetEnemyColour());
        }
        m_actionAnimation.Stop();
        // Stops any ray loop left from earlier use before the base reset.
        StopRaySoundLoop();
        base.Reset();

    }

    //--------------------------------------------------------------------------------------------
    public override void Freeze(){
		m_actionAnimation.Stop();
        base.Freeze();
    }

    //--------------------------------------------------------------------------------------------    
    protected override Action GetAppearSoundAction(){
        return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.BeamerAppear, this.gameObject );
    }

    //--------------------------------------------------------------------------------------------
    public void DoUpdate(){
        if(!initialized) return;

        //Scale update
        BasicUpdate();

        if(m_hideAction.IsActive() || m_fronzen)
            return;

		switch (m_currentState)
		{
			case State.Appearing :
                // The list is rebuilt on every appearance, since the pooled instance is reused.
                m_actionAnimation.Stop();
                m_actionAnimation.Clear();

                if(!m_quickBeamer){
                    m_actionAnimation.Add(GetAnticipationAction());
                }
				
				m_actionAnimation.Add( new ScaleInterpolation( m_circle.transform, Vector3.one, 0.2f, Ease.OutBack ));
				m_actionAnimation.Add( new ScaleInterpolation( m_quadPointer.transform, new Vector3(m_pointerWidth, m_pointerLength, 0.01f), 0.2f, Ease.OutBack ));
				// ActionList runs these steps one after another: anticipation (unless quick),
				// body, pointer, ring fill, beam, color, then a 0.1 s wait.
				m_actionAnimation.Add( m_outterCircle.AutoFill(m_appearTime, Mathf.PI*2, 0, Ease.OutSin));


				Color targetColor = StyleManager.Get().GetAttackColor(-1);
				// The beam first shows the attack color at alpha 0.3 as a warning, then steps 434
				// take it to full color over 0.1 s.
				m_quadBeam.color = new Color(targetColor.r, targetColor.g, targetColor.b, 0.3f);
				RaycastHit hit;
				if(Physics.Raycast(transform.position, m_circle.transform.up, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer)){
					// The y scale is half the hit distance, matching the beam sizing in
					// UpdateBeam. Example: a wall 3 units away gives 1.5. With no hit, the beam
					// grow step is left out.
					Vector3 finalScale = new Vector3(m_beamWidth*0.5f, hit.distance*0.5f, 1);
					m_actionAnimation.Add( new ScaleInterpolation( m_quadBeam.transform, finalScale, 0.5f, Ease.Explosion ));
				}
				m_actionAnimation.Add( new LemonObject.ColorObjectInterpolation( m_quadBeam, targetColor, 0.1f, Ease.InCirc ));
				m_actionAnimation.Add( new WaitAction(0.1f) );
                m_actionAnimation.Execute();
                m_currentState = State.ReadyToFire;

                break;

			case State.ReadyToFire :
                if(!m_actionAnimation.isActive){

                    m_actionAnimation.Stop();
                    m_actionAnimation.Clear();

					ActionParallelList lista = new ActionParallelList();
					// Rotates from the current angle by -360 degrees about z over m_turnTime, so
					// the beam makes exactly one clockwise turn.
					var interpolation = new RotationInterpolationEuler(m_circle.transform, Vector3.forward, -Vector3.forward*360, m_turnTime, Ease.Linear );
					interpolation.useCurrentValueAsStart = true;
					lista.Add( interpolation );
					// The ring's space runs 0 to 2π over the same time, showing the turn's
					// progress.
					lista.Add( new Circle.SpaceInterpolation(m_outterCircle, 0, Mathf.PI*2, m_turnTime, Ease.Linear ) );

					m_actionAnimation.Add(lista);
					m_actionAnimation.Execute();
					m_currentState = State.FiringMaLazor;

                    m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerLaunch, this.gameObject );
                    // The loop source is kept so StopRaySoundLoop can end it later.
                    m_rayLoopSource = m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerRayLoop, this.gameObject, true);
                    m_rayLoopSource.loop = true;

                    m_volumeInterpolation.target = m_rayLoopSource;
                    // The fade is delayed until its own length before the turn ends. Example: 8 −
                    // 0.2 = 7.8 s, so the loop fades over the final 0.2 s.
                    m_fadeOutVolumeAction.delayTime = m_turnTime - m_volumeInterpolation.time;
                    m_fadeOutVolumeAction.Execute();

                }
				break;

			case State.FiringMaLazor :

				UpdateBeam();
				// Time-based sine noise animates the beam while firing.
				m_quadBeam.SetSineFrameWithNoise(-Time.time*10, 0.15f, 5, -Time.time*5, 0.2f, 50);

				// The finished rotation is what ends the firing state.
				if(!m_actionAnimation.isActive){

					DoDieAnimation();
                    StopRaySoundLoop();
					m_currentState = State.Dying;

				}
				break;

			case State.Dying :

				if(!m_actionAnimation.isActive){
                    m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.BeamerRayDisappear, this.gameObject);
					// base.Die is called directly with no player, since this class's own Die
					// override does nothing; this is the only shown way the beamer dies.
					base.Die(null, -1, DieCause.Unknown);
					Remove();
				}
				break;

		}

    }

    //--------------------------------------------------------------------------------------------
    void StopRaySoundLoop(){
        if(m_rayLoopSource != null){
            m_rayLoopSource.Stop();
            m_rayLoopSource.loop = false;
        }
        // The reference is cleared, so repeated calls do nothing.
        m_rayLoopSource = null;
    }

	//-------------------------------------------------------------------------------------------- 
	void DoDieAnimation(){
		m_actionAnimation.Stop();
		m_actionAnimation.Clear();

		ActionParallelList dieAnimationList = new ActionParallelList();
		// Beam shrinks at once. The pointer shrinks after 0.1 s and the body expands to 1.5 ×
		// inner radius (0.12) after 0.4 s.
		dieAnimationList.Add( new ScaleInterpolation( m_quadBeam.transform, new Vector3(m_beamWidth, 0, 1), 0.3f, Ease.InSin));

		float bigCircleFinalScale = m_innerCircleRadius*1.5f;
		dieAnimationList.AddWithDelay( m_circle.Expand(0, m_innerCircleRadius, bigCircleFinalScale, bigCircleFinalScale, 0.3f, 0.7f, 0.2f, Ease.Explosion), 0.4f );
		dieAnimationList.AddWithDelay( new ScaleInterpolation( m_quadPointer.transform, new Vector3(m_pointerWidth, 0, 1), 0.3f, Ease.InQuad), 0.1f);
		m_actionAnimation.Add( dieAnimationList );
		m_actionAnimation.Execute();
	}

	//-------------------------------------------------------------------------------------------- 
	void UpdateBeam(){
		
		RaycastHit hit;
		float projectileMultiplier = 4;
		float playerMultiplier = 3;

		// A sphere cast of radius 0.08 (0.02 × 4) finds the beam's end against walls, platforms,
		// colliding enemies and player ghosts. Without a hit, the whole frame's beam work is
		// skipped.
		if(Physics.SphereCast(transform.position, m_beamWidth*projectileMultiplier, m_circle.transform.up, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer | m_enemiesCollideWithEnemiesLayer | m_playerGhostLayer)){
			// The extra half radius stretches the beam to the sphere's edge. Example: distance 2
			// gives y scale 1 + 0.04.
			m_quadBeam.transform.localScale = new Vector3(m_beamWidth, hit.distance*0.5f + m_beamWidth*projectileMultiplier*0.5f, 1);
            if(!extraEnemy){
				// Shakes the body by 0.002 around its spawn point while firing; extra enemies
				// don't shake.
				transform.position = m_initialPosition + new Vector3(Mathf.Sin((Time.time + 2.5154f)*80) , Mathf.Cos(Time.time*80))*0.002f;
			}

            if(Time.time - m_lastParticleEmittedTime > 1.0f / m_particlesPerSecond){
                m_lastParticleEmittedTime = Time.time;
                CollisionParticles particles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
                particles.Setup(hit.point, hit.normal, Game.Get().GetScenarioArea().GetScenarioElementColor(hit.collider));

			    if(hit.collider.CompareTag(Platform.platformTag)){
			    	// Platforms hit by the beam get a small velocity push along the beam, applied
			    	// once per particle tick.
			    	hit.collider.GetComponent<Rigidbody>().AddForceAtPosition(m_circle.transform.up * 0.1f, hit.point, ForceMode.VelocityChange);
			    }

            }



			// Players are checked with a thinner radius (0.06) and only up to the first hit
			// distance, so a wall blocks the beam.
			RaycastHit[] players = Physics.SphereCastAll(transform.position, m_beamWidth*playerMultiplier, m_circle.transform.up, hit.distance, m_playerLayer);
			foreach (RaycastHit player in players)
			{
				if(player.collider.CompareTag(PlayerStats.playerTag)){
					//kill
					PlayerStats stats = player.collider.GetComponent<PlayerStats>(); 
					if(stats.IsAlive()){

						float power = 1;
						float upPower = 0.5f;


						stats.Hit( PlayerStats.KillCause.Enemy );
						GameObject[] chunks = stats.c_dieAndRespawn.chunks;

						Vector3 upPush = m_circle.transform.up * upPower;

						for(int i = 0; i < chunks.Length; ++i ){
							Rigidbody childRBody = chunks[i].GetComponent<Rigidbody>();
							Vector3 chunkOffset = childRBody.transform.position - transform.position;

		                    // Each death chunk is pushed sideways away from the beam line at speed
		                    // 1, depending on which side it lies, plus 0.5 along the beam.
		                    childRBody.velocity += m_circle.transform.right * Mathf.Sign( Vector3.Dot(chunkOffset.normalized, m_circle.transform.right) ) * power + upPush;

						}
					}
				}
			}

		}
	}

    //--------------------------------------------------------------------------------------------
    public override float GetAwesomeScore(){
        // An active beam counts 5 toward the awesome score.
        if(m_currentState == State.FiringMaLazor){
            return 5;
        }
        return base.GetAwesomeScore();
    }

	//--------------------------------------------------------------------------------------------
    public void Pause(){
        // Pause and Resume affect only the animation list.
        m_actionAnimation.Pause();
    }

    //--------------------------------------------------------------------------------------------
    public void Resume(){
        m_actionAnimation.Resume();
    }

	//-------------------------------------------------------------------------------------------- 
	public override void Die (PlayerStats player, int attackID, DieCause dieCause){
    }

 	//-------------------------------------------------------------------------------------------- 
	public override void SetColor(Color color){

		// Before Init there are no shapes to color.
		if(m_circle == null)
			return;
		
		base.SetColor(color);
	}

    //--------------------------------------------------------------------------------------------
    public override void Remove(){
        base.Remove();

        m_actionAnimation.Stop();
        
        StopRaySoundLoop();
        // Stops animation and sound before the instance goes back to the pool for reuse.
        InstancePoolManager<Beamer>.Get().AddInstanceToPool(this);
    }

}//end of class
}//end of namespace
