/*
 * Runs a player's death and respawn: on death the player's square is swapped for a grid of physics
 * chunks thrown away from the killer, and a die sequence freezes and hides the player. After a
 * cooldown, that sequence may start the spawn sequence, which picks a position, reassembles the
 * chunks with a generation animation and restores the player. Init builds the chunks and every
 * action graph, so it has to run before any other DieAndRespawn member. The reconstructing flag is
 * set by Die and by the spawn action, and cleared by SetReconstructingAction steps at the end of
 * reconstruction or quick recovery. SpawnPlayersAction starts each active player's spawn action,
 * HarmlessBullet raycasts its path to deflect or hit, and GetAwesomeLineEffect draws a trail along
 * a bezier curve.
 */
using UnityEngine;
using System;
using lemon;
using lemon.flat;
using lemon.graphic;
using Action = lemon.Action;
using Event = lemon.Event;

namespace flatHeroes
{
	/// <summary>
	/// Keeps its chunks under a separate "Chunks" node parented to the scenario area, so the pieces
	/// stay in the world whatever happens to the player's transform.
	/// </summary>
	public class DieAndRespawn : MonoBehaviour
	{
		/// <summary>
		/// Chooses between actionA and actionB based on whether the given DieAndRespawn is
		/// reconstructing; how true maps to a branch is left to ConditionalAction.
		/// </summary>
		public class IsReconstructingConditionalAction : ConditionalAction
		{
			public DieAndRespawn dieAndRespawn;
			public IsReconstructingConditionalAction(DieAndRespawn dieAndRespawn,Action actionA, Action actionB) : base(actionA, actionB)
			{
				this.dieAndRespawn = dieAndRespawn;
			}
			protected override bool ConditionCheck ()
			{
				return dieAndRespawn.reconstructing;
			}
		}
		/// <summary>
		/// Static, so it fires on every player's death; Die dispatches it just before the
		/// per-instance playerDie.
		/// </summary>
		public static Event onSomePlayerDie = new Event();
		public Event playerDie = new Event();
		public Event playerRevive = new Event();
		/// <summary>
		/// Set true by Die and by the spawn action's SetReconstructingAction, and set false after
		/// the generation animation or the quick recover animation.
		/// </summary>
		public bool m_reconstructing = false;

		/// <summary>
		/// Duration given to the generation animation; revive, shield and symbol display are
		/// delayed to 92% of it, e.g. 0.8 * 0.92 = 0.736 s.
		/// </summary>
		public float spawnTime = 0.8f;
		/// <summary>
		/// Time between the die sequence hiding the player and the attempt to start the spawn
		/// sequence.
		/// </summary>
		public float coolDown =  1.4f;
		public ActionParallelList m_spawnAction;
		public ActionParallelList m_dieAction;
		private PlayerStats m_owner;
		public SquareGeneration m_generationAnim;
		private ActionParallelList m_quickRecover;
		
		public GameObject chunkPrefab;
		public GameObject chunkPrefabRounded;
		/// <summary>
		/// Flat grid of numSlides * numSlides chunks indexed x + y * numSlides; with 4 slides,
		/// chunk (1,2) is index 9.
		/// </summary>
		public GameObject[] chunks;
		public int numSlides = 4;
		public ActionList m_chunkDisappearActions;

		private GamePadVibrateHDAction m_gamepadVibrateHD;

		private ActionParallelList m_gamepadVibrate;
		private GamePadVibrateAction m_gamepadVibrateStrong;
		private GamePadVibrateAction m_gamepadVibrateWeak;

