/*
 * Builds and animates a square arena of four walls plus its platforms, and answers geometry and
 * color queries about it. Init must run once before anything else: it initializes the
 * ScenarioPlatforms and ScenarioBehaviour components, creates the walls off-screen and builds a
 * fixed set of reusable action trees (appear, hide, impact, replica swap) whose interpolations
 * point at those walls. DetermineNextSize picks the next size, and GenerateScenario then writes
 * new start, end and duration values into those prebuilt interpolations according to
 * m_generateMode, so the actions the getters return play the layout most recently generated. When
 * geometry shaders are available, Update draws the walls each frame as rounded quads whose corners
 * depend on how far each wall still is from its target; otherwise renderers are toggled per wall.
 * The first instance to wake becomes the static main, and only main moves the camera when
 * generating.
 */
using lemon;
using lemon.graphic;
using UnityEngine;

namespace flatHeroes {
public class ScenarioArea : MonoBehaviour {
	/// <summary>
	/// Side length of the arena; GenerateScenario sets both it and m_height to the same next size,
	/// and bounds, corners, random positions and the camera shake all read it.
	/// </summary>
	public float m_width;
	public float m_height;
	public Wall cubeWallPrefab;
	public float wallThickness = 0.1f;
	public float wallDepth = 2f;
	public float rotationTime = 0.6f;
	public bool fitCamera = true;

	/// <summary>
	/// Set by Awake to the first instance only; GenerateScenario and CreateAnimations check it
	/// before touching camera interpolations, which exist only on that instance.
	/// </summary>
	public static ScenarioArea main = null;
	/// <summary>
	/// Dispatched as the last step of GenerateScenario, after walls, platforms and rotation have
	/// their new targets.
	/// </summary>
	public static lemon.Event onSetScenarioSize = new lemon.Event();
	
	private Wall[] m_walls;
	/// <summary>
	/// Wall count; it sizes the per-wall arrays built in CreateWalls and CreateAnimations and gives
	/// the 90 degree step between wall rotations.
	/// </summary>
	private int m_numSides = 4;
	private float m_animationTime;
	private ActionParallelList m_appearAnimation;
	private ActionList m_showInmediate;
	private ActionParallelList m_deactiveRenderers;
	private ActionParallelList m_activateRenderers;
	private ActionList m_hideAnimation;
	private ActionParallelList m_impactAnimation;
	private ActionParallelList m_replaceByReplica;
	public ScenarioPlatforms c_scenarioPlatforms;
	public ScenarioBehaviour c_scenarioBehaviour;

	private DelayedAction[] m_delayedWallPositionIn;
	private PositionInterpolation[] m_interpolatePos;
	private PositionInterpolation[] m_interpolateOutPos;
	private PositionInterpolation[] m_impactReaction;
	private PositionInterpolation[] m_impactCalmDown;
	private Wall.SizeInterplation[] m_interpolateSize;
	/// <summary>
	/// Danger state each wall had after the last GenerateScenario; it decides whether a wall needs
	/// recoloring and makes Update draw that wall with color index 5.
	/// </summary>
	private bool[] m_previusDangerWallStatus;
	private RotationInterpolation m_rotation;
	private CameraPositionInterpolation m_cameraPositionInterpolationPrev;
	private CameraPositionInterpolation m_cameraPositionInterpolationPost;
	private ActionParallelList m_activateDangerElements;

	public GenerateMode m_generateMode;
	/// <summary>
	/// Side index handed to platform setup; GenerateScenario swaps the values 1 and 3 in place
	/// afterwards, so the field holds the swapped value once it returns.
	/// </summary>
	public int mainSide;
	private int m_previousSide;
	/// <summary>
	/// Offset the caller asked for, kept so OnPaletteChange can redo the ban check against a new
	/// palette.
	/// </summary>
	private int m_requestedColorOffset;
	private int m_colorOffset;
	private float m_nextIconScale;
	private float m_nextScenarioSize;
	private ScenarioSize m_scenarioSize;
	public bool forceDontDrawnWalls;
	private bool m_avoidDangerWalls;

	public enum DisapearMode {Decompose, ScaleDown, Snap}
	public enum GenerateMode {Compose, Adapt, ScaleUp, Snap}

	public enum ScenarioSize {Small = 0, Medium = 1, Big = 2, Huge = 3, Count}
	/// <summary>
	/// Largest distance, found during this frame's Update, between a drawn wall and its position
	/// target; it is reset to zero in frames where walls are not drawn and stays zero when geometry
	/// shaders are unavailable.
	/// </summary>
	public float furtherWalDistance {get; private set;}

	public ScenarioReplica replica { get; private set; }
	public int colorOffset {
		get { return m_colorOffset; }
		set { SetColorOffset(value); }
	}

	/// <summary>
	/// Only the first instance becomes main; later ones leave it unchanged.
	/// </summary>
	private void Awake() {
		if (main == null)

			main = this;
	}

	/// <summary>
	/// Must run before GenerateScenario or any action getter: the ScenarioPlatforms and
	/// ScenarioBehaviour components on this GameObject are initialized first, then the walls are
	/// created, and CreateAnimations depends on both the walls and those components.
	/// </summary>
	public void Init() {
		if (TestSettings.Get().trailerStageHowTo)
			fitCamera = false;

		// Slight negative z offset for the whole arena; GetCornerPosForWidth adds
		// transform.position, so corners carry it.
		transform.position = -Vector3.forward * 0.01f;
		colorOffset = 0;
		furtherWalDistance = 0f;
		c_scenarioPlatforms = GetComponent(typeof(ScenarioPlatforms)) as ScenarioPlatforms;			
		c_scenarioBehaviour = GetComponent(typeof(ScenarioBehaviour)) as ScenarioBehaviour;

		c_scenarioPlatforms.Init(this);
		c_scenarioBehaviour.Init(this);
		CreateWalls();
		CreateAnimations();
	}

	/// <summary>
	/// Returns the one list built in CreateAnimations, not a new action; every call gets the same
	/// instance, as with the other action getters.
	/// </summary>
	public Action Hide() {
		return m_hideAnimation;
	}
	
	public Action ActivateRenderers() {
		return m_activateRenderers;
	}

	public Action DeactiveWallsRenderers() {
		return m_deactiveRenderers;
	}

	public void DeactiveDangerWallsPulse() {
		m_avoidDangerWalls = true;
		for (int i = 0; i < 0; ++i)
			m_walls[i].c_dangerObject.gameObject.SetActive(false);
	}

	public Vector3 scenarioCenter {
		get { return Vector3.zero; }
	}

