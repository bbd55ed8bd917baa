/*
 * Runs a hanging boss built from concentric rings. Init creates one Circle per hit point, chained
 * by spring joints to a fixed world point, plus hidden debris circles and a prebuilt explosion
 * sequence. DoUpdate is called from outside each frame and drives a state machine: Init, then
 * Appearing, then a loop of Attacking and Weak. Attacking throws balls, and a big bomb every
 * fourth throw; Weak is the only state in which Die accepts a player hit. Each accepted hit strips
 * the outermost ring and makes the next round longer and faster, and the last hit plays the
 * explosion before the boss returns itself to the instance pool.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.flat;

namespace flatHeroes{
public class HangingBoss:EnemyBoss{
	/// <summary>
	/// Dispatched when the final hit lands in DoDie, just before the state becomes Dying.
	/// </summary>
	public static lemon.Event onBeaten=new lemon.Event();
	/// <summary>
	/// Dispatched on every accepted DamagedBySelfBomb call, including calls that only remove a hit
	/// point.
	/// </summary>
	public static lemon.Event onDestroyedBySelfBomb=new lemon.Event();
	/// <summary>
	/// Also the number of rings and joints; at hp hit points, ring hp-1 is the outermost one left.
	/// </summary>
	int m_maxHitPoints=4;
	int m_currentHitPoints;
	
	/// <summary>
	/// GetOutRadius subtracts m_radiusMultiplier per lost point, giving 1.8, 1.55, 1.3 and 1.05 for
	/// 4 down to 1 points.
	/// </summary>
	float m_defaultRadius=1.8f;
	float m_radiusMultiplier=0.25f;
	float m_speedOnHit=10;
	/// <summary>
	/// Weak lasts m_weakTime minus m_weakTimeMultiplier per lost point: 18.5s at 3 points, 17s at 2
	/// and 15.5s at 1.
	/// </summary>
	float m_weakTime=20;
	float m_weakTimeMultiplier=1.5f;
	float m_numBombs=3;
	float m_numBombsMultiplier=2.5f;
	/// <summary>
	/// The pause after each throw is m_bombTime minus m_bombTimeMultiplier per lost point (1.55s,
	/// 1.3s, 1.05s), plus one second after a big bomb.
	/// </summary>
	float m_bombTime=1.8f;
	float m_bombTimeMultiplier=0.25f;
	float m_timer;
	int m_numBombsSpawned=0;
	/// <summary>
	/// Rebuilt by GetReadyToAttack with one entry per bomb in the round; SpawnBall turns each entry
	/// into a side.
	/// </summary>
	RandomIndexArray m_bombDirections;
	Circle[]c_circle;
	ConcentricCircles m_circlesToDeintegrate;
	/// <summary>
	/// Joint i sits on ring i, except the last joint, which lives on the boss's own GameObject.
	/// </summary>
	SpringJoint[]c_springJoints;
	float m_circleSpacing=0.1f;
	/// <summary>
	/// Read in the Init state; AttackUpwards raises this anchor and then restores it.
	/// </summary>
	Vector3 m_defaultAnchor;
	Rigidbody m_rigidbody;
	bool m_hasBeenAngered=false;
	/// <summary>
	/// Accumulates only once the boss is angered, at one hit point or in red mode; otherwise it
	/// decays toward zero.
	/// </summary>
	float m_exploitTimer=0;

	float m_bombForceX=5f;
	float m_bombForceY=5f;

	ActionParallelList m_explodeAction;
	ConcentricCircles.AddExplosionAction m_explosionInCircles;
	/// <summary>
	/// Holds the appear, colour, pacing, hit and death sequences. The states advance on its
	/// isActive, so each new sequence first calls Stop and Clear on it.
	/// </summary>
	ActionList m_actionAnimation=new ActionList();

	enum State{
		Init,
		Appearing,
		Attacking,
		Weak,
		Dying,
	}

	State m_state;



	/// <summary>
	/// Rings start at full size here; Reset later shrinks them to zero until the Init state grows
	/// them back.
	/// </summary>
	public override void Init(){
		c_springJoints=new SpringJoint[m_maxHitPoints];
		c_circle=new Circle[m_maxHitPoints];
		//circles
		for(int i=0;i<c_circle.Length;i++){
			Circle circle=Circle.GenerateGameObject();
			circle.name="HangingBoss circle "+i;
			circle.transform.position=transform.position;
			circle.numSegments=128;
			circle.inRadius=0f;
			circle.outRadius=m_defaultRadius;
			circle.space=0f;
			circle.Init();
			c_circle[i]=circle;
		}
		//springs
		for(int i=0;i<c_circle.Length;i++){
			// Only the last ring is parented to the boss, and its joint is on the boss itself, so
			// the boss is the top body of the chain.
			if(i==c_circle.Length-1){
				SpringJoint springJoint=gameObject.AddComponent<SpringJoint>();
				springJoint.spring=6000;
				springJoint.damper=200;
				springJoint.maxDistance=0;
				springJoint.minDistance=0;
				c_springJoints[i]=springJoint;

				c_circle[i].transform.parent=transform;
			}else{
				c_circle[i].gameObject.AddComponent<Rigidbody>();

				SpringJoint springJoint=c_circle[i].gameObject.AddComponent<SpringJoint>();
				springJoint.spring=6000;
				springJoint.damper=200;
				springJoint.maxDistance=0;
				springJoint.minDistance=0;
				c_springJoints[i]=springJoint;
			}
		}
		//circle to break
		m_circlesToDeintegrate=ConcentricCircles.GenerateGameObject();
		m_circlesToDeintegrate.numRows=4;
		m_circlesToDeintegrate.minCircleRadius=0.12f;
		m_circlesToDeintegrate.maxCircleRadius=0.22f;
		m_circlesToDeintegrate.distancePerCircle=0.2f;
		m_circlesToDeintegrate.Init();
		m_circlesToDeintegrate.transform.SetParentAndReset(transform);
		m_circlesToDeintegrate.transform.localScale=Vector3.one*1.36f;
		m_circlesToDeintegrate.AddColiders();
		m_circlesToDeintegrate.AddRigidBodies();
		m_circlesToDeintegrate.gameObject.SetActive(false);
		// Created with a zero origin; DoDie overwrites the origin with the hit position before the
		// explosion is used.
		m_explosionInCircles=m_circlesToDeintegrate.GenerateAddExposionAction(Vector3.zero,5f);

		//circles explode
		m_explodeAction=new ActionParallelList();
		// Ring 0 is the filled inner disk (in radius 0) and the last ring left at one point, so
		// the debris takes its place.
		Circle cFirstCircle=c_circle[0];
		m_explodeAction.Add(new ActivateCollider(gameObject,false,false));
		m_explodeAction.Add(new ActivateRenderer(cFirstCircle.GetComponent<Renderer>(),false));
		m_explodeAction.Add(new ActivateGameObject(m_circlesToDeintegrate.gameObject,true));
		m_explodeAction.Add(m_circlesToDeintegrate.ShowInmediate());
		m_explodeAction.Add(m_explosionInCircles);

		// 1/(0.22-0.12) = 10, which maps each debris radius onto the range 0..1.
		float invLocalCircleExplodeSize=1f/(
			m_circlesToDeintegrate.maxCircleRadius-m_circlesToDeintegrate.minCircleRadius);

		for(int i=0;i<m_circlesToDeintegrate.circles.Count;i++){
			Circle circle=m_circlesToDeintegrate.circles[i];

			//rigid body properties
			Rigidbody rigidBody=circle.GetComponent<Rigidbody>();
			rigidBody.mass=0.0001f;
			rigidBody.drag=3f;
			rigidBody.angularDrag=0.5f;

			//colider change
			SphereCollider circleCollider=circle.GetComponent<SphereCollider>();
			// Keeps the original radius so the explosion can regrow the collider from 0.01 back to
			// it over 0.1s.
			float initialRadius=circleCollider.radius;
			circleCollider.radius=0.01f;
			m_explodeAction.Add(new SphereColliderRadiusInterpolation(
				circleCollider,
				0.01f,
				initialRadius,
				0.1f,
				Ease.OutQuad));

			//get values
			float localCircleExplodeSize=invLocalCircleExplodeSize*(
				circle.outRadius-m_circlesToDeintegrate.minCircleRadius);
			float shakeStrength=Mathf.Lerp(10,14,localCircleExplodeSize);
			float shakeTime=Mathf.Lerp(0.04f,0.05f,Easings.InCubic(localCircleExplodeSize));
			float vibrationStregth=Mathf.Lerp(0.08f,0.2f,Easings.InCubic(localCircleExplodeSize));
			float circleExplodeDelay=Mathf.Lerp(0.1f,0.4f,localCircleExplodeSize)
				+Random.Range(0,0.02f);
			bool isWeakVibration=false;

			// Circles with out radius above about 0.206 all burst together near 0.4s, with extra
			// shake and vibration.
			if(localCircleExplodeSize>0.86f){
				circleExplodeDelay=Random.Range(0.394f,0.4f);
				shakeStrength+=2f;
				vibrationStregth+=0.15f;
			}


			//circle destroy action
			float inRadius=circle.outRadius*1.4f;
			m_explodeAction.AddWithDelay(new Circle.ExpandCircleAction(
				circle,
				circle.inRadius,
				circle.outRadius,
				inRadius,
				inRadius,
				0.04f,
				1f,
				0.02f,
				Ease.InBackLight),
				circleExplodeDelay);

			//shake
			float shakeDelay=circleExplodeDelay+0.001f;
			m_explodeAction.AddWithDelay(new ShakeCameraAction(
				shakeTime,
				shakeStrength,
				vibrationStregth),
				shakeDelay);
			m_explodeAction.AddWithDelay(m_circlesToDeintegrate.GenerateAddExposionAction(circle.transform,1.2f),
				shakeDelay);

			//vibration
			Action vibrateAction=null; 
			if(isWeakVibration){
				vibrateAction=new VibrateAllActivePlayersController(
					VibrateRotor.Weak,
					0f,
					0.4f,
					0.008f);
			}else{
				vibrateAction=new VibrateAllActivePlayersController(
					VibrateRotor.Strong,
					0.8f,
					1f,
					0.4f);
			}
			// Real time mode, with overriding disabled, keeps the vibration's timing apart from
			// the slowed time that DoDie sets up.
			vibrateAction.timeMode=TimeMode.Real;
			vibrateAction.timeOptionsCanBeOverriden=false;
			m_explodeAction.AddWithDelay(vibrateAction,shakeDelay);
		}
		//circles explode end

		base.Init();
	}

	/// <summary>
	/// Rings other than the last are not children of the boss, so the boss's enable state is copied
	/// onto them by hand. The c_circle[0] check skips this before Init.
	/// </summary>
	void OnEnable(){
		if(c_circle!=null && c_circle[0]!=null){
			for(int i=0;i<c_circle.Length;i++){
				c_circle[i].gameObject.SetActive(true);
			}
		}
	}

	void OnDisable(){
		if(c_circle!=null && c_circle[0]!=null){
			for(int i=0;i<c_circle.Length;i++){
				c_circle[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Zero radii hide the rings until the Init state. The renderer hidden by the explosion is
	/// turned back on, and every joint body, including the boss's own, becomes kinematic.
	/// m_explosionInCircles being set shows that Init has run.
	/// </summary>
	public override void Reset(){
		base.Reset();
		m_state=State.Init;
		m_exploitTimer=0;

		if(c_circle!=null){
			for(int i=0;i<c_circle.Length;i++){
				c_circle[i].inRadius=0f;
				c_circle[i].outRadius=0f;
				c_circle[i].space=0f;
				c_circle[i].Init();
				c_circle[i].GetComponent<Renderer>().enabled=true;
			}

			for(int i=0;i<c_springJoints.Length;i++){
				c_springJoints[i].GetComponent<Rigidbody>().isKinematic=true;
			}
		}

		if(m_explosionInCircles!=null){
			m_circlesToDeintegrate.gameObject.SetActive(false);
			m_circlesToDeintegrate.Reset();
		}
		GetComponent<Collider>().enabled=true;
		m_rigidbody=GetComponent<Rigidbody>();
		m_rigidbody.isKinematic=true;
		m_timer=0;
		m_numBombsSpawned=0;
		GetComponent<SphereCollider>().radius=m_defaultRadius;
		m_currentHitPoints=m_maxHitPoints;
		color=StyleManager.currentPalette.enemy;
	}

	public void DoUpdate(){
		// BasicUpdate still runs while enemies hide; the state machine does not.
		if(!initialized)return;

		BasicUpdate();

		if(EnemyManager.HideAllAction.s_areEnemiesHiding)return;

		// Runs before the switch, so the upward attack can interrupt any state.
		DealWithExploiters();

		switch(m_state){

		case State.Init:
			{
				// Every ring is placed at the boss, and ring i is linked to the body of joint i+1,
				// so ring n-2 hangs from the boss. Zero min and max distance pull each ring onto
				// the next.
				for(int i=c_springJoints.Length-1;i>=0;i--){
					if(i==c_springJoints.Length-1){
						c_springJoints[i].autoConfigureConnectedAnchor=true;
						//this circle is attached to the map
						c_springJoints[i].anchor=Vector3.up*(Game.Get().GetScenarioArea().GetWidth()*.5f-transform.position.y);
						c_springJoints[i].axis=Vector3.forward;
						m_defaultAnchor=c_springJoints[i].connectedAnchor;
					}else{
						c_springJoints[i].transform.position=transform.position;
						c_springJoints[i].connectedBody=c_springJoints[i+1].GetComponent<Rigidbody>();
						c_springJoints[i].anchor=Vector3.zero;
						c_springJoints[i].connectedAnchor=Vector3.zero;
						c_springJoints[i].axis=Vector3.forward;

						c_springJoints[i].GetComponent<Rigidbody>().isKinematic=false;
					}
				}
				m_rigidbody.isKinematic=false;


				m_actionAnimation.Stop();
				m_actionAnimation.Clear();
				m_actionAnimation.Add(new WaitAction(1f));


				ActionParallelList expandCircles=new ActionParallelList();
				for(int i=0;i<c_circle.Length;i++){
					// With i+1, GetInRadius and GetOutRadius give ring i its band: ring 0 is
					// 0–1.05, ring 1 is 1.15–1.3, ring 2 is 1.4–1.55 and ring 3 is 1.65–1.8. Inner
					// rings grow first, 0.1s apart.
					expandCircles.AddWithDelay(new Circle.ExpandCircleAction(
						c_circle[i],
						0,0,
						GetInRadius(i+1),GetOutRadius(i+1),
						1,
						1,
						0.1f,
						Ease.OutBack),i*0.1f);
				}

				m_actionAnimation.Add(expandCircles);

				m_actionAnimation.Execute();

				m_state=State.Appearing;
				break;
			}
		case State.Appearing:{
				if(!m_actionAnimation.isActive){
					m_state=State.Attacking;
				}
				break;
			}

		case State.Attacking:
			{
				// At full health nothing is thrown and the boss turns weak at once.
				if(m_currentHitPoints==m_maxHitPoints){
					m_timer=0;
					m_state=State.Weak;

					m_actionAnimation.Stop();
					m_actionAnimation.Clear();
					m_actionAnimation.Add(new WaitAction(1f));


					ActionParallelList anim=new ActionParallelList();
					for(int i=0;i<c_circle.Length;i++){
						anim.AddWithDelay(new LemonObject.ColorObjectInterpolation(
							c_circle[i],
							StyleManager.currentPalette.special,
							0.5f,
							Ease.InOutSin),i*0.1f);
					}

					m_actionAnimation.Add(anim);

					m_actionAnimation.Execute();
				}else{
					m_timer+=Time.deltaTime;

					// Throws wait for the previous pause to end. The hit sequence from
					// TriggerLoseHitPoint also delays the first throw of a round.
					if(!m_actionAnimation.isActive){
						//throw bomb
						if(m_numBombsSpawned>=GetNumBombsToThrow()){
							m_timer=0;
							m_state=State.Weak;

							m_actionAnimation.Stop();
							m_actionAnimation.Clear();
							m_actionAnimation.Add(new WaitAction(0.5f));


							ActionParallelList anim=new ActionParallelList();
							for(int i=0;i<c_circle.Length;i++){
								anim.AddWithDelay(new LemonObject.ColorObjectInterpolation(
									c_circle[i],
									StyleManager.currentPalette.special,
									0.5f,
									Ease.InOutSin),i*0.1f);
							}

							m_actionAnimation.Add(anim);
							m_actionAnimation.Execute();

							return;
						}
						m_actionAnimation.Clear();

						// Counts 0, 1 and 2 spawn balls and count 3 spawns a big bomb, repeating
						// every four; each spawn raises the count.
						if(m_numBombsSpawned%4==3){
							m_numBombsSpawned++;
							SpawnBigBomb();
							m_actionAnimation.Add(new WaitAction(m_bombTime-m_bombTimeMultiplier*(m_maxHitPoints-m_currentHitPoints)+1));
						}else{
							SpawnBall();
							m_actionAnimation.Add(new WaitAction(m_bombTime-m_bombTimeMultiplier*(m_maxHitPoints-m_currentHitPoints)));
						}
						m_actionAnimation.Execute();
					}
				}
				break;
			}


		case State.Weak:

			m_timer+=Time.deltaTime;

			//test before being attackable
			if(m_currentHitPoints==m_maxHitPoints){
				break;
			}
			// When weak time runs out, a new round starts and the rings fade back to the enemy
			// colour. From then on Die refuses player hits until the boss is weak again.
			if(m_timer>m_weakTime-m_weakTimeMultiplier*(m_maxHitPoints-m_currentHitPoints)){
				GetReadyToAttack();
				m_state=State.Attacking;
				m_actionAnimation.Stop();
				m_actionAnimation.Clear();

				ActionParallelList anim=new ActionParallelList();
				for(int i=0;i<c_circle.Length;i++){
					anim.AddWithDelay(new LemonObject.ColorObjectInterpolation(
						c_circle[i],
						StyleManager.currentPalette.enemy,
						0.5f,
						Ease.InOutSin),i*0.1f);
				}

				m_actionAnimation.Add(anim);
				m_actionAnimation.Execute();
			}


			break;

		case State.Dying:
			if(!m_actionAnimation.isActive){
				Remove();
			}
			break;


		}
	}


	protected override Action GetAppearSoundAction(){
		return Action.dummy;
	}


	/// <summary>
	/// A living player above the boss for more than 3s of net time makes the boss jerk upward and
	/// stay angered, so later camping above it counts at any hit point.
	/// </summary>
	void DealWithExploiters()
	{
		bool exploit=false;
		List<PlayerStats> players=m_gameManagersSet.playerManager.activePlayers;
		for(int i=0;i<players.Count;i++){
			if(players[i].IsAlive()){
				if(players[i].transform.position.y>transform.position.y){
					exploit=true;
					break;
				}
			}
		}
		if(m_hasBeenAngered || m_currentHitPoints==1 || redMode){
			if(exploit){
				m_exploitTimer+=Time.deltaTime;
			}else{
				m_exploitTimer=Mathf.Max(0,m_exploitTimer-Time.deltaTime);
			}
		}
		if(m_exploitTimer>3f){
			m_exploitTimer=0;
			m_hasBeenAngered=true;
			AttackUpwards();
		}
	}


	/// <summary>
	/// Turning off auto-configuration keeps the new connected anchor from being recomputed. The
	/// anchor is raised 2 units for one second, so the spring yanks the boss up; WakeUp makes a
	/// sleeping body respond.
	/// </summary>
	void AttackUpwards (){
		SpringJoint mainJoint=c_springJoints[c_springJoints.Length-1];
		mainJoint.autoConfigureConnectedAnchor=false;
		m_rigidbody.WakeUp();
		ActionList attack=new ActionList();
		attack.Add(new SetSpringJointAnchor(mainJoint,m_defaultAnchor+Vector3.up*2f));
		attack.Add(new WaitAction(1f));
		attack.Add(new SetSpringJointAnchor(mainJoint,m_defaultAnchor));
		attack.Execute();
	}
		

	int GetNumBombsToThrow(){
		// Rounded down; for example, at 2 points, 3+2.5×2 = 8.
		return Mathf.FloorToInt(m_numBombs+m_numBombsMultiplier*(m_maxHitPoints-m_currentHitPoints));
	}

	/// <summary>
	/// Sets the anchor and reports Stopped on its first step, so the ActionList moves on
	/// immediately.
	/// </summary>
	class SetSpringJointAnchor:Action{
		public SpringJoint target;
		public Vector3 anchor;
		public SetSpringJointAnchor(SpringJoint target,Vector3 anchor){
			this.target=target;
			this.anchor=anchor;
		}
		protected override ActionStatus Step ()
		{
			target.connectedAnchor=anchor;
			return ActionStatus.Stopped;
		}
	}



	/// <summary>
	/// Each counted player scores -1 if left of x = 0 and +1 otherwise; frozen players are skipped
	/// unless they are replaying. The bomb goes toward the side with the higher count. Red mode
	/// always throws left, half the time with double horizontal and 1.7× vertical speed.
	/// </summary>
	void SpawnBigBomb (){

		if(EnemyManager.HideAllAction.s_areEnemiesHiding)return;

		float dir=0;
		if(redMode){
			dir=-1;
		}
		else{
			List<PlayerStats> players=m_gameManagersSet.playerManager.activePlayers;

			for(int i=0;i<players.Count;i++){
				PlayerStats player=players[i];
				if(!player.IsAlive() ||
					(player.IsFrozen() &&
						(player.c_replayablePlayer==null || !player.c_replayablePlayer.IsReplaying()))){
					continue;
				}
				if(player.transform.position.x<0){
					dir--;
				}else{
					dir++;
				}
			}
			if(dir==0){
				// A tie picks a random side. Mathf.Sign treats an exact 0 as positive.
				dir+=Random.Range(-1f,1f);
			}
		}

		float sign=Mathf.Sign(dir);

		HangingBossBomb bomb=InstancePoolManager<HangingBossBomb>.Get().GetInstance();
		bomb.HasSpawnedForEnemyManager(m_gameManagersSet);
		bomb.transform.position=transform.position+Vector3.forward*0.01f;
		bomb.transform.rotation=Quaternion.identity;

		if(redMode && Random.value<0.5f){
			bomb.GetComponent<Rigidbody>().velocity=new Vector3(sign*m_bombForceX*2,m_bombForceY*1.7f,0);
		}else{
			bomb.GetComponent<Rigidbody>().velocity=new Vector3(sign*m_bombForceX,m_bombForceY,0);
		}

		SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.NinjaAppear,gameObject);

	}


	void SpawnBall (){

		// For a non-negative index this gives -0.5 or 0.5.
		float dir=m_bombDirections.GetNext()%2-0.5f;
		if(redMode){
			dir=-1;
		}

		m_numBombsSpawned++;
		HangingBossBall bomb=InstancePoolManager<HangingBossBall>.Get().GetInstance();
		bomb.HasSpawnedForEnemyManager(m_gameManagersSet);
		bomb.transform.position=transform.position+Vector3.forward*0.01f;
		bomb.transform.rotation=Quaternion.identity;
		bomb.GetComponent<Rigidbody>().velocity=Vector3.zero;
		bomb.SetOwner(this,dir);

		SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.SeekingMineAppear,gameObject);

	}

	/// <summary>
	/// Sizes a round for the current hit points; called on each hit and when Weak times out.
	/// </summary>
	void GetReadyToAttack(){
		m_timer=0;
		m_numBombsSpawned=0;

		int numBombs=GetNumBombsToThrow();

		m_bombDirections=new RandomIndexArray(numBombs);
	}

	/// <summary>
	/// After the decrement, the ring index equals the new hit point count, so going from 4 to 3
	/// opens ring 3 and shrinks the collider to GetOutRadius(3) = 1.55. The boss is knocked away
	/// from origin and returns to Attacking.
	/// </summary>
	void TriggerLoseHitPoint(PlayerStats playerKiller, Vector3 origin ){

		// Music resumes only on the first hit.
		if(m_currentHitPoints==m_maxHitPoints){
			new MusicManager.ResumeMusicAction().Execute();
		}

		m_currentHitPoints--;
		Vector3 normal=transform.position-origin;
		m_rigidbody.velocity=normal.normalized*m_speedOnHit;
		float radius=GetOutRadius(m_currentHitPoints);

		SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.SuddenBombHit,gameObject);


		Circle circle=c_circle[m_currentHitPoints];
		Vector3 normalWithPlaneNormal=origin-transform.position;
		// Faces the ring toward the hit; its space then grows from 0 to 2π while it turns 180°
		// over 0.4s.
		circle.transform.rotation=Quaternion.LookRotation(Vector3.forward,normalWithPlaneNormal.normalized);
		new Circle.SpaceInterpolation(circle,0,Mathf.PI*2,
			0.4f,
			Ease.OutQuintic).Execute();
		new RotationInterpolationEuler(circle.transform,
			circle.transform.rotation.eulerAngles+Vector3.forward*180f,
			0.4f,
			Ease.OutQuintic).Execute();

		GetComponent<SphereCollider>().radius=radius;

		GetReadyToAttack();
		m_state=State.Attacking;

		ActionParallelList freezeCircles=new ActionParallelList();
		// Slows the boss's time to 0.05 for 0.1s.
		freezeCircles.Add(new MultiplyTimeAction(this,0.05f));
		freezeCircles.AddWithDelay(new FinishTimeMultiplierAction(this),0.1f);
		freezeCircles.Add(new ShakeCameraAction(0.2f,20,0.05f));

		if(playerKiller!=null){
			GamePadVibrateAction gamePadVibrate=new GamePadVibrateAction(
				playerKiller.GetControllerIndex()-1,
				VibrateRotor.Strong,
				0.6f,
				0.1f,
				1.3f);
			gamePadVibrate.timeMode=TimeMode.Real;
			gamePadVibrate.timeOptionsCanBeOverriden=false;
			freezeCircles.Add(gamePadVibrate);
		}

		m_actionAnimation.Stop();
		m_actionAnimation.Clear();
		m_actionAnimation.Add(freezeCircles);

		ActionParallelList changeColorParallel=new ActionParallelList();

		for(int i=0;i<c_circle.Length;i++){
			changeColorParallel.Add(
				new LemonObject.ColorObjectInterpolation(
				c_circle[i],
				StyleManager.currentPalette.enemy,
				0.3f,
				Ease.Explosion));
		}

		m_actionAnimation.Add(changeColorParallel);
		// This wait keeps m_actionAnimation active and so delays the round's first throw.
		m_actionAnimation.Add(new WaitAction(1.5f));
		m_actionAnimation.Execute();
	}

	float GetOutRadius(int hitPoints){
		return m_defaultRadius-(m_maxHitPoints-hitPoints)*m_radiusMultiplier;
	}
	/// <summary>
	/// Gets the in radius from the out radus discounting the space between circles.
	/// </summary>
	/// <returns>The in radius.</returns>
	/// <param name="hitPoints">Hit points.</param>
	float GetInRadius(int hitPoints){
		// One hit point maps to ring 0, a filled disk.
		if(hitPoints<=1){
			return 0;
		}
		// For example, GetInRadius(3) = 1.3 + 0.1 = 1.4, leaving a 0.1 gap above ring 1.
		return Mathf.Max(0,GetOutRadius(hitPoints-1)+m_circleSpacing);
	}

	/// <summary>
	/// Skips the Weak check in Die, so a self bomb removes a point in any state except Dying and
	/// kills at one point. No controller vibrates because the player is null.
	/// </summary>
	public void DamagedBySelfBomb(Vector3 origin){
		if(m_state==State.Dying)return;
		onDestroyedBySelfBomb.Dispatch();
		DoDie(null,origin, -1, DieCause.Unknown);
	}

	public override void Die(PlayerStats player, int attackID, DieCause dieCause){
		if(EnemyManager.HideAllAction.s_areEnemiesHiding)return;
		// The player must be non-null, since its position becomes the hit origin.
		if(m_state!=State.Weak)return;

		DoDie(player, player.transform.position, attackID, dieCause);
	}


	void DoDie(PlayerStats player, Vector3 origin, int attackID, DieCause dieCause){

		// A killing hit slows time to 0.08 for 0.46s, shakes the camera and starts the explosion
		// 0.02s later, with the debris pushed out from origin.
		if(m_currentHitPoints<=1){

			ActionParallelList dieAction=new ActionParallelList();

			if(player!=null){
				GamePadVibrateAction gamePadVibrate=new GamePadVibrateAction(
					player.GetControllerIndex()-1,
					VibrateRotor.Strong,
					0.8f,
					0.1f,
					0.6f);
				gamePadVibrate.timeMode=TimeMode.Real;
				gamePadVibrate.timeOptionsCanBeOverriden=false;
				dieAction.Add(gamePadVibrate);
			}

			dieAction.Add(new MultiplyTimeAction(this,0.08f));
			dieAction.AddWithDelay(new FinishTimeMultiplierAction(this),0.46f);
			dieAction.Add(new ShakeCameraAction(0.3f,20,0.05f));
			m_explosionInCircles.origin=origin;
			dieAction.AddWithDelay(m_explodeAction,0.02f);



			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(dieAction);
			m_actionAnimation.Execute();

			// Always reports attack id -1 and an unknown cause, whatever arguments were passed in.
			base.Die(player, -1, DieCause.Unknown);
			onBeaten.Dispatch();
			m_state=State.Dying;
		}else{
			TriggerLoseHitPoint(player, origin);
			// Each non-fatal hit reports a quarter of the boss's health.
			base.Hit(1f/m_maxHitPoints,player, dieCause);
		}
	}

	public bool IsDead(){
		return m_state==State.Dying;
	}

	public override void SetColor (Color color){
		base.SetColor (color);

		if(c_circle!=null){
			for(int i=0;i<c_circle.Length;i++){
				c_circle[i].color=color;
			}
		}


		if(m_circlesToDeintegrate!=null){
			// The debris always keeps the palette's special colour.
			m_circlesToDeintegrate.color=StyleManager.currentPalette.special;
		}
	}


	protected override Action SetupHideAction(){
		ActionParallelList circlesAndHideAction=new ActionParallelList();

		circlesAndHideAction.Add(base.SetupHideAction());

		// The rings shrink to zero in parallel with the base hide action.
		for(int i=0;i<c_circle.Length;i++){
			circlesAndHideAction.Add(new Circle.ExpandCircleAction(
				c_circle[i],
				GetInRadius(i+1),GetOutRadius(i+1),
				0,0,
				0.4f,
				0.4f,
				0.1f,
				Ease.InOutSin));
		}
		return circlesAndHideAction;
	}


	public override void Remove(){
		base.Remove();
		// The Init state relinks the joints when the boss appears again.
		for(int i=0;i<c_circle.Length;i++){
			c_springJoints[i].connectedBody=null;
		}
		InstancePoolManager<HangingBoss>.Get().AddInstanceToPool(this);
	}
}
}