		private Transform m_chunksNode;
		public bool reconstructing {
			get{ return m_reconstructing; }
			set{ m_reconstructing = value; }
		}
		/// <summary>
		/// Parents the chunk node to the manager set's scenario area when that whole chain is
		/// non-null, otherwise to ScenarioArea.main.
		/// </summary>
		public void Init(PlayerStats player,PlayerManager playerManager)
		{
			m_owner = player;
			ScenarioArea scArea = null;
			if(playerManager !=null && playerManager.gameManagersSet != null && playerManager.gameManagersSet.scenarioArea != null)
			{
				scArea = playerManager.gameManagersSet.scenarioArea;
			}
			else
			{
				scArea = ScenarioArea.main;
			}

			// The node sits at the origin with identity rotation and unit scale, so chunk world
			// positions set later are not offset by it.
			m_chunksNode = new GameObject("Chunks").transform;
			m_chunksNode.transform.position = Vector3.zero;
			m_chunksNode.transform.rotation = Quaternion.identity;
			m_chunksNode.localScale = Vector3.one;
			m_chunksNode.parent = scArea.transform;
			m_chunksNode.gameObject.SetActive(true);

			// The player index is used directly as the palette colour type for the palette
			// swapper.
			Palette.ColorType playerColorEnum = (Palette.ColorType)m_owner.GetPlayerIndex();
			// Each chunk gets the player's x scale divided by numSlides on all axes, e.g. scale 1
			// with 4 slides gives 0.25.
			Vector3 chunkScale = Vector3.one * transform.localScale.x / numSlides;
			chunks = new GameObject[numSlides * numSlides];
			for(int x = 0;x < numSlides;++x){
				for(int y = 0;y < numSlides;++y){
					GameObject auxObj;
					// Only x and y of 0 or 3 get the rounded prefab; these are the grid corners
					// when numSlides is 4.
					if((x == 0 || x == 3) && (y == 0 || y == 3))
					{
						auxObj = (GameObject) Instantiate(chunkPrefabRounded);
						auxObj.name = "rounded chunk";
						RoundedQuad round = auxObj.GetComponent<RoundedQuad>();
						// Each corner chunk rounds only its outer corner, using the style
						// roundness divided by the default player scale.
						float auxRound = StyleManager.Get().playerRoundness / PlayerStats.defaultScale;
						if(x == 0){
							if(y == 0){
								round.outDownLeftCornerRadius = auxRound;
							}else if(y == 3){
								round.outTopLeftCornerRadius = auxRound;
							}
						}else if(x == 3){
							if(y == 0 ){
								round.outDownRightCornerRadius = auxRound;
							}else if(y == 3){
								round.outTopRightCornerRadius = auxRound;
							}
						}
						round.Init();
					}
					else
					{
						auxObj = (GameObject) Instantiate(chunkPrefab);
					}
					auxObj.GetComponent<PlayerChunk>().owner = m_owner;
					// Chunks start with their renderers off; Die and Implode enable them only when
					// geometry shaders are unavailable.
					auxObj.GetComponent<Renderer>().enabled = false;
					auxObj.transform.localScale = chunkScale;
					auxObj.transform.parent = m_chunksNode;
					chunks[x + y * numSlides] = auxObj;
					if(TestSettings.Get().allowChangePaletteOnGame)
					{
						ChangeColorPaletteAction.Get().m_styleSwaper.AddObject(auxObj.gameObject, playerColorEnum);
					}
				}
			}

			Shield shield = m_owner.c_shield;
			SpeedLines speedLines = m_owner.c_speedLines;
			m_owner.SetColor(m_owner.GetColor(), false);

			Collider playerCollider = gameObject.GetComponent<Collider>();

			// Layer value passed to both ActivateComponents actions below, in the hide and show
			// sets.
			int layerPlayer = 1;

			// The same setPosition instance is a child of genPosAction, a direct child of
			// m_spawnAction and, in most builds, a step of reconstructingList.
			GeneratePositionOverPlatformAction genPosAction = new GeneratePositionOverPlatformAction();
			PlayerController auxController = m_owner.GetComponent(typeof(PlayerController)) as PlayerController;
			genPosAction.SetInputToListen(auxController);


			SetPositionAction setPosition = new SetPositionAction(transform, Vector3.zero,true);
			genPosAction.Add(setPosition);

			FreezePlayerAction freezePlayerAction = new FreezePlayerAction(m_owner);
			UnFreezePlayerAction unfreezePlayerAction = new UnFreezePlayerAction(m_owner);
			unfreezePlayerAction.unfreezeIfSpawning = true;

			RestartPlayerAction restartPlayerAction = new RestartPlayerAction(m_owner);
			
			// The hide set and the show set below mirror each other: collider trigger state,
			// components and both mesh renderers.
			ActionParallelList dieShowElements = new ActionParallelList();
			dieShowElements.Add(new SetTriggerAction(playerCollider,true));
			dieShowElements.Add(new ActivateComponents(gameObject, false,layerPlayer, false));
			dieShowElements.Add(new ActivateRenderer(m_owner.c_twoSidedMeshControl.renderA,false));
			dieShowElements.Add(new ActivateRenderer(m_owner.c_twoSidedMeshControl.renderB,false));

			ActionParallelList spawnshowElements = new ActionParallelList();
			spawnshowElements.Add(new SetTriggerAction(playerCollider,false));
			spawnshowElements.Add(new ActivateComponents(gameObject, true,layerPlayer, false));
			spawnshowElements.Add(new ActivateRenderer(m_owner.c_twoSidedMeshControl.renderA,true));
			spawnshowElements.Add(new ActivateRenderer(m_owner.c_twoSidedMeshControl.renderB,true));

			// During spawn the player is placed under the scenario area, and is returned to the
			// player manager once reconstructed, or to the scene root when there is no manager.
			SetParentAction setParentScenario = new SetParentAction(transform, scArea.transform);
			SetParentAction setParentPlayerManager;
			if(m_owner.playerManager != null)
			{
				setParentPlayerManager = new SetParentAction(transform, m_owner.playerManager.transform);
			}
			else
			{
				setParentPlayerManager = new SetParentAction(transform, null);
			}
			m_generationAnim = new SquareGeneration(gameObject,chunks,m_owner.GetColor(),3, spawnTime, 0.9f);
			m_generationAnim.swapCorners = true;
			// The range attack renderers are excluded from those switched on by the generation
			// animation.
			m_generationAnim.AddRendererToAvoidActivate(m_owner.c_rangeAttack.GetComponent<Renderer>());
			m_generationAnim.AddRendererToAvoidActivate(m_owner.c_rangeAttack.m_effectCircle.GetComponent<Renderer>());

			ActionParallelList reparentAndShowAction = new ActionParallelList();


			// Sequential steps that run while the delayed revive, shield and symbol actions count
			// down beside them.
			RecostructingActionList reconstructingList = new RecostructingActionList(m_generationAnim);
			reparentAndShowAction.Add(reconstructingList);
			reparentAndShowAction.Add(new DelayedAction(playerRevive, spawnTime*0.92f));
			reparentAndShowAction.Add(new DelayedAction(new ExecuteAction(shield.Show()), spawnTime*0.92f));
			reparentAndShowAction.Add(new DelayedAction(new DelegateAction(m_owner.c_playerSymbolsManager.Show), spawnTime*0.92f));

			// Position is set again before reconstruction except in non-final builds whose initial
			// state is the trailer one.
			if((Publishing.Get().build == Publishing.Build.Final) || (TestSettings.Get().initialState != TestSettings.InitialState.TrailerImpossibleIsNothing))
			{
				reconstructingList.Add(setPosition);
			}
			reconstructingList.Add(m_generationAnim);
			// Clearing the flag right after the animation, before unfreezing, ends reconstruction
			// as the player becomes controllable.
			reconstructingList.Add(new SetReconstructingAction(this,false));
			reconstructingList.Add(unfreezePlayerAction);
			reconstructingList.Add(spawnshowElements);
			reconstructingList.Add(setParentPlayerManager);
			reconstructingList.Add(speedLines.TurnOn());
			reconstructingList.Add(new RestoreWinnerSquare(m_owner));

			ActionParallelList setupPlayerSpawn =  new ActionParallelList();
			setupPlayerSpawn.name = "setupPlayerSpawn";
			// Spawn hides the player, generates and sets a position, restarts and freezes the
			// player, then reconstructs; the flag is set true alongside.
			m_spawnAction = new ActionParallelList();
			m_spawnAction.name = "playerSpawn";
			m_spawnAction.Add(dieShowElements);
			
			m_spawnAction.Add(genPosAction);
			m_spawnAction.Add(setParentScenario);
			m_spawnAction.Add(setPosition);
			m_spawnAction.Add(restartPlayerAction);
			m_spawnAction.Add(freezePlayerAction);
			m_spawnAction.Add(reparentAndShowAction);
			
			m_spawnAction.Add(new SetReconstructingAction(this, true));

			// Die sequence: freeze, hide, then after coolDown run m_spawnAction if
			// IsSpawnableModeConditinalAction allows, with nothing as the other branch.
			ActionList auxActionList = new ActionList();
			auxActionList.Add (freezePlayerAction);
			auxActionList.Add (dieShowElements);
			auxActionList.Add (new DelayedAction(new IsSpawnableModeConditinalAction(m_spawnAction, null), coolDown));
			
			m_dieAction = new ActionParallelList();
			m_dieAction.Add(speedLines.TurnOff());
			m_dieAction.Add(auxActionList);

			// Short 0.3 s rebuild that forces reconstruction in place; it is not part of the die
			// or spawn actions, so DyingOrSpawning does not report it.
			m_quickRecover = new ActionParallelList();
			SquareGeneration quickGenerationAnim = new SquareGeneration(gameObject,chunks,m_owner.GetColor(),3, 0.3f, 0.0f);
			quickGenerationAnim.forceReconstruction = true;
			quickGenerationAnim.AddRendererToAvoidActivate(m_owner.c_rangeAttack.GetComponent<Renderer>());
			quickGenerationAnim.AddRendererToAvoidActivate(m_owner.c_rangeAttack.m_effectCircle.GetComponent<Renderer>());
			quickGenerationAnim.goToGameObjectPosition = false;
			quickGenerationAnim.avoidZArc = true;
			m_quickRecover.Add(quickGenerationAnim);
			m_quickRecover.Add(new SetReconstructingAction(this,false));

			m_gamepadVibrate = new ActionParallelList();
			// The vibration list is timed in real time.
			m_gamepadVibrate.timeMode = TimeMode.Real;
			
			// Strong rotor starts first and the weak one 0.07 s later; Die sets the pad index on
			// both before use.
			m_gamepadVibrateStrong = new GamePadVibrateAction(0, VibrateRotor.Strong, 1.0f, 0.6f, 0.4f, Ease.OutCirc);
			m_gamepadVibrateWeak = new GamePadVibrateAction(0, VibrateRotor.Weak, 1.0f, 0.6f, 0.33f, Ease.OutCirc);
			m_gamepadVibrate.Add(m_gamepadVibrateStrong);//strong
			m_gamepadVibrate.Add(new DelayedAction(m_gamepadVibrateWeak, 0.07f));//weak
			
			// HD vibration whose four interpolations each run over 0.15 s.
			m_gamepadVibrateHD = new GamePadVibrateHDAction(0, VibrateDeviceHD.All, new FloatInterpolation(0.0f, 0.30f, 0.15f, Ease.Linear), new FloatInterpolation(160f, 200f, 0.15f, Ease.Linear), new FloatInterpolation(0.0f, 0.30f, 0.15f, Ease.Linear), new FloatInterpolation(300f, 500f, 0.15f, Ease.Linear));
		}
		public void Freeze()
		{
			// Pauses both sequences so a running death or respawn can be resumed by UnFreeze where
			// it stopped.
			m_spawnAction.Pause();
			m_dieAction.Pause();
		}
		public void UnFreeze()
		{
			m_spawnAction.Resume();
			m_dieAction.Resume();
		}
		/// <summary>
		/// Returns the shared spawn action itself; SpawnPlayersAction adds this same instance for
		/// each player.
		/// </summary>
		public Action Spawn()
		{
			return m_spawnAction;
		}