	public float nextScenarioSize {
		get {return m_nextScenarioSize;}
	}

	public ScenarioSize scenarioSize {
		get {return m_scenarioSize;}
	}

	/// <summary>
	/// The size category is stored at once, while the numeric size and icon scale only take effect
	/// in GenerateScenario. Example: Medium gives base 6, icon scale 1 and a size drawn uniformly
	/// from 4.8 to 7.2; Small gives 3.2 to 4.8 with icon scale 0.55; Huge gives 8 to 12 with 2.2.
	/// </summary>
	public void DetermineNextSize(ScenarioSize scenarioSize) {
		m_scenarioSize = scenarioSize;
		m_nextIconScale = 1;

		float size = 1;

		switch (scenarioSize) {
		case ScenarioSize.Small:
			size = 4;
			m_nextIconScale = 0.55f;
			break;
		case ScenarioSize.Medium:
			size = 6;
			break;
		case ScenarioSize.Big:
			m_nextIconScale = 1.5f;
			size = 7.5f;
			break;
		case ScenarioSize.Huge:
			m_nextIconScale = 2.2f;
			size = 10;
			break;
		}
		m_nextScenarioSize = Random.Range(size * 0.8f, size * 1.2f);
	}

	/// <summary>
	/// Explicit size, with the icon scale relative to a size of 6, so 9 gives 1.5; m_scenarioSize
	/// keeps its previous category.
	/// </summary>
	public void DetermineNextSize(float scenarioSize) {
		m_nextIconScale = scenarioSize / 6f;
		m_nextScenarioSize = scenarioSize;
	}

	/// <summary>
	/// Reads wall 1's current local position, so it follows running animations. Once the wall is
	/// settled per CalculateWallPos, the larger component is half the width, for example 3 for
	/// width 6 and thickness 0.1.
	/// </summary>
	public float GetCurrentWidth() {
		return Mathf.Max(Mathf.Abs(m_walls[1].transform.localPosition.x), Mathf.Abs(m_walls[1].transform.localPosition.y));
	}

	/// <summary>
	/// Only wall 0's in and out position interpolations are checked, together with the shared
	/// impact animation.
	/// </summary>
	public bool IsExpanding() {
		return m_interpolateOutPos[0].IsActive() || m_interpolatePos[0].IsActive() || m_impactAnimation.IsActive();
	}

	/// <summary>
	/// Each player adds 0.02 to a uniform roll. For 5 players the sum starts at 0.1, so Small
	/// becomes impossible, Medium needs a roll below 0.8, Big below 0.89, and Huge takes the rest.
	/// </summary>
	public static ScenarioSize GetScenarioSizeByNumPlayers(int numPlayers) {
		float probability = Random.value + numPlayers * 0.02f;
		if (probability < 0.1f)
			return ScenarioSize.Small;
		else if (probability < 0.9f)
			return ScenarioSize.Medium;
		else if (probability < 0.99f)
			return ScenarioSize.Big;
		else 
			return ScenarioSize.Huge;
	}

	/// <summary>
	/// Applies the size chosen by DetermineNextSize. It retargets the camera, wall position, wall
	/// size and rotation interpolations and sets danger state according to m_generateMode. Compose
	/// and Snap also place things immediately; the animated part only plays when the list from
	/// GetSpawnAction runs.
	/// </summary>
	public void GenerateScenario() {
		float width = m_nextScenarioSize;
		float iconScale = m_nextIconScale;
		
		// The current rotation is saved and cleared so the world positions written and compared
		// below line up with the unrotated axes; it is restored or animated at the end.
		Quaternion rotation = transform.rotation;
		transform.rotation = Quaternion.identity;

		ModifierManager.Get().SetIconScale(iconScale);

		// Compared before m_width is overwritten; it picks which camera interpolation carries the
		// move in Adapt and Snap.
		bool cameraNeedToZoomOut = width > m_width;
		m_width = width;
		m_height = width;

		if (main == this) {
			
			// The camera pulls back twice the side length, so width 6 gives z = -12.
			Vector3 newCamPosition = new Vector3(0, 0, -m_width * 2);

			switch (m_generateMode) {

				case GenerateMode.Compose:
					if (!TestSettings.Get().trailerStageHowTo)
						CameraManager.Get().SetCameraPosition(new Vector3(0, 0, -m_width * 2));

					// Zero time with equal start and end leaves both camera steps with nothing to
					// do when the appear animation runs.
					m_cameraPositionInterpolationPrev.SetTime(0);
					m_cameraPositionInterpolationPost.SetTime(0);
					
					m_cameraPositionInterpolationPrev.Set(newCamPosition, newCamPosition);
					m_cameraPositionInterpolationPost.Set(newCamPosition, newCamPosition);
					break;

				// When zooming out, the first interpolation moves from the current camera position
				// over 0.3 s and the second holds; when the size shrinks or stays the same, the
				// first holds and the second moves.
				case GenerateMode.Adapt:
					if (cameraNeedToZoomOut) {//first backworks, then forward
						m_cameraPositionInterpolationPrev.Set(CameraManager.Get().GetCameraPosition(), newCamPosition);
						m_cameraPositionInterpolationPost.Set(newCamPosition , newCamPosition);
						m_cameraPositionInterpolationPrev.SetTime(0.3f);
						m_cameraPositionInterpolationPost.SetTime(0.0f);
					}
					else { //first forwards, then backward
						m_cameraPositionInterpolationPrev.Set(CameraManager.Get().GetCameraPosition(), CameraManager.Get().GetCameraPosition());
						m_cameraPositionInterpolationPost.Set(CameraManager.Get().GetCameraPosition(), newCamPosition);
						m_cameraPositionInterpolationPrev.SetTime(0.0f);
						m_cameraPositionInterpolationPost.SetTime(0.3f);
					}
					break;

				// Same split as Adapt but with zero durations; with fitCamera the camera is also
				// placed at its target directly.
				case GenerateMode.Snap:
					if (cameraNeedToZoomOut) {//first backworks, then forward
						m_cameraPositionInterpolationPrev.Set(CameraManager.Get().GetCameraPosition(), newCamPosition);
						m_cameraPositionInterpolationPost.Set(newCamPosition , newCamPosition);
					}
					else { //first forwards, then backward
						m_cameraPositionInterpolationPrev.Set(CameraManager.Get().GetCameraPosition(), CameraManager.Get().GetCameraPosition());
						m_cameraPositionInterpolationPost.Set(CameraManager.Get().GetCameraPosition(), newCamPosition);
					}
					m_cameraPositionInterpolationPrev.SetTime(0.0f);
					m_cameraPositionInterpolationPost.SetTime(0.0f);


					if (fitCamera) {
						CameraManager.Get().SetCameraPosition(newCamPosition);

						WinerSquare [] winners = Game.Get().GetWinningSquares();
					}
					
					break;
			}
		}

		// The danger activation list is shared with the appear animation, so it is emptied here
		// and refilled with this layout's danger walls.
		m_activateDangerElements.Clear();

		// 90 degrees for four walls; wall i is turned to i*90+180, so wall 1 ends at 270.
		float angle = 360f / m_numSides;
		for (int i = 0; i < m_walls.Length; i++) {
			int sideIndex = i;

			// Even walls take the height and odd ones the width; both are equal here because
			// m_height was set to m_width.
			float wallSizeInDirection = i % 2 == 0 ? m_height : m_width;
			Vector3 dir = i % 2 == 0 ? Vector3.up : Vector3.right;
			dir *= Utils.BoolToSign(i == 0 || i == 3);
			Vector3 wallNormal = i % 2 == 0 ? Vector3.right : Vector3.up;
			wallNormal *= Utils.BoolToSign(i == 0 || i == 1);

			m_walls[i].transform.parent = transform;
			m_walls[i].transform.rotation = Quaternion.identity;
			m_walls[i].transform.Rotate(0, 0, i * angle + 180);
			
			Vector3 posWithoutZ = CalculateWallPos(i, m_width, m_height, wallThickness);
			Transform t = m_walls[i].transform;

			Vector3 outerPosWithoutZ = Vector3.zero;
			// Default duration, overridden by the animation-type branches below.
			m_animationTime = 0.6f;
			m_delayedWallPositionIn[i].delayTime = 0.0f;

			// m_animationType is initialized to 3, which selects the side-slide branch with
			// staggered delays.
			if (m_animationType == 0) { // jump from behind
				outerPosWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, Random.Range(50f, 200f));
			}
			else if (m_animationType == 1) { // jump from up
				outerPosWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, 0) + wallNormal * 20f;
				m_animationTime = 1.2f;
			}
			else if (m_animationType == 2) { // jump from his side
				outerPosWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, 0) + GetSideDisplacementOutDirection(i) * m_width * 1.4f;
				m_animationTime = 0.50f;
			}
			else if (m_animationType == 3) { // jump from its side waiting to its brothers
				// For width 6 the wall starts 7.2 units out along its side direction. Outside
				// Adapt, wall i waits i*0.08 s, so wall 3 starts after 0.24 s, and each slide
				// lasts 0.4 s.
				outerPosWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, 0) + GetSideDisplacementOutDirection(i) * m_width * 1.2f;
				if (m_generateMode != GenerateMode.Adapt)
					m_delayedWallPositionIn[i].delayTime = sideIndex * 0.08f;
				else
					m_delayedWallPositionIn[i].delayTime = 0.0f;
					