		void Update()
		{

		}

		/// <summary>
		/// When not dying or spawning, lays the chunks over the player in world space and throws
		/// each toward the centre with random sideways jitter in [-force, force].
		/// </summary>
		public void Implode()
		{
			if(!DyingOrSpawning())
			{
				Vector3 scale = transform.localScale;
				Vector3 center = transform.position;
				float force = 3.0f;
				for(int i = 0; i < numSlides; ++i)
				{
					for(int j = 0; j < numSlides; ++j)
					{
						GameObject chunk = chunks[i + j * numSlides];
						// Direction is taken from the chunk's previous position, before it is
						// moved below.
						Vector3 dirToCenter = (transform.position - chunk.transform.position).normalized;
						chunk.GetComponent<Rigidbody>().isKinematic = false;
						chunk.GetComponent<Collider>().enabled = true;
						if(!GeneratedGeometriesManager.geometryShadersAvailable)
						{
							chunk.GetComponent<Renderer>().enabled = true;
							chunk.GetComponent<Renderer>().material.color = m_owner.GetColor();
						}
						chunk.SetActive(true);
						// With scale 1 and 4 slides, i = 0 gives x = -0.5 and i = 3 gives x = 0.25
						// from the centre.
						Vector3 localPosition = new Vector3(scale.x * (-0.5f + 1.0f * i / numSlides), scale.y * (-0.5f + 1.0f * j / numSlides), 0.0f);
						chunk.transform.position = center + localPosition;
						chunk.GetComponent<Rigidbody>().velocity = dirToCenter * force + new Vector3( UnityEngine.Random.Range(-force, force) , UnityEngine.Random.Range(-force, force), 0.0f);
					}
				}
			}
			// Runs even when the explosion was skipped, so a running die sequence is cut short
			// either way.
			if(m_dieAction.IsActive())
			{
				m_dieAction.Stop();
			}
		}
		public Action QuickRecover()
		{
			return m_quickRecover;
		}

		/// <summary>
		/// Die and Implode use this as a guard, so a second death during the die or spawn sequence
		/// is ignored.
		/// </summary>
		public bool DyingOrSpawning()
		{
			return m_dieAction.IsActive() || m_spawnAction.IsActive();
		}
		public bool Dying()
		{
			return m_dieAction.IsActive();
		}
		public void Stop()
		{
			m_dieAction.Stop();
			m_spawnAction.Stop();
		}

		/// <summary>
		/// Lays the chunks out as a spaced grid centred on position, kinematic and hidden;
		/// chunkScale only drives spacing and the chunks' own scales are left as they are.
		/// </summary>
		public void SetChunksPositionAndStop(Vector3 position)
		{
			float spaceBetweenX = 0.1f;
			Vector3 scale = m_owner.transform.localScale;
			// With player scale 1 and 4 slides, chunkScale is 0.2, the first chunk is 0.4 left of
			// position and each next one is 0.3 further right.
			Vector3 chunkScale = new Vector3(	scale.x/(numSlides + 1),
			                                 	scale.y/(numSlides + 1),
			                                 	scale.z);
			
			Vector3 playerLeftPosition = new Vector3(	position.x - scale.x * 0.5f + chunkScale.x * 0.5f,
			                                         	position.y - scale.y * 0.5f + chunkScale.y * 0.5f,
			                                         	position.z);
			for(int x = 0;x < numSlides;++x){
				for(int y = 0;y < numSlides;++y){
					GameObject chunk = chunks[x + y * numSlides];
					chunk.transform.position = playerLeftPosition + new Vector3(x * (chunkScale.x + spaceBetweenX), y * (chunkScale.y + spaceBetweenX),0);
					chunk.transform.rotation = Quaternion.identity;
					chunk.GetComponent<Rigidbody>().isKinematic = true;
					chunk.GetComponent<Renderer>().enabled = false;
				}
			}
		}
		/// <summary>
		/// Ignored while a replay is paused, in god mode for the trailer setting, or while already
		/// dying or spawning.
		/// </summary>
		public void Die(PlayerStats killer, PlayerStats.KillCause cause)
		{
			if(m_owner.c_replayablePlayer.IsReplaying() && m_owner.c_replayablePlayer.IsReplayPaused())
				return;
			if(TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger && m_owner.m_hackGodMode)
				return;
			
			if(!DyingOrSpawning())
			{
				m_owner.c_replayablePlayer.RegisterDie(killer, cause);

				m_owner.SetDiePosition();
				
				m_owner.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.PlayerDie, m_owner.transform.position);
				if(GamePad.SupportsHDVibration())
				{
					// Controller indices are shifted down by one to get the pad index.
					m_gamepadVibrateHD.SetGamePadIndex(m_owner.GetControllerIndex() - 1);
					m_gamepadVibrateHD.Execute ();
				}
				else
				{
					GamePad.Vibrate(m_owner.GetControllerIndex() - 1,VibrateRotor.Strong, 0);
					GamePad.Vibrate(m_owner.GetControllerIndex() - 1,VibrateRotor.Weak, 0);
				}
				reconstructing = true;
				m_owner.alive = false;
				
				m_owner.c_rangeAttack.OnPlayerDead();
				
				GameStats.OnPlayerDead(m_owner.GetPlayerIndex());
				// Danger-platform deaths credit no kill; killer is dereferenced later in every
				// case, so it must not be null.
				if(cause != PlayerStats.KillCause.DangerPlatform)
				{
					GameStats.OnPlayerKill(killer.GetPlayerIndex());
				}

				// Hides only the first winning square that targets this player.
				var winingSquares = Game.Get().GetWinningSquares();
				foreach(WinerSquare square in winingSquares)
				{
					if(square.m_target == m_owner.transform)
					{
						square.Hide().Execute();
						break;
					}
				}

				// On a self-kill the killer's pad is not vibrated a second time.
				if(m_owner != killer)
				{
					if(GamePad.SupportsHDVibration())
					{
						m_gamepadVibrateHD.SetGamePadIndex(killer.GetControllerIndex() - 1);
						m_gamepadVibrateHD.Execute ();
					}
					else
					{
						m_gamepadVibrateWeak.SetGamePadIndex(killer.GetControllerIndex() - 1);
						m_gamepadVibrateStrong.SetGamePadIndex(killer.GetControllerIndex() - 1);
						m_gamepadVibrate.Execute ();
					}
				}
				
				// Both sequences are stopped before the player manager is told and the die
				// sequence restarts from its beginning.
				m_dieAction.Stop();
				m_spawnAction.Stop();
				Game.playerManager.OnPlayerDeath(killer,m_owner,cause);
				m_dieAction.Execute();
				
				m_owner.c_playerSymbolsManager.Hide();

				m_owner.c_twoSidedMeshControl.renderA.enabled = false;
				m_owner.c_twoSidedMeshControl.renderB.enabled = false;

				Vector3 scale = transform.localScale;
				// Chunks fly away from the killer; when the positions match, normalizing gives a
				// zero vector and a random direction in [-1, 1] is used.
				Vector3 force = (transform.position - killer.transform.position).normalized;
				if(force.sqrMagnitude == 0.0f)
				{
					force = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
				}
				// All chunks share the scale set in Init, so chunk 0's scale stands for all of
				// them.
				Vector3 originalChunkScale = chunks[0].transform.localScale;
				float splitInRatio = 1f/numSlides;
				m_chunksNode.transform.localScale = Vector3.one;
				for(int x= 0;x < numSlides;++x)
				{
					for(int y = 0;y < numSlides; ++y)
					{
						GameObject chunk = chunks[x + y * numSlides];
						chunk.GetComponent<Rigidbody>().isKinematic = false;
						chunk.GetComponent<Collider>().enabled = true;
						if(!GeneratedGeometriesManager.geometryShadersAvailable)
						{
							chunk.GetComponent<Renderer>().enabled = true;
							chunk.GetComponent<Renderer>().material.color = m_owner.GetColor();
						}
						chunk.SetActive(true);
						// Parenting to the player first lets the position be set in player-local
						// space; reparenting to the node keeps that world position.
						chunk.transform.SetParentAndReset(transform);
						// With player scale 1 and 4 slides, splitInRatio and chunk scale are both
						// 0.25, so x = 0 gives -0.375 and x = 3 gives 0.375.
						Vector3 localPosition = new Vector3((x*splitInRatio) -0.5f + originalChunkScale.x*0.5f, (y*splitInRatio) -0.5f + originalChunkScale.y*0.5f, 0.0f);
						chunk.transform.localPosition = localPosition;
						chunk.transform.parent = m_chunksNode.transform;
						chunk.transform.localScale = originalChunkScale;
						// Five times the away-from-killer direction plus random jitter in [-3, 3]
						// on x and y.
						chunk.GetComponent<Rigidbody>().velocity = force * 5.0f + new Vector3( UnityEngine.Random.Range(-3.0f, 3.0f) , UnityEngine.Random.Range(-3.0f, 3.0f), 0.0f);
					}
				}
				m_chunksNode.gameObject.SetActive(true);

				CollisionParticles collision = InstancePoolManager<CollisionParticles>.Get().GetInstance();
				collision.Setup(transform.position, force, 30f, m_owner.GetColor());
				onSomePlayerDie.Dispatch();
				playerDie.Dispatch();
			}
		}