				m_animationTime = 0.4f;
			}
			else if (m_animationType == 4) { // go to top
				outerPosWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, 0) +  GetSideDisplacementInDirection(i) * 20f;
				m_animationTime = 1.2f;
			}

			Vector3 destinyPostWithoutZ = new Vector3(posWithoutZ.x, posWithoutZ.y, 0);

			// An impact pushes a wall outward by 5% of its length (0.3 units for length 6), and
			// the calm-down step returns it to its rest position.
			m_impactReaction[i].Set(posWithoutZ + GetSideDisplacementOutDirection(i) * wallSizeInDirection * 0.05f);
			m_impactCalmDown[i].Set(posWithoutZ);
			// ScaleUp matches no case in this switch or in the size switch below, so wall
			// positions, sizes and their interpolations keep their earlier values in that mode.
			switch (m_generateMode) {
			// The danger history is reset so every danger wall is recolored, and the wall jumps to
			// its outer start before easing in.
			case GenerateMode.Compose:
				m_previusDangerWallStatus[i] = false;
				t.position = outerPosWithoutZ;
				m_interpolatePos[i].Set(outerPosWithoutZ, destinyPostWithoutZ, m_animationTime, Ease.OutQuad);
				break;
			// Adapt moves the wall from wherever it is now; a wall already within about 0.03 units
			// of its target (squared distance 0.001) gets zero time, so it does not move.
			case GenerateMode.Adapt:
				m_interpolatePos[i].Set(t.position, destinyPostWithoutZ, m_animationTime, Ease.Linear);
				if (Mathf.Abs((t.position - destinyPostWithoutZ).sqrMagnitude) < 0.001f)
					m_interpolatePos[i].SetTime(0f);
				break;
			// The wall is placed at its target directly, and its interpolation time and delay are
			// both zeroed.
			case GenerateMode.Snap:
				m_interpolatePos[i].Set(t.position, destinyPostWithoutZ, m_animationTime, Ease.Linear);
				m_interpolatePos[i].SetTime(0.0f);
				m_delayedWallPositionIn[i].delayTime = 0.0f;
				m_walls[i].transform.localPosition = destinyPostWithoutZ;
				break;
			}
			
			// Out interpolation used by Hide: it starts from the wall's position when it runs and
			// ends at this layout's outer point.
			m_interpolateOutPos[i].Set(outerPosWithoutZ, m_animationTime, Ease.InQuad);
			m_interpolateOutPos[i].useCurrentValueAsStart = true;


			// Compose and Snap set the final size immediately; Adapt animates it unless the size
			// already matches exactly. The Set after the switch reads the current size as its
			// start, so in Compose and Snap the start and end are equal.
			switch (m_generateMode) {
			case GenerateMode.Compose:
				m_walls[i].SetSize(new Vector3(wallSizeInDirection, wallThickness, wallDepth));
				m_interpolateSize[i].SetTime(0);
				break;
			case GenerateMode.Adapt:
				m_interpolateSize[i].SetTime(m_animationTime);
				if (m_walls[i].GetSize() == new Vector3(wallSizeInDirection, wallThickness, wallDepth))
					m_interpolateSize[i].SetTime(0);
				break;
			case GenerateMode.Snap:
				m_walls[i].SetSize(new Vector3(wallSizeInDirection, wallThickness, wallDepth));
				m_interpolateSize[i].SetTime(0);
				break;
			} 

			m_interpolateSize[i].Set(m_walls[i].GetSize(), new Vector3(wallSizeInDirection, wallThickness, wallDepth));
			
			bool isDangerWall = false;

			// The danger layout comes from the level for trials, coop and challenges whose
			// CurrentLevelIsRandomSurvival returns None, and from the game mode for every other
			// mode. Challenges with any other survival seed get no danger walls.
			switch (Game.Get().GetMode()) {
				case Game.Mode.TrialsSingle:
				case Game.Mode.Coop:
					isDangerWall = LevelManager.current.dangerWalls [i];
					break;
				case Game.Mode.Challenges:
					if (Game.challengeMode.CurrentLevelIsRandomSurvival() == ChallengeMode.SurvivalSeed.None)
						isDangerWall = LevelManager.current.dangerWalls [i];
					else
						isDangerWall = false;
					break;
				default:
					 
					isDangerWall = GameMode.current.dangerWalls [i];
					break;
			}
			
			// Once DeactiveDangerWallsPulse has set this flag, danger is cleared for every wall.
			isDangerWall &= !m_avoidDangerWalls; 

			// A wall that newly becomes dangerous is recolored, and its activation is queued for
			// the delayed step of the appear animation instead of running now. A wall that is no
			// longer dangerous is deactivated at once.
			if (isDangerWall) {
				if (!m_previusDangerWallStatus[i])
					m_walls[i].SetColor();
				m_activateDangerElements.Add(m_walls[i].c_dangerObject.GetActivateAction());
			}
			else {
				if (m_walls[i].c_dangerObject.m_active)
					m_walls[i].c_dangerObject.GetDeactivateAction().Execute();
				m_walls[i].SetColor();
			}


			m_walls[i].render = true;
			m_previusDangerWallStatus[i] = isDangerWall;
		}

		// Platforms are set up with the side value from before the 1 and 3 swap below.
		c_scenarioPlatforms.SetupPlatforms(mainSide); 
			
		// The swap makes side 1 rotate the arena by 270 degrees and side 3 by 90. Because mainSide
		// is written back, calling again without resetting it swaps the value back.
		if (mainSide == 1)
			mainSide = 3;
		else if (mainSide == 3)
			mainSide = 1;

		Vector3 rot = new Vector3(0, 0, 90f * mainSide);

		
		// Adapt restores the saved rotation and turns to the new side over 0.4 s; the other modes
		// jump straight to it.
		if (mainSide != m_previousSide) {
			m_rotation.Set(rotation, Quaternion.Euler(rot));
			switch (m_generateMode) {
				case GenerateMode.Adapt:
					transform.rotation = rotation;
					m_rotation.SetTime(0.4f);
					break;
				case GenerateMode.Compose:
				case GenerateMode.ScaleUp:
				case GenerateMode.Snap:
					transform.rotation = Quaternion.Euler(rot);
					m_rotation.SetTime(0);
					break;
			}
		}
		else {
			// The rotation was cleared at the top, so Rotate lands exactly on rot, and the
			// zero-time interpolation with equal ends keeps the appear animation from turning the
			// arena.
			transform.Rotate(rot);
			m_rotation.Set(transform.rotation, Quaternion.Euler(rot));
			m_rotation.SetTime(0);
		}
		// Stored after the swap, so the next call compares against the swapped value.
		m_previousSide = mainSide;

		onSetScenarioSize.Dispatch();
	}

	private void CreateWalls() {
		// Walls start 1000 units away along x until GenerateScenario positions them; the replica
		// stays inactive until the replace-by-replica action turns it on.
		m_walls = new Wall[m_numSides];

		for (int i = 0; i < m_walls.Length; i++) {
			m_walls[i] = Wall.GenerateObject(i, this);
			m_walls[i].transform.localPosition = new Vector3(1000, 0, 0);
		}

		replica = ScenarioReplica.GenerateObject(this);
		replica.gameObject.SetActive(false);

		ActivateBouncyWalls(false);
	}

	/// <summary>
	/// The result is half the wall's length along its signed direction plus half the thickness
	/// along its signed normal. For width 6 and thickness 0.1, this puts the wall 3 units from the
	/// center on one axis and 0.05 units on the other.
	/// </summary>
	public static Vector3 CalculateWallPos(int wallIndex, float width, float height, float wallThickness) {
		float wallSizeInDirection = wallIndex % 2 == 0 ? height : width;
		Vector3 dir = wallIndex % 2 == 0 ? Vector3.up : Vector3.right;
		dir *= Utils.BoolToSign(wallIndex == 0 || wallIndex == 3);
		Vector3 wallNormal = wallIndex % 2 == 0 ? Vector3.right : Vector3.up;
		wallNormal *= Utils.BoolToSign(wallIndex == 0 || wallIndex == 1);
			
		return -dir * wallSizeInDirection * 0.5f + wallNormal * wallThickness * 0.5f;
	}

	/// <summary>
	/// Skips banned palette colors by stepping the offset modulo 4, trying at most four times. A
	/// request of 1 with color 1 banned and color 2 allowed ends at 2. If all four are banned, a
	/// request from 0 to 3 wraps back to itself. newOffset must be a valid index into
	/// bannedPlatformColor, and the walls are notified only when the effective offset changes.
	/// </summary>
	private void SetColorOffset(int newOffset) {
		m_requestedColorOffset = newOffset;
		for (int i = 0; i < 4; ++i) {
			if (StyleManager.currentPalette.bannedPlatformColor[newOffset]) {
				newOffset++;
				newOffset %= 4;
			}
			else
				break;
		}
		
		bool offsetChanged = m_colorOffset != newOffset;
		m_colorOffset = newOffset;
		if (offsetChanged) {
			for (int i = 0; i < m_walls.Length; ++i) {
				m_walls[i].OnColorOffsetChanged();
			}
		}
	}

	public void SetGenerateModeSnap() {
		m_generateMode = GenerateMode.Snap;
	}
	public void SetGenerateModeGenerate() {
		m_generateMode = GenerateMode.Compose;
	}
	public void SetGenerateModeAdapt() {
		m_generateMode = GenerateMode.Adapt;
	}
	/// <summary>
	/// ScaleUp matches none of GenerateScenario's wall switches, while its rotation switch treats
	/// ScaleUp like Compose and Snap.
	/// </summary>
	public void SetGenerateModeScaleUp(Vector3 startPosition, Vector3 startScale) {
		m_scaleUpStartPosition = startPosition;
		m_scaleUpStartScale = startScale;
		m_generateMode = GenerateMode.ScaleUp;
	}

	/// <summary>
	/// Enables or disables the bouncy component on every wall; CreateWalls starts them all
	/// disabled.
	/// </summary>
	public void ActivateBouncyWalls(bool active) {
		for (int i = 0; i < m_walls.Length; i++)
			m_walls[i].c_bouncyWall.enabled = active;
	}

	public Wall GetWall(int index) {
		return m_walls[index];
	}

	/// <summary>
	/// Builds the action trees once; GenerateScenario and the getters only retarget or return them.
	/// Requires the walls, c_scenarioBehaviour and c_scenarioPlatforms to be set first.
	/// </summary>
	private void CreateAnimations() {
		m_appearAnimation = new ActionParallelList();
		m_appearAnimation.name = "scenario appear animation";
		m_showInmediate = new ActionList();
		m_activateRenderers = new ActionParallelList();
		m_hideAnimation = new ActionList();
		m_impactAnimation = new ActionParallelList();
		m_previusDangerWallStatus = new bool[4];

		m_rotation = new RotationInterpolation(transform, Vector3.zero, 0.6f, Ease.InOutCubic);
		ActionParallelList rotationAnimation = new ActionParallelList();
		rotationAnimation.Add(m_rotation);
					
		ActionParallelList disappearAction = new ActionParallelList();
		// With the logoOnKill test setting, the disappear list gets timeFactor 30 and its platform
		// part gets 5.
		if (TestSettings.Get().logoOnKill) {
			disappearAction.timeFactor = 30;
		}

		m_deactiveRenderers = new ActionParallelList();
		// Hide runs, in list order, the walls and platforms leaving, then the renderers switching
		// off, then a stop of the behaviour's rotate action.
		m_hideAnimation.Add(disappearAction);
		m_hideAnimation.Add(m_deactiveRenderers);
		m_hideAnimation.Add(new StopAction(c_scenarioBehaviour.GetRotateAction()));

		m_delayedWallPositionIn = new DelayedAction[m_numSides];
		m_interpolatePos = new PositionInterpolation[m_numSides];
		m_interpolateOutPos = new PositionInterpolation[m_numSides];
		m_interpolateSize = new Wall.SizeInterplation[m_numSides];
		m_impactReaction = new PositionInterpolation[m_numSides];
		m_impactCalmDown = new PositionInterpolation[m_numSides];
		m_activateDangerElements = new ActionParallelList();

		// With geometry shaders the walls are drawn by Update, so toggling renderers only flips
		// m_drawWalls; otherwise each wall's renderer is switched by its own action.
		if (GeneratedGeometriesManager.geometryShadersAvailable) {
			m_activateRenderers.Add(new DelegateAction(EnableDrawWalls));
			m_deactiveRenderers.Add(new DelegateAction(DisableDrawWalls));
		}

		for (int i = 0; i < m_walls.Length; i++) {
			if (!GeneratedGeometriesManager.geometryShadersAvailable) {
				m_activateRenderers.Add(new ActivateRenderer(m_walls[i].gameObject, true, true));
				m_deactiveRenderers.Add(new ActivateRenderer(m_walls[i].gameObject, false, true));
			}

			m_interpolatePos[i] = new PositionInterpolation(m_walls[i].transform, Vector3.zero, 0f, Ease.Linear);
			m_interpolatePos[i].useLocalValues = true;
			// Wrapping the position interpolation in a DelayedAction lets GenerateScenario set a
			// per-wall delay without rebuilding the tree.
			m_delayedWallPositionIn[i] = new DelayedAction(m_interpolatePos[i], 0.0f);
			rotationAnimation.Add(m_delayedWallPositionIn[i]); 

			m_interpolateOutPos[i] = new PositionInterpolation(m_walls[i].transform, Vector3.zero, 0f, Ease.Linear);

			m_interpolateOutPos[i].useCurrentValueAsStart = true;
			m_interpolateOutPos[i].useLocalValues = true;
			disappearAction.Add(m_interpolateOutPos[i]);

			m_interpolateSize[i] = new Wall.SizeInterplation(m_walls[i], Vector3.one, 0f, Ease.Linear);
			rotationAnimation.Add(m_interpolateSize[i]); 

			// Each wall's impact is a sequence: a 0.15 s Explosion-eased push to the target set in
			// GenerateScenario, then a 0.3 s return. The four sequences run in parallel.
			ActionList reactionAnimation = new ActionList();
			m_impactAnimation.Add(reactionAnimation);

			m_impactReaction[i] = new PositionInterpolation(m_walls[i].transform, Vector3.zero, 0.15f, Ease.Explosion);
			m_impactReaction[i].useCurrentValueAsStart = true;
			m_impactReaction[i].useLocalValues = true;

			reactionAnimation.Add(m_impactReaction[i]); 
			m_impactCalmDown[i] = new PositionInterpolation(m_walls[i].transform, Vector3.zero, 0.3f, Ease.InOutQuad);
			m_impactCalmDown[i].useCurrentValueAsStart = true;
			m_impactCalmDown[i].useLocalValues = true;
			reactionAnimation.Add(m_impactCalmDown[i]); 
		}

		ActionList deactivateBottomPlatform = new ActionList();
		deactivateBottomPlatform.Add(c_scenarioPlatforms.DeactivateAction());
		if (TestSettings.Get().logoOnKill) {
			deactivateBottomPlatform.timeFactor = 5;
		}
		disappearAction.Add(deactivateBottomPlatform);

		ActionParallelList parentPhysics = new ActionParallelList();

		// The player list is read once here, so only players present when Init runs get a
		// SetDiePosition step in the appear animation.
		PlayerStats [] players = PlayerManager.main.allPlayers;
		ActionParallelList actionParallelPlayerSetDeath = new ActionParallelList();
		for (int i = 0; i < players.Length; ++i) {
			parentPhysics.Add(new SetParentAction(players [i].transform, transform)); //same anchor zoom;
			actionParallelPlayerSetDeath.Add(new DelegateAction(players [i].SetDiePosition));
		}

		// Turns the replica on, takes its snapshot, and switches the real walls' renderers off
		// 0.001 s later.
		m_replaceByReplica = new ActionParallelList();
		m_replaceByReplica.Add(new ActivateGameObject(replica.gameObject, true));
		m_replaceByReplica.Add(replica.GenerateSnapshotAction());
		m_replaceByReplica.AddWithDelay(m_deactiveRenderers, 0.001f); // Render First

		// Camera interpolations exist only on main; on other instances they stay null, and neither
		// GenerateScenario nor the appear list touches them.
		if (main == this) {
			m_cameraPositionInterpolationPrev = new CameraPositionInterpolation(Vector3.zero, 0.3f, Ease.InQuad);
			m_cameraPositionInterpolationPost = new CameraPositionInterpolation(Vector3.zero, 0.3f, Ease.InQuad);
		}

		m_appearAnimation.Add(m_activateRenderers);
		m_showInmediate.Add(m_activateRenderers);

		// fitCamera is read here at Init time, so changing it later does not add or remove these
		// camera steps.
		if (fitCamera && main == this)
			m_appearAnimation.Add(m_cameraPositionInterpolationPrev); 
		
		m_appearAnimation.Add(rotationAnimation);
		if (fitCamera && main == this)
			m_appearAnimation.Add(m_cameraPositionInterpolationPost);

		m_appearAnimation.Add(c_scenarioPlatforms.SpawnAnimation());
		m_showInmediate.Add(c_scenarioPlatforms.ShowInmediate());
		m_appearAnimation.Add(actionParallelPlayerSetDeath);
		m_appearAnimation.AddWithDelay(m_activateDangerElements, 1.0f); // 1 seconds delay between creation of walls and danger walls
	}
	/// <summary>
	/// forceDontDrawnWalls blocks drawing from being turned back on.
	/// </summary>
	public void EnableDrawWalls() {
		if (!forceDontDrawnWalls)
			m_drawWalls = true;
	}
	public void DisableDrawWalls(){
		m_drawWalls = false;
	}

	/// <summary>
	/// Runs the hide action only on walls whose danger object is active, without changing
	/// m_previusDangerWallStatus.
	/// </summary>
	public void HideDangerWalls() {
		for(int i = 0; i < m_walls.Length; i++)	{
			if (m_walls[i].c_dangerObject.m_active)
				m_walls[i].c_dangerObject.GetHideAction().Execute();
		}
	}

	/// <summary>
	/// Any index other than 0, 1 or 2 falls to the default case.
	/// </summary>
	private Vector3 GetSideDisplacementOutDirection(int side) {
		switch (side) {
		case 0: // left
			return Vector3.down;
		case 1: // down
			return Vector3.right;
		case 2: // right
			return Vector3.up;
		default: //top
			return Vector3.left;
		}
	}

	private Vector3 GetSideDisplacementInDirection(int side) {
		return -GetSideDisplacementOutDirection(side);
	}

	public Action GetSpawnAction() {
		return m_appearAnimation;
	}

	public Action ShowInmediate() {
		return m_showInmediate;
	}


	public Action GetImpactAction() {
		return m_impactAnimation;
	}

	/// <summary>
	/// Returns a new action on every call, unlike the cached getters.
	/// </summary>
	public ActionParallelList GenerateClearAction(float time, float sendAwayFactor, Ease ease) {
		return new ClearWallsAction (this, time, sendAwayFactor, ease);
	}

	public float GetWidth() {
		return m_width;
	}

	public float GetHeight() {
		return m_height;
	}

	public Vector3 GetCornerPos(Vertical vertical, Horizontal side) {
		return GetCornerPosForWidth(m_width, vertical, side);
	}

	/// <summary>
	/// Both axes use the same size, so width 6 puts a corner 3 units from transform.position on
	/// each axis, with the signs taken from the Vertical and Horizontal values.
	/// </summary>
	public Vector3 GetCornerPosForWidth(float size, Vertical vertical, Horizontal side) {
		Vector3 cornerRelativePos = new Vector3(size * 0.5f * Utils.SideToSign(side), size * 0.5f * Utils.VerticalToSign(vertical), 0f);
		return transform.position + cornerRelativePos;
	}

	public Vector3 GetRandomPositionInside(float boundaryMargins) {
		return GetRandomPositionInside(boundaryMargins, 1f, 1f, 1f, 1f);
	}

	/// <summary>
	/// The factors scale the edge coordinates, not the margin. With center 0, width 6, margin 0.5
	/// and all factors 1, x falls between -2.5 and 2.5. Z is always 0.
	/// </summary>
	public Vector3 GetRandomPositionInside(float boundaryMargins, float rightFactor, float leftFactor, float topFactor, float downFactor) {
		float x = Random.Range((transform.position.x - m_width * 0.5f) * leftFactor + boundaryMargins, (transform.position.x + m_width * 0.5f) * rightFactor - boundaryMargins);
		float y = Random.Range((transform.position.y - m_height * 0.5f) * downFactor + boundaryMargins, (transform.position.y + m_height * 0.5f) * topFactor - boundaryMargins);
		float z = 0f;
		return new Vector3(x, y, z);
	}

	/// <summary>
	/// Measured from the origin, matching scenarioCenter; transform.position is ignored. Width 6
	/// with margin 0.5 accepts coordinates from -2.5 to 2.5.
	/// </summary>
	public bool IsInsideScenario(Vector3 position, float boundaryMargins) {
		if (position.x + boundaryMargins > m_width * 0.5f)
			return false;
		if (position.x - boundaryMargins < -m_width * 0.5f)
			return false;
		if (position.y + boundaryMargins > m_height * 0.5f)
			return false;
		if (position.y - boundaryMargins < -m_height * 0.5f)
			return false;
		return true;
	}
	
	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(this.transform.position, new Vector3(m_width, m_height));
	}

	public void SetPlatfomsBounciness(float linearLimit, float spring, float damper, float mass) {
		c_scenarioPlatforms.SetPlatfomsBounciness(linearLimit, spring, damper, mass);
	}

	public Action GetReplaceByReplicaAction() {
		return m_replaceByReplica;
	}

	#region composition_layer
	private bool m_drawWalls = true;
	private float[] m_musicSamples = new float[64];
	/// <summary>
	/// Re-runs the ban check with the stored request, because the new palette may ban different
	/// colors, before the walls and platforms refresh.
	/// </summary>
	public void OnPaletteChange() {
		SetColorOffset(m_requestedColorOffset);
		for (int i = 0; i < m_walls.Length; i++)
			m_walls[i].OnPaletteChange();
		c_scenarioPlatforms.OnPaletteChange();
	}
	


	public void ApplyPalette(Palette palette){
		for(int i = 0; i < m_walls.Length; i++)
			m_walls[i].ApplyPalette(palette);

		c_scenarioPlatforms.ApplyPalette(palette);
	}

	/// <summary>
	/// furtherWalDistance is reset each frame and raised by GetCornersRadious for every wall drawn,
	/// so it ends as the largest such distance in this frame.
	/// </summary>
	void Update() {
		if(GeneratedGeometriesManager.geometryShadersAvailable) {
			furtherWalDistance = 0f;
			
			if(m_drawWalls) {
				int walls = m_walls.Length;
				float extrudeDistance = 0.6f;
				GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.GenericQuadRoundedSquares);
				// The base corner radius is 22% of the style roundness, so roundness 1 gives 0.22.
				float mainCornerRadius = StyleManager.scenarioRoundness * 0.22f;
				float smallCornerRadius = mainCornerRadius;
				float sideCornerRadius = smallCornerRadius;

				// The behaviour's current direction decides which side shape each wall index is
				// drawn as. In the North case, wall 1 is added only while its render flag is set.
				switch(c_scenarioBehaviour.GetCurrentDirection()) {
					case Direction.North:	AddDownWallToGeometry(	0, meshData, mainCornerRadius, extrudeDistance);
											if(m_walls[1].render) {
												AddRightWallToGeometry(	1, meshData, mainCornerRadius, extrudeDistance);
											}
											AddTopWallToGeometry(	2, meshData, mainCornerRadius, extrudeDistance); 
											AddLeftWallToGeometry(	3, meshData, mainCornerRadius, extrudeDistance);
											break;
					case Direction.South:	AddTopWallToGeometry(	0, meshData, mainCornerRadius, extrudeDistance); 
											AddLeftWallToGeometry(	1, meshData, mainCornerRadius, extrudeDistance);
											AddDownWallToGeometry(	2, meshData, mainCornerRadius, extrudeDistance);
											AddRightWallToGeometry(	3, meshData, mainCornerRadius, extrudeDistance);
											break;
					case Direction.East:	AddRightWallToGeometry(	0, meshData, mainCornerRadius, extrudeDistance);
											AddTopWallToGeometry(	1, meshData, mainCornerRadius, extrudeDistance); 
											AddLeftWallToGeometry(	2, meshData, mainCornerRadius, extrudeDistance); 
											AddDownWallToGeometry(	3, meshData, mainCornerRadius, extrudeDistance);
											break;
					case Direction.West:	AddRightWallToGeometry(	0, meshData, mainCornerRadius, extrudeDistance); 
											AddDownWallToGeometry(	1, meshData, mainCornerRadius, extrudeDistance);
											AddLeftWallToGeometry(2, meshData, mainCornerRadius, extrudeDistance); 
											AddTopWallToGeometry(3, meshData, mainCornerRadius, extrudeDistance);
											break;
				}
			}
		}
	}
	
	/// <summary>
	/// Down and top walls pass the quad width then height, while left and right walls swap them.
	/// Each side puts the big corner in a different slot of AddQuadRoundedCorners. Danger walls use
	/// color index 5 instead of the wall's colorType.
	/// </summary>
	private void AddDownWallToGeometry(int wallIndex, GeometryMeshData meshData, float mainCornerRadiusReference, float extrudeDistance) {
		Vector3 wallPosition = m_walls[wallIndex].transform.position;
		float bigCornerRadius, smallCornerRadius;
		GetCornersRadious(wallPosition, wallIndex, mainCornerRadiusReference, out bigCornerRadius, out smallCornerRadius);
		
		meshData.AddQuadRoundedCorners(wallPosition, m_walls[wallIndex].quadrillateral.width, m_walls[wallIndex].quadrillateral.height, smallCornerRadius, smallCornerRadius, smallCornerRadius, bigCornerRadius, extrudeDistance, m_previusDangerWallStatus[wallIndex] ? 5: (int)m_walls[wallIndex].colorType);
	}
	
	private void AddRightWallToGeometry(int wallIndex, GeometryMeshData meshData, float mainCornerRadiusReference, float extrudeDistance) {
		Vector3 wallPosition = m_walls[wallIndex].transform.position;
		float bigCornerRadius, smallCornerRadius;
		GetCornersRadious(wallPosition, wallIndex, mainCornerRadiusReference, out bigCornerRadius, out smallCornerRadius);

		meshData.AddQuadRoundedCorners(wallPosition, m_walls[wallIndex].quadrillateral.height, m_walls[wallIndex].quadrillateral.width, smallCornerRadius, bigCornerRadius, smallCornerRadius, smallCornerRadius, extrudeDistance, m_previusDangerWallStatus[wallIndex] ? 5 : (int)m_walls[wallIndex].colorType);
	}
	
	private void AddTopWallToGeometry(int wallIndex, GeometryMeshData meshData, float mainCornerRadiusReference, float extrudeDistance) {
		Vector3 wallPosition = m_walls[wallIndex].transform.position;
		float bigCornerRadius, smallCornerRadius;
		GetCornersRadious(wallPosition, wallIndex, mainCornerRadiusReference, out bigCornerRadius, out smallCornerRadius);

		meshData.AddQuadRoundedCorners(m_walls[wallIndex].transform.position, m_walls[wallIndex].quadrillateral.width, m_walls[wallIndex].quadrillateral.height, bigCornerRadius, smallCornerRadius, smallCornerRadius, smallCornerRadius, extrudeDistance, m_previusDangerWallStatus[wallIndex] ? 5 : (int)m_walls[wallIndex].colorType);
	}
	
	private void AddLeftWallToGeometry(int wallIndex, GeometryMeshData meshData, float mainCornerRadiusReference, float extrudeDistance) {
		Vector3 wallPosition = m_walls[wallIndex].transform.position;
		float bigCornerRadius, smallCornerRadius;
		GetCornersRadious(wallPosition, wallIndex, mainCornerRadiusReference, out bigCornerRadius, out smallCornerRadius);

		meshData.AddQuadRoundedCorners(m_walls[wallIndex].transform.position, m_walls[wallIndex].quadrillateral.height, m_walls[wallIndex].quadrillateral.width, smallCornerRadius, smallCornerRadius, bigCornerRadius, smallCornerRadius, extrudeDistance, m_previusDangerWallStatus[wallIndex] ? 5 : (int)m_walls[wallIndex].colorType);
	}

	/// <summary>
	/// At rest, the big corner uses the full reference radius and the small ones use 0. Once a wall
	/// is 0.2 units or more from its target, both become 40% of the reference. With reference 0.22,
	/// that gives 0.22 and 0 at rest, and 0.088 for both when the wall is far. The distance also
	/// updates furtherWalDistance.
	/// </summary>
	private void GetCornersRadious(Vector3 wallPosition, int wallIndex, float mainCornerRadious, out float mainCornerRadius, out float smallCornerRadius) {
		float animationDistance = 0.2f;
		
		float distanceToMainPos = Vector3.Distance(wallPosition, m_interpolatePos[wallIndex].end);
		furtherWalDistance = Mathf.Max(distanceToMainPos, furtherWalDistance);
		float cornersFactor = Mathf.Min(distanceToMainPos / animationDistance, 1f);
		cornersFactor = Easings.InterpolateEase(Ease.OutQuad, cornersFactor);

		float smallCornerRadiusFactor = mainCornerRadious * 0.4f;
		mainCornerRadius = Mathf.Lerp(mainCornerRadious, smallCornerRadiusFactor, cornersFactor);
		smallCornerRadius = Mathf.Lerp(0f, smallCornerRadiusFactor, cornersFactor);
	}

	#endregion

	/// <summary>
	/// Returns false before CreateAnimations allocates the array.
	/// </summary>
	public bool GetPreviusDangerWallStatus(int index) {
		if (m_previusDangerWallStatus == null)
			return false;
		return m_previusDangerWallStatus[index];
	}

	/// <summary>
	/// Checks run in this order: platform tag, Wall component, LemonObject, then any child
	/// Renderer's material color, falling back to white if none match. Platform color comes from
	/// the game's scenario area, which need not be this instance.
	/// </summary>
	public Color GetScenarioElementColor(Collider elementCollider) {
		bool isPlatform = elementCollider.CompareTag(Platform.platformTag);
		Wall wall = elementCollider.GetComponent<Wall>();
		Color color = Color.white;
		if (isPlatform) {
			color = StyleManager.currentPalette.GetColor(Game.Get().GetScenarioArea().c_scenarioPlatforms.lastColorIndex);
		}
		else if (wall != null) {
			if (wall.c_dangerObject.m_active)
				color = StyleManager.currentPalette.attack;
			else
				color = StyleManager.currentPalette.GetColor(wall.colorType);
		}
		else {
			LemonObject lemonObject = elementCollider.GetComponent<LemonObject>();
			if (lemonObject != null) {
				color = lemonObject.color;
			}
			else {
				Renderer elementRenderer = elementCollider.GetComponentInChildren(typeof(Renderer)) as Renderer;
				if (elementRenderer)
					color = elementRenderer.material.color;
			}
		}
		return color;
	}

	/// <summary>
	/// Selects the entry branch in GenerateScenario; only value 3 uses the per-wall delay.
	/// </summary>
	private int m_animationType = 3;


	public Vector3 m_scaleUpStartPosition;
	public Vector3 m_scaleUpStartScale;

	/// <summary>
	/// Pushes each wall outward along its side direction by the width times sendAwayFactor, for
	/// example 12 units for width 6 and factor 2.
	/// </summary>
	public class ClearWallsAction : ActionParallelList {
		public float sendAwayFactor;
		public ScenarioArea scenarioArea;
		public ClearWallsAction(ScenarioArea scenarioArea, float time, float sendAwayFactor, Ease ease) {
			this.sendAwayFactor = sendAwayFactor;
			this.scenarioArea = scenarioArea;
			
			for (int i = 0; i < scenarioArea.m_walls.Length; ++i) {
				Vector3 delta = scenarioArea.GetSideDisplacementOutDirection(i) * scenarioArea.GetWidth() * sendAwayFactor;
				this.Add(new PositionInterpolationRelative(scenarioArea.m_walls[i].transform, delta, time, ease));
			}
		}

		/// <summary>
		/// Deltas are recomputed at start because the width may have changed since construction;
		/// Get(i) matches wall i because the interpolations were added in wall order.
		/// </summary>
		protected override void OnStart() {
			//calculate positions
			for (int i = 0; i < scenarioArea.m_walls.Length; ++i) {
				Vector3 delta = scenarioArea.GetSideDisplacementOutDirection(i) * scenarioArea.GetWidth() * sendAwayFactor;
				(this.Get(i) as PositionInterpolationRelative).end = delta;
			}
			base.OnStart();
		}
	}

	/// <summary>
	/// Shakes the camera around z in proportion to how far the hit is from the origin and how close
	/// to a diagonal it lies as seen from the center.
	/// </summary>
	public class ShakeRotationCameraByHit : Action {
		public ScenarioArea scenarioArea;
		public Vector3 hitPos;
		public float speedFactor, rangeFactor;
		public float duration;
		
		/// <summary>
		/// Uses ScenarioArea.main; powerFactor is passed on as speedFactor.
		/// </summary>
		public ShakeRotationCameraByHit(Vector3 hitPos, float duration, float powerFactor, float rangeFactor) 
			: this(ScenarioArea.main, hitPos, duration, powerFactor, rangeFactor) {
		}

		public ShakeRotationCameraByHit(ScenarioArea scenarioArea, Vector3 hitPos, float duration, float speedFactor, float rangeFactor) {
			this.scenarioArea = scenarioArea;
			this.speedFactor = speedFactor;
			this.rangeFactor = rangeFactor;
			this.hitPos = hitPos;
			this.duration = duration;
		}


		/// <summary>
		/// Trace: a hit on an axis, such as (3,0) with width 6, gives a larger component of 1,
		/// which the remap turns into 0, so there is no shake. A hit on a diagonal, such as (2,2),
		/// gives 1, so the final factor is about 2.83/6, or 0.47.
		/// </summary>
		protected override ActionStatus Step() {
			float distanceFactor = hitPos.magnitude / scenarioArea.m_width;
			Vector3 directionFromCenter = (scenarioArea.transform.position - hitPos).normalized;
			float horizontalForce = Vector2.Dot(directionFromCenter, Vector2.up);
			float verticalForce = Vector2.Dot(directionFromCenter, Vector2.right);
			float maxValue = Mathf.Max(Mathf.Abs(horizontalForce), Mathf.Abs(verticalForce));
			// maxValue lies between sin 45 (a diagonal) and 1 (an axis); these steps map it to 1
			// at a diagonal and 0 on an axis.
			float sin45 = 0.707106781187f;//sin(45);
			maxValue -= sin45;
			maxValue /= 1 - sin45;
			maxValue = 1 - maxValue;
			// dir is a sign chosen by which component dominates and whether both components share
			// a sign, negated at the end; it only flips the shake range.
			float dir = Utils.BoolToSignf(Mathf.Abs(horizontalForce) > Mathf.Abs(verticalForce));
			dir *= Utils.BoolToSignf(Mathf.Sign(horizontalForce) == Mathf.Sign(verticalForce));
			dir *= -1;


			float finalFactor = maxValue * distanceFactor;
			float finalSpeed = speedFactor * finalFactor;
			float finalRange = rangeFactor * finalFactor * dir;

			CameraManager.Get().ShakeRotationZ(duration, finalSpeed, finalRange);
			return base.Step();
		}
	}
}
}