		/// <summary>
		/// Same result as Hide, reached through the grid indices rather than the flat array.
		/// </summary>
		public void DeactivateChunks()
		{
			for (int x = 0; x < numSlides; ++x)
			{
				for(int y = 0;y < numSlides; ++y)
				{
					chunks[x + y * numSlides].SetActive(false);
				}
			}
		}

		public void Hide()
		{
			for(int i = 0; i < chunks.Length; ++i)
			{
				chunks[i].SetActive(false);
			}
		}
		public Transform GetChunksParent() {
			return m_chunksNode;
		}
		/// <summary>
		/// Does nothing when no chunk node exists yet, meaning Init has not run.
		/// </summary>
		public void SetChunksParent(Transform parent) {
			if (m_chunksNode != null) {
				// Detaches the node and each chunk, moves the node to the new parent's pose, then
				// reattaches the chunks so their world poses stay put while the node moves.
				if (m_chunksNode.parent != null) {
					m_chunksNode.parent = null;
					m_chunksNode.localScale = Vector3.one;
					for (int i = 0; i < chunks.Length; ++i) {
						chunks[i].transform.parent = null;
					}
					if (parent != null) {
						m_chunksNode.position = parent.position;
						m_chunksNode.rotation = parent.rotation;
					}
					for (int i = 0; i < chunks.Length; ++i) {
						chunks[i].transform.parent = m_chunksNode;
					}
				}
				m_chunksNode.parent = parent;
			}
		}
	}


	/// <summary>
	/// Before its steps start, copies the animation's Reconstructing() result into its
	/// recosntructing field, so each spawn reads the state current at that moment.
	/// </summary>
	public class RecostructingActionList : ActionList
	{
		
		public SquareGeneration chunksAnimation;
		public RecostructingActionList(SquareGeneration chunksAnimation) : base()
		{
			this.chunksAnimation = chunksAnimation;
		}
		protected override void OnStart ()
		{
			chunksAnimation.recosntructing = chunksAnimation.Reconstructing();
			base.OnStart ();
		}
	}
	/// <summary>
	/// One-step action: writes the flag to its target and reports Stopped on its first step.
	/// </summary>
	public class SetReconstructingAction : Action
	{
		public bool reconstructing;
		
		DieAndRespawn m_target;
		public SetReconstructingAction(DieAndRespawn target, bool reconstructing) : base()
		{
			this.reconstructing = reconstructing;
			m_target = target;
		}
		protected override ActionStatus Step ()
		{
			m_target.reconstructing = reconstructing;
			return ActionStatus.Stopped;
		}
	}

	/// <summary>
	/// Rebuilds its children from PlayerManager.main.activePlayers each time it starts.
	/// </summary>
	public class SpawnPlayersAction : ActionParallelList
	{
		public static Event onStartSpawning = new Event();
		public static Event onPlayersSpawned = new Event();

		public SpawnPlayersAction() : base()
		{
		}
        
		protected override void OnStart()
		{
			// Cleared first so that repeated spawns do not pile up the previous round's actions.
			Clear();
            System.Collections.Generic.List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
			if(Publishing.Get().build == Publishing.Build.Final)
			{
				for(int i = 0; i < activePlayers.Count; ++i)
				{
					Add(activePlayers[i].c_dieAndRespawn.Spawn());
				}
			}
			else
			{
				float[] delayArray =  TestSettings.Get().playerSpawnDelays;
				// With exactly four delays, each player's spawn waits delayArray[i], and every
				// player after the first is first moved to 1000 on each axis.
				if(delayArray.Length == 4)
				{
					for(int i = 0; i < activePlayers.Count; ++i)
					{
						if(i > 0)
						{
							Add(new SetPositionAction(activePlayers[i].transform, Vector3.one * 1000f));
						}
						AddWithDelay(activePlayers[i].c_dieAndRespawn.Spawn(), delayArray[i]);
					}
				}
				else
				{
					for(int i = 0; i < activePlayers.Count; ++i)
					{
						Add(activePlayers[i].c_dieAndRespawn.Spawn());
					}
				}
			}
			// Starts the base list only after the children have been added.
			base.OnStart();
			onStartSpawning.Dispatch();
		}
		protected override void OnFinish ()
		{
			onPlayersSpawned.Dispatch();
		}
	}

	public class GetAwesomeLineEffect : BezierLineEffect
	{
		public TrailTail trailTail;
		float m_lastAlpha = 0f; 
		protected override void OnAnimationStart ()
		{
			// Resetting the last alpha makes each run trace the trail from the start of the curve.
			m_lastAlpha = 0f;
			base.OnAnimationStart ();
			trailTail.ClearTrail();
			trailTail.StopEmitting();
			transform.position = m_initTransform.position;
			trailTail.ShowTrailTail().Execute();
			// The colour sits 70% of the way from the background colour toward the special colour.
			color = Color.Lerp(StyleManager.currentPalette.background, StyleManager.currentPalette.special, 0.7f);
		}
		/// <summary>
		/// Steps from the last alpha toward alpha in 0.01 increments, updating the trail at each
		/// step so large frame jumps still leave a smooth trail; going from 0.20 to 0.25 updates at
		/// 0.20 through 0.24.
		/// </summary>
		protected override void MoveToPoint (float alpha)
		{
			float lineAlpha = 0.01f;
			while(m_lastAlpha < alpha)
			{
				Vector3 pos = m_bezierSpline.GetPositionAt(m_lastAlpha);
				transform.position = pos + Vector3.forward * 0.05f;
				
				trailTail.DoUpdate(0f, false);
				m_lastAlpha = Mathf.Min(alpha, m_lastAlpha + lineAlpha);
			}

			// Faces the point 0.01 further along the curve, with a 0.05 forward offset on the
			// sampled positions.
			Vector3 nextPos = m_bezierSpline.GetPositionAt(alpha + 0.01f);
			Vector3 deltaPos = (nextPos - transform.position).normalized;
			transform.rotation = Quaternion.LookRotation(Vector3.forward, deltaPos);
		}
		protected override void OnAnimationFinish ()
		{
			trailTail.ClearTrail();
			trailTail.StopEmitting();
			base.OnAnimationFinish ();
		}
		/// <summary>
		/// Colours the trail material as well as the base effect.
		/// </summary>
		public override void SetColor(Color color)
		{
			trailTail.SetMaterialColor(color);
			base.SetColor(color);
		}
	}
	public class HarmlessBullet : MonoBehaviour 
	{
		float speed = 18.0f;
		float speedToPlayerMultiplier = 0.3f;
		GameObject m_owner = null;
		bool m_hasBeenInit = false;
		int m_bulletCollisionableLayer;
		int m_bulletDeflectorLayer;
		Vector3 m_lastPos; 

		int m_layerIgnoreBullets = 0;
		int m_layerDeflectBullets = 0;
		int m_layerBullets = 0;
		public ParticleEmitter collisionParticlesPrefab;
		private ParticleEmitter collisionParticles;
		
		/// <summary>
		/// The collision mask keeps every layer except the ignore, deflect and bullet layers;
		/// deflectors get a mask of their own.
		/// </summary>
		void Start()
		{
			m_layerIgnoreBullets = LayerMask.NameToLayer("BulletIgnoreCollision");
			m_layerBullets = LayerMask.NameToLayer("Bullet");
			m_layerDeflectBullets = LayerMask.NameToLayer("DeflectBullets");
			m_bulletDeflectorLayer = 1 << m_layerDeflectBullets;
			m_bulletCollisionableLayer = ~(1 << m_layerIgnoreBullets) & ~m_bulletDeflectorLayer & ~(1 << m_layerBullets);

			GetComponent<Renderer>().material.color = StyleManager.Get().GetSpecialColor();

			// One emitter per bullet, made a sibling of the bullet so that it does not move with
			// it.
			collisionParticles = Instantiate(collisionParticlesPrefab, transform.position, Quaternion.identity) as ParticleEmitter;
			collisionParticles.transform.parent = transform.parent;
		}

		/// <summary>
		/// m_lastPos starts at the owner, so the first FixedUpdate raycasts from the owner to the
		/// bullet.
		/// </summary>
		public void Init(GameObject owner, Vector3 dir)
		{
			m_owner = owner;
			transform.LookAt(transform.position + dir);
			GetComponent<Rigidbody>().velocity = transform.forward * speed;
			m_hasBeenInit = true;
			m_lastPos = owner.transform.position;
		}
		void Update()
		{
			// A spent bullet parks at (1000, 1000) with no velocity and returns to the pool once
			// its particles have died out.
			if(!m_hasBeenInit)
			{
				if(collisionParticles.particleCount == 0)
				{
					InstancePoolManager<HarmlessBullet>.Get().AddInstanceToPool(this);
				}
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				transform.position = new Vector3(1000f, 1000f, 0.0f);
				return;
			}
		}
		/// <summary>
		/// Casts along the movement of the last physics step, then advances the start point.
		/// </summary>
		void FixedUpdate()
		{
			Vector3 rayDir = (transform.position - m_lastPos);
			float distance = rayDir.magnitude;
			CastRays(rayDir, distance);
			m_lastPos = transform.position;
		}

		void CastRays(Vector3 rayDir, float distance)
		{
			RaycastHit hit;
			// Rays reach twice the step distance; deflectors are tested first, and a successful
			// deflect skips collision handling, assuming the hit collider's parent holds the
			// PlayerStats.
			if(Physics.Raycast(m_lastPos, rayDir, out hit, distance * 2.0f, m_bulletDeflectorLayer))
			{
				PlayerStats stats = (hit.collider.transform.parent.gameObject).GetComponent(typeof(PlayerStats)) as PlayerStats;
				if(stats != null && Deflect(hit.collider.transform.position, stats))
				{
					return;
				}
			}
			if(Physics.Raycast(m_lastPos, rayDir, out hit, distance * 2.0f, m_bulletCollisionableLayer))
			{
				ProcessCollision(hit.collider, hit.point);
			}
		}

		/// <summary>
		/// Returns false only when the bullet is already spent; any hit clears m_hasBeenInit except
		/// a deflect by an attacking player.
		/// </summary>
		bool ProcessCollision(Collider col,Vector3 colPos)
		{
			if(!m_hasBeenInit)
			{
				return false;
			}
			if(col.CompareTag(PlayerStats.playerTag))
			{
				PlayerStats stats = (col.gameObject).GetComponent(typeof(PlayerStats)) as PlayerStats;
				if(stats.c_attackCircle.IsAttacking())
				{
					Deflect(transform.position, stats);
					return true;
				}
				// A player not attacking is pushed by 30% of the bullet's velocity.
				col.GetComponent<Rigidbody>().velocity += GetComponent<Rigidbody>().velocity * speedToPlayerMultiplier;
				m_hasBeenInit = false;
			}
			else if(col.CompareTag(Enemy.enemyTag))
			{
			
				// Enemies are killed only when the current owner carries PlayerStats.
				if(m_owner.GetComponent<PlayerStats>() != null)
				{
					m_hasBeenInit = false;
					SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.BulletHitEnemy, colPos);
					Enemy aux = (col.GetComponent(typeof (Enemy))) as Enemy;
					if(aux != null){
						aux.Die(null, -1, Enemy.DieCause.Unknown);
					}
				}
			}
			else 
			{
				SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.BulletHitScenario, colPos);
				ParticleEmitter aux = EmitParticles(colPos);
				// Particles take the colour of the scenario element that was hit.
				Color particleColor = Game.Get().GetScenarioArea().GetScenarioElementColor(col);

				aux.GetComponent<ParticleRenderer>().material.color = particleColor;
				m_hasBeenInit = false;
			}
			return true;
		}
		/// <summary>
		/// Fails when newOwner already owns the bullet; otherwise reverses the velocity, transfers
		/// ownership and plays sound, wave, shake and vibration.
		/// </summary>
		public bool Deflect(Vector3 deflectingFrom, PlayerStats newOwner)
		{
			if(m_owner == newOwner.gameObject)
			{
				return false;
			}
			SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.RepelBullet, transform.position);
			WaveExpansionEffect circ = InstancePoolManager<WaveExpansionEffect>.Get().GetInstance();
			circ.expandSize = 1f;
			circ.expandTime = 0.20f;
			circ.Expand(transform.position).Execute();
			m_owner = (newOwner.gameObject);
			GetComponent<Rigidbody>().velocity = -GetComponent<Rigidbody>().velocity;
			CameraManager.Get().ShakeCamDir(0.05f,1,0.2f,GetComponent<Rigidbody>().velocity);
			GamePadVibrateAction act = new GamePadVibrateAction(newOwner.GetControllerIndex() - 1, VibrateRotor.Weak, 1.0f,0.6f,0.1f,Ease.Linear);
			act.Execute();
			return true;
		}
		/// <summary>
		/// Reuses the bullet's single emitter, moving it to the hit point.
		/// </summary>
		ParticleEmitter EmitParticles(Vector3 pos)
		{
			collisionParticles.transform.position = pos;
			collisionParticles.transform.rotation = transform.rotation;
			collisionParticles.Emit();
			return collisionParticles;
		}
	}
}
