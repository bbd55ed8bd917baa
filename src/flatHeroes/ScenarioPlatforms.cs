#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes
{
	public class ScenarioPlatforms : MonoBehaviour
	{
		private ScenarioArea m_owner;	

		//platforms
		private List<Platform> m_platformListAll;
		private List<Platform> m_platformListHorizontal;
		private List<Platform> m_platformListVertical;	
		private List<Platform> m_platformListDiagonal;
		private List<Platform> m_platformListHorizontalOld;
		private List<Platform> m_platformListVerticalOld;
		private List<Platform> m_platformListDiagonalOld;
        public IsGameStateConditinalAction m_rotatePlatformToColor;
        public IsGameStateConditinalAction[] m_rotatePlatformToColorDirection; 
        public IsGameStateConditinalAction[] m_setPlatformToColorDirection;
		public ActionParallelList m_rotateAllPlatformToColor;
        public ActionParallelList[] m_rotateAllPlatformToColorDirection;
        public ActionParallelList[] m_setAllPlatformToColorDirection;
		private ActionParallelList m_rotatePlatformToTransparent;	
        private ActionParallelList m_hideDownPlatforms;
		private float m_platformIndexAging = 1;
        private ChanteToNextColorAction m_changeColorAction;
        private ChanteToNextColorInmediateAction m_changeColorInmediateAction;
        private Action m_spawnAction;
        private Queue<int> m_lastPlatformIndexes;
		private List<Vector3> m_lastPositionsReturned;
		private float m_platformIndexAgingTimer;	

		public float extrudeFactor = 0.8f;
		public float extrudeMinimun = 0.2f;
		public float boundariesMargin = 0.9f;

		private PlatformSave[] m_platformList;
		private Vector3[] m_playersSpawnPositions;
		public bool symmetricalOnY;
		public bool symmetricalOnX;
		public float density;

		private const float showPlatformsDelayOnMatchStarts = 0.4f;
		private Direction m_initialDirection;
		private Direction m_nextColorDirection;
		private int m_initialSide;

		public bool reusePlatforms;
		public bool showPlatformsGeometry;
		private GameObject m_platformsNode;
		private GameObject m_oldplatforsmNode;
		private bool m_platformsPreCreated;

		//layers
		private int m_wallLayer;
		private int m_platformLayer;

		public Palette.ColorType lastColorIndex;

		//geometry
		private float uncornerizeDistance = 0.1f;

		public GameObject platformsNode
		{
			get { return m_platformsNode; }
		}

		public GameObject oldPlatformsNode
		{
			get { return m_oldplatforsmNode; }
		}

		public void Init(ScenarioArea scenario)
		{
			m_owner = scenario;

			//layers
			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");

			//aging
			m_lastPlatformIndexes = new Queue<int>();
			m_lastPositionsReturned = new List<Vector3>();
			m_platformIndexAgingTimer = m_platformIndexAging;

			//platform object nodes
			m_platformsNode = new GameObject("platformsNode");
			m_oldplatforsmNode = new GameObject("oldplatforsmNode");

			//create lists
			m_platformListVertical = new List<Platform>();
			m_platformListHorizontal = new List<Platform>();
			m_platformListAll = new List<Platform>();
			m_platformListDiagonal = new List<Platform>();		
			m_platformListVerticalOld = null;
			m_platformListHorizontalOld = null;
			m_platformListDiagonalOld = null;

            m_rotateAllPlatformToColor = new ActionParallelList();
            m_rotatePlatformToColor = new IsGameStateConditinalAction(Game.State.InGame, m_rotateAllPlatformToColor, null);
            m_rotateAllPlatformToColorDirection = new ActionParallelList[4];
            m_setAllPlatformToColorDirection = new ActionParallelList[4];
            m_rotatePlatformToColorDirection = new IsGameStateConditinalAction[4];
            m_setPlatformToColorDirection = new IsGameStateConditinalAction[4];

            m_rotatePlatformToTransparent = new ActionParallelList();
			m_rotatePlatformToTransparent.Add(new StopAction(m_rotateAllPlatformToColor));
			m_hideDownPlatforms = new ActionParallelList();
			m_hideDownPlatforms.Add(new StopAction(m_rotateAllPlatformToColor));
            for (int i = 0; i < 4; ++i)
            {
                m_rotateAllPlatformToColorDirection[i] = new ActionParallelList();
                m_setAllPlatformToColorDirection[i] = new ActionParallelList();
                m_rotatePlatformToColorDirection[i] = new IsGameStateConditinalAction(Game.State.InGame, m_rotateAllPlatformToColorDirection[i], null);
                m_setPlatformToColorDirection[i] = new IsGameStateConditinalAction(Game.State.InGame, m_setAllPlatformToColorDirection[i], null);
                m_rotatePlatformToTransparent.Add(new StopAction(m_rotateAllPlatformToColorDirection[i]));
                m_hideDownPlatforms.Add(new StopAction(m_rotateAllPlatformToColorDirection[i]));
            }
            m_changeColorAction = new ChanteToNextColorAction(this);
            m_changeColorInmediateAction = new ChanteToNextColorInmediateAction(this);
            m_spawnAction = new QuickStartConditionalAction(m_changeColorInmediateAction, ChangeColorAction());
            m_spawnAction.name = "spawn platforms";
        }

        public void InitialSetup()
		{
			m_platformsNode.transform.parent = m_owner.transform;
			m_oldplatforsmNode.transform.parent = m_owner.transform;
			DestroyOldPlatforms();
		}

        public Action SpawnAnimation()
        {
            return m_spawnAction;
        }

        public void ShowPlatformsGeometry()
        {
            showPlatformsGeometry = true;
        }

        public void HidePlatformsGeometry()
        {
            showPlatformsGeometry = false;
        }

        public Action ShowInmediate()
        {
            return m_changeColorInmediateAction;
        }

        public void SetupPlatforms(int initialSide)
		{
			CreatePlatforms(initialSide, density, true);
		}

		public void ClearLastPositionsList()
		{
			m_lastPositionsReturned.Clear();
			m_platformIndexAgingTimer = m_platformIndexAging;
		}

		private void Update()
		{
			if(m_lastPlatformIndexes == null)
			{
				return;
			}

			m_platformIndexAgingTimer -= Time.deltaTime;

			if(m_platformIndexAgingTimer < 0 )
			{
				m_platformIndexAgingTimer = m_platformIndexAging;

				if(m_lastPlatformIndexes.Count > 0)
				{
					m_lastPlatformIndexes.Dequeue();
				}

				if(m_lastPositionsReturned.Count > 0)
				{
					m_lastPositionsReturned.RemoveAt(0);
				}
			}

            if (GeneratedGeometriesManager.geometryShadersAvailable && showPlatformsGeometry)
            {
                GeometryMeshData mesh = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.GenericQuadRoundedSquares);
                int playerIndex = (PlayerManager.GetPlayerByDirection(m_owner.c_scenarioBehaviour.GetCurrentDirection()) + m_owner.colorOffset) % PlayerManager.numPlayers;
                lastColorIndex = (Palette.ColorType)playerIndex;

                int horizontalCount = m_platformListHorizontal.Count;
                int verticalCount = m_platformListVertical.Count;
                switch (m_owner.c_scenarioBehaviour.GetCurrentDirection())
                {
                    case Direction.North:
                    case Direction.South:
                        {
                            for (int i = 0; i < horizontalCount; ++i)
                            {
                                Platform platform = m_platformListHorizontal[i];
                                QuadRoundedCornersContour contour = platform.twoSidedMesh.GetFrontContour();
                                mesh.AddQuadRoundedCorners(
                                    platform.twoSidedMesh.transform.position + platform.positionOffset,
                                    contour.width, contour.height,
                                    contour.cornerTopLeftRadius, contour.cornerTopRightRadius, contour.cornerDownLeftRadius, contour.cornerDownRightRadius,
                                    platform.extrudeDistance,
                                    playerIndex);
                            }
                            for (int j = 0; j < verticalCount; ++j)
                            {
                                Platform platform = m_platformListVertical[j];
                                QuadRoundedCornersContour contour = platform.twoSidedMesh.GetFrontContour();
                                mesh.AddQuadRoundedCorners(
                                    platform.twoSidedMesh.transform.position + platform.positionOffset,
                                    contour.height, contour.width,
                                    contour.cornerTopLeftRadius, contour.cornerTopRightRadius, contour.cornerDownLeftRadius, contour.cornerDownRightRadius,
                                    platform.extrudeDistance,
                                    playerIndex);
                            }
                        }
                        break;
                    case Direction.West:
                    case Direction.East:
                        {
                            for (int i = 0; i < horizontalCount; ++i)
                            {
                                Platform platform = m_platformListHorizontal[i];
                                QuadRoundedCornersContour contour = platform.twoSidedMesh.GetFrontContour();
                                mesh.AddQuadRoundedCorners(
                                    platform.twoSidedMesh.transform.position + platform.positionOffset,
                                    contour.height, contour.width,
                                    contour.cornerTopLeftRadius, contour.cornerTopRightRadius, contour.cornerDownLeftRadius, contour.cornerDownRightRadius,
                                    platform.extrudeDistance,
                                    playerIndex);
                            }
                            for (int j = 0; j < verticalCount; ++j)
                            {
                                Platform platform = m_platformListVertical[j];
                                QuadRoundedCornersContour contour = platform.twoSidedMesh.GetFrontContour();
                                mesh.AddQuadRoundedCorners(
                                    platform.twoSidedMesh.transform.position + platform.positionOffset,
                                    contour.width, contour.height,
                                    contour.cornerTopLeftRadius, contour.cornerTopRightRadius, contour.cornerDownLeftRadius, contour.cornerDownRightRadius,
                                    platform.extrudeDistance,
                                    playerIndex);
                            }
                        }
                        break;
                }


                //generate diagonal platforms
                int diagonalCount = m_platformListDiagonal.Count;
                GeometryMeshData diagonalMesh = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.DiagonalPlatforms);
                for (int i = 0; i < diagonalCount; ++i)
                {
                    Platform platform = m_platformListDiagonal[i];
                    QuadRoundedCornersContour contour = platform.twoSidedMesh.GetFrontContour();

                    float degZ = (Mathf.PI / 180f) * platform.transform.rotation.eulerAngles.z;
                    float platformTime = degZ / (2 * Mathf.PI);

                    diagonalMesh.AddRotatedPlatform(
                        platform.twoSidedMesh.transform.position + platform.positionOffset, platformTime,
                        contour.width, contour.cornerTopLeftRadius, platform.extrudeDistance, playerIndex);
                }
            } 

		}

		public void OnGameFinished()
		{
			m_platformsPreCreated = false;
		}

		public void PreCreatePlatforms(bool rotateAnimation)
		{
			PreCreatePlatforms(m_initialSide, density, rotateAnimation);
		}

		public void SetPlatformList(PlatformSave[] platformList)
		{
			m_platformList = platformList;
		}

		public PlatformSave[] GetPlatformList()
		{
			return m_platformList;
		}

		public void SetPlayersSpawnPositions(Vector3[] playersSpawnPositions)
		{
			m_playersSpawnPositions = playersSpawnPositions;
		}

		public void PreCreatePlatforms(int initialSide, float density, bool rotateAnimation)
		{
			ClearAnimations();


			m_platformListVerticalOld = m_platformListVertical;
			m_platformListHorizontalOld = m_platformListHorizontal;
			m_platformListDiagonalOld = m_platformListDiagonal;

			m_platformListVertical = new List<Platform>();
			m_platformListHorizontal = new List<Platform>();
			m_platformListDiagonal = new List<Platform>();
			m_platformListAll.Clear();

			GameObject temp = m_oldplatforsmNode;
			m_oldplatforsmNode = m_platformsNode;
			m_platformsNode = temp;

			GeneratePlatfoms(ref m_platformListVertical, ref m_platformListHorizontal, ref m_platformListDiagonal, ref m_platformListAll,  initialSide, density, rotateAnimation);

			m_platformsPreCreated = true;
		}

		private void CreatePlatforms(int initialSide, float density, bool rotateAnimation)
		{
			if(m_platformsPreCreated)
			{
				return;
			}

			if(reusePlatforms)
			{
				reusePlatforms = false;
				return;
			}

			DestroyPlatforms();

			GeneratePlatfoms(ref m_platformListVertical, ref m_platformListHorizontal, ref m_platformListDiagonal, ref m_platformListAll,  initialSide, density, rotateAnimation);
			m_platformsPreCreated = false;
		}

		private void GeneratePlatfoms(ref List<Platform> verticals, ref List<Platform> horizontals, ref List<Platform> diagonals, ref List<Platform> total, int initialSide, float density, bool rotateAnimation)
		{
			this.density = density;
			m_initialSide = initialSide;
			verticals.Clear();
			horizontals.Clear();
			diagonals.Clear();
			total.Clear();



            float depthOffset = 0.02f;

			Vector3 scenarioSize = new Vector3(m_owner.GetWidth(), m_owner.GetHeight(), 0.0f);
			Vector3 scenarioCorner = m_owner.GetCornerPos(Vertical.Top, Horizontal.Left);

			m_initialDirection = m_owner.c_scenarioBehaviour.GetDirectionBySide(initialSide);
			m_nextColorDirection = m_initialDirection;

			if (m_platformList == null || m_platformList.Length == 0)
			{
				float squareMin = Mathf.Clamp(m_owner.GetWidth() * 0.3f, 1.5f, 3.0f);
				float squareMax = Mathf.Clamp(m_owner.GetWidth() * 0.6f, 2.0f, 4.0f);
				float squareSize = Random.Range(squareMin, squareMax);
				m_platformList = GenerateRandomPlatforms(density, scenarioSize, scenarioCorner, boundariesMargin, squareSize, symmetricalOnX, symmetricalOnY);
			}
            
            for(int i = 0; i < m_platformList.Length; ++i)
			{
				Vector3 platformPos = m_platformList[i].position + Vector3.forward * depthOffset;

				Platform platform = GetPlatformInstance(m_platformList[i].length * 0.5f);

				platform.transform.parent = m_platformsNode.transform;
				platform.transform.localPosition = platformPos;
				platform.transform.localRotation = Quaternion.identity;
				platform.transform.localScale = new Vector3(m_platformList[i].length * 0.5f, platform.transform.localScale.y, platform.transform.localScale.z);

                bool diagonal = Mathf.Approximately(Mathf.Abs(m_platformList[i].upVector.y), Mathf.Abs(m_platformList[i].upVector.x));
				bool vertical = Mathf.Abs(m_platformList[i].upVector.y) < Mathf.Abs(m_platformList[i].upVector.x);
                platform.Init(m_platformList[i].upVector);

                if (diagonal)
                {
                    diagonals.Add(platform);
                }
                else if (vertical)
				{
					verticals.Add(platform);
				}
				else 
				{
					horizontals.Add(platform);
				}

				total.Add(platform);
				platform.Pin();

				m_rotatePlatformToTransparent.Add(platform.RotateToTransparentAction());   

				if(rotateAnimation)
				{
					platform.twoSidedMesh.SetFrontTransparent();
				}
				else
				{	
					int playerIndex = PlayerManager.GetPlayerByDirection(Direction.North);
                    playerIndex += m_owner.colorOffset;
                    playerIndex %= 4;
                    Color color = StyleManager.currentPalette.players[playerIndex];
					platform.twoSidedMesh.SetFrontColor(color);
					platform.twoSidedMesh.GetRearRenderer().enabled=false;
				}

				float distanceToCenter = Vector3.Magnitude(platform.transform.localPosition);

				platform.extrudeDistance = extrudeMinimun + (1f - distanceToCenter/(m_owner.m_width*0.5f)) * extrudeFactor;


				for	( int j = 0; j < 4; ++j)
				{
                    bool fallback = !GeneratedGeometriesManager.geometryShadersAvailable;
                    float time = 0.1f;                    
                    TwoSidedMeshControl.RotateDirection direction = TwoSidedMeshControl.RotateDirection.HorizontalUp;
                    int playerIndex = PlayerManager.GetPlayerByDirection((Direction)j);
                    playerIndex += m_owner.colorOffset;
                    playerIndex %= 4;
                    Color color = StyleManager.currentPalette.players[playerIndex];

                    if (fallback)
                    {
                        switch ((Direction)j)
                        {
                            case Direction.North:
                                {
                                    direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalRight : TwoSidedMeshControl.RotateDirection.HorizontalUp;
                                    time = (platform.transform.position.y + scenarioSize.y * 0.5f) / scenarioSize.y;
                                }
                                break;

                            case Direction.South:
                                {
                                    direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalLeft : TwoSidedMeshControl.RotateDirection.HorizontalDown;
                                    time = 1f - (platform.transform.position.y + scenarioSize.y * 0.5f) / scenarioSize.y;
                                }
                                break;

                            case Direction.West:
                                {
                                    direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalUp : TwoSidedMeshControl.RotateDirection.VerticalRight;
                                    time = (platform.transform.position.x + scenarioSize.x * 0.5f) / scenarioSize.x;
                                }
                                break;

                            case Direction.East:
                                {
                                    direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalDown : TwoSidedMeshControl.RotateDirection.VerticalLeft;
                                    time = 1f - (platform.transform.position.x + scenarioSize.x * 0.5f) / scenarioSize.x;
                                }
                                break;
                        }

                        float kickOffDelay = Easings.InQuad(1.1f * time) + 0.2f;
                        float duration = Easings.InCubic(1f - time);
                        duration = 1.4f + duration * 2f;

                        Action platformPaintAction = platform.RotateToColorAction(color, duration, Ease.OutCubic, direction);
                        platformPaintAction.SetDelay(kickOffDelay);

                        m_rotateAllPlatformToColorDirection[j].Add(platformPaintAction);
                        m_setAllPlatformToColorDirection[j].Add(platform.twoSidedMesh.GenerateSetFrontColorAction(color));
                    }
                    else
                    {
                        float entryHeight = platform.transform.position.y + scenarioSize.y * 0.6f;
                        float entryTime = (platform.transform.position.x + scenarioSize.x * 0.5f) / scenarioSize.x;
                        float entryFinalHeigh = entryHeight + Mathf.Lerp(0, scenarioSize.y * 0.24f, entryTime);
                        float entryTotalTime = Mathf.Abs(entryFinalHeigh) / scenarioSize.y * 1.3f;
                        Platform.PositionOffsetInterpolation entryAction = new Platform.PositionOffsetInterpolation(platform, new Vector3(0.0f, -entryFinalHeigh, 0.0f), Vector3.zero, entryTotalTime, Ease.OutBackSuperSuperLight);
                        m_rotateAllPlatformToColorDirection[j].AddWithDelay(entryAction, showPlatformsDelayOnMatchStarts);

                        float segmentDistance = 0.04f;
                        Platform.PositionOffsetInterpolation entrySquashAction = new Platform.PositionOffsetInterpolation(platform, Vector3.zero, new Vector3(0.0f, segmentDistance, 0.0f), 0.12f, Ease.OutQuad);
                        Platform.PositionOffsetInterpolation exitSquashAction = new Platform.PositionOffsetInterpolation(platform, new Vector3(0.0f, segmentDistance, 0.0f), Vector3.zero, 0.08f, Ease.OutBackSuperSuperLight);
                        ActionList squashActions = new ActionList();
                        squashActions.Add(entrySquashAction);
                        squashActions.Add(exitSquashAction);
                        float squashDelay = Mathf.Abs(entryHeight) / scenarioSize.y * 0.5f;
                        m_setAllPlatformToColorDirection[j].Add(new DelayedAction(squashActions, squashDelay));

                    }
                }

				if(m_hideDownPlatforms != null)
				{
					float platformHeight = platform.transform.position.y + scenarioSize.y;
					float outVerticalPosition = platformHeight + Random.Range(0, scenarioSize.y * 0.2f);
					float outTotalTime = Mathf.Abs(outVerticalPosition)/scenarioSize.y * 0.34f;
                    Platform.PositionOffsetInterpolation exitAction = new Platform.PositionOffsetInterpolation(platform, Vector3.zero, new Vector3(0.0f, -platformHeight, 0.0f), outTotalTime, Ease.InBackSuperLight);
                    m_hideDownPlatforms.Add(exitAction);
				}
			}
		}

		private void ShapeHorizontalCorners(List<Platform> platforms)
		{
			Vector3 forward = Vector3.up;
			Vector3 backward = Vector3.down;
			Vector3 left = Vector3.left;
			Vector3 right = Vector3.right;

			RaycastHit hit;
			int layer = m_wallLayer | m_platformLayer;
									
			for(int i = 0; i < platforms.Count; i++)
			{
				Platform platform = platforms[i];
				float halfPlatformWidth = platform.transform.localScale.x * 0.5f;
				float halfPlatformHeight = platform.transform.localScale.y * 0.5f;

				Vector3 topLeftCorner = platform.transform.position + new Vector3(-halfPlatformWidth,  halfPlatformHeight, 0);
				Vector3 topRightCorner = platform.transform.position + new Vector3(halfPlatformWidth, halfPlatformHeight, 0);
				Vector3 downLeftCorner = platform.transform.position + new Vector3(-halfPlatformWidth, -halfPlatformHeight, 0);
				Vector3 downRightCorner = platform.transform.position + new Vector3(halfPlatformWidth, -halfPlatformHeight, 0);

				bool topLeft =  Physics.Raycast(topLeftCorner, forward, out hit, uncornerizeDistance, layer);
				if(!topLeft)
				{
					topLeft = Physics.Raycast(topLeftCorner, left, out hit, uncornerizeDistance, layer);		
				}

				bool topRight = Physics.Raycast(topRightCorner, forward, out hit, uncornerizeDistance, layer);				
				if(!topRight)
				{
					topRight = Physics.Raycast(topRightCorner, right, out hit, uncornerizeDistance, layer);		
				}	

				bool downLeft = Physics.Raycast(downLeftCorner, left, out hit, uncornerizeDistance, layer);
				if(!downLeft)
				{
					downLeft = Physics.Raycast(downLeftCorner, backward, out hit, uncornerizeDistance, layer);		
				}

				bool downRight = Physics.Raycast(downRightCorner, right, out hit, uncornerizeDistance, layer);
				if(!downRight)
				{
					downRight = Physics.Raycast(downRightCorner, backward, out hit, uncornerizeDistance, layer);		
				}
				platform.ShapeCorners(!topLeft, !topRight, !downLeft, !downRight);
			}
		}

		private void ShapeVerticalCorners(List<Platform> platforms)
		{
			Vector3 forward = Vector3.up;
			Vector3 backward = Vector3.down;
			Vector3 left = Vector3.left;
			Vector3 right = Vector3.right;

			RaycastHit hit;
			int layer = m_wallLayer | m_platformLayer;

			for(int i = 0; i < platforms.Count; i++)
			{
				Platform platform = platforms[i];
				float halfPlatformHeight = platform.transform.localScale.y * 0.5f;
				float halfPlatformWidth = platform.transform.localScale.x * 0.5f;

				Vector3 topLeftCorner = platform.transform.position + new Vector3(-halfPlatformHeight,  halfPlatformWidth, 0);
				Vector3 topRightCorner = platform.transform.position + new Vector3(halfPlatformHeight, halfPlatformWidth, 0);
				Vector3 downLeftCorner = platform.transform.position + new Vector3(-halfPlatformHeight, -halfPlatformWidth, 0);
				Vector3 downRightCorner = platform.transform.position + new Vector3(halfPlatformHeight, -halfPlatformWidth, 0);

				bool topLeft =  Physics.Raycast(topLeftCorner, left + backward * 0.01f, out hit, uncornerizeDistance, layer);
				if(!topLeft)
				{
					topLeft = Physics.Raycast(topLeftCorner, forward + right * 0.01f, out hit, uncornerizeDistance, layer);		
				}


				bool topRight = Physics.Raycast(topRightCorner, right, out hit, uncornerizeDistance, layer);				
				if(!topRight)
				{
					topRight = Physics.Raycast(topRightCorner, forward, out hit, uncornerizeDistance, layer);		
				}	

				bool downLeft = Physics.Raycast(downLeftCorner, left, out hit, uncornerizeDistance, layer);
				if(!downLeft)
				{
					downLeft = Physics.Raycast(downLeftCorner, backward, out hit, uncornerizeDistance, layer);		
				}

				bool downRight = Physics.Raycast(downRightCorner, right, out hit, uncornerizeDistance, layer);
				if(!downRight)
				{
					downRight = Physics.Raycast(downRightCorner, backward, out hit, uncornerizeDistance, layer);		
				}
				
				platform.ShapeCorners(true, true, true, true);
			}
		}

		public Action DeactivateAction()
		{
            if (GeneratedGeometriesManager.geometryShadersAvailable)
                return m_hideDownPlatforms;
                

			return m_rotatePlatformToTransparent;
		}
         
        public Action ChangeColorAction()
        {
            return m_changeColorAction;
        }

        public void SetNextDirection(Direction dir)
        {
            m_nextColorDirection = dir;
        }

        public void OnPaletteChange()
		{
            ApplyPalette(StyleManager.currentPalette);
        }

        public void ApplyPalette(Palette palette)
        {
            if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                DemoHack();
            }

            if(Game.Get().GetState() == Game.State.InGame || Game.Get().GetState() == Game.State.Results)
            {
                int playerIndex = PlayerManager.GetPlayerByDirection(m_owner.c_scenarioBehaviour.GetCurrentDirection());
                playerIndex += m_owner.colorOffset;
                playerIndex %= 4;
                Color color = palette.players[playerIndex];

                for(int i = 0; i < m_platformListAll.Count; i++)
                {
                    m_platformListAll[i].twoSidedMesh.GetFrontRenderer().material.color = color;
                }
            }
            else
            { 
                for(int i = 0; i < m_platformListAll.Count; i++)
                {
                    m_platformListAll[i].twoSidedMesh.SetFrontTransparent();
                    m_platformListAll[i].twoSidedMesh.SetRearTransparent();
                }
            }
        }

		private void DemoHack()
		{
			for(int i = 0; i < 4; i++)
			{
				m_rotateAllPlatformToColorDirection[i].Clear();
				m_setAllPlatformToColorDirection[i].Clear();
			}

			Vector3 scenarioSize = new Vector3(m_owner.GetWidth(), m_owner.GetHeight(), 0.0f);

			//vertical platforms
			for(int i = 0; i < m_platformListVertical.Count; i++)
			{
				Platform platform = m_platformListVertical[i];

				bool vertical = true;
				
				for	( int j = 0; j < 4; ++j)
				{
					float time = 0.1f;
					TwoSidedMeshControl.RotateDirection direction = TwoSidedMeshControl.RotateDirection.HorizontalUp;
					int playerIndex = PlayerManager.GetPlayerByDirection((Direction)j);
                    playerIndex += m_owner.colorOffset;
                    playerIndex %= 4;
                    Color color = StyleManager.currentPalette.players[playerIndex];
						
					switch((Direction)j)
					{
						case Direction.North:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalRight : TwoSidedMeshControl.RotateDirection.HorizontalUp;
							time = (platform.transform.position.y + scenarioSize.y*0.5f)/scenarioSize.y;
						}
						break;

						case Direction.South:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalLeft : TwoSidedMeshControl.RotateDirection.HorizontalDown;
							time = 1f - (platform.transform.position.y + scenarioSize.y*0.5f)/scenarioSize.y;
						}
						break;

						case Direction.West:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalUp : TwoSidedMeshControl.RotateDirection.VerticalRight;
							time = (platform.transform.position.x + scenarioSize.x*0.5f)/scenarioSize.x;
						}
						break;

						case Direction.East:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalDown : TwoSidedMeshControl.RotateDirection.VerticalLeft;
							time = 1f - (platform.transform.position.x + scenarioSize.x*0.5f)/scenarioSize.x;
						}
						break;
					}

					float kickOffDelay = Easings.InQuad(1.1f * time);
					float duration = Easings.InCubic(1f-time);
					duration = 1.4f + duration * 2f;

					Action platformPaintAction = platform.RotateToColorAction(color, duration, Ease.OutCubic, direction);
					platformPaintAction.SetDelay(kickOffDelay);

					m_rotateAllPlatformToColorDirection[j].Add(platformPaintAction);
                    m_setAllPlatformToColorDirection[j].Add(platform.twoSidedMesh.GenerateSetFrontColorAction(color));
                }
			}

			//horizontal platforms
			for(int i = 0; i < m_platformListHorizontal.Count; i++)
			{
				Platform platform = m_platformListHorizontal[i];

				bool vertical = false;
				
				for	( int j = 0; j < 4; ++j)
				{
					float time = 0.1f;
					TwoSidedMeshControl.RotateDirection direction = TwoSidedMeshControl.RotateDirection.HorizontalUp;
					int playerIndex = PlayerManager.GetPlayerByDirection((Direction)j);
                    playerIndex += m_owner.colorOffset;
                    playerIndex %= 4;
                    Color color = StyleManager.currentPalette.players[playerIndex];
						
					switch((Direction)j)
					{
						case Direction.North:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalRight : TwoSidedMeshControl.RotateDirection.HorizontalUp;
							time = (platform.transform.position.y + scenarioSize.y*0.5f)/scenarioSize.y;
						}
						break;

						case Direction.South:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.VerticalLeft : TwoSidedMeshControl.RotateDirection.HorizontalDown;
							time = 1f - (platform.transform.position.y + scenarioSize.y*0.5f)/scenarioSize.y;
						}
						break;

						case Direction.West:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalUp : TwoSidedMeshControl.RotateDirection.VerticalRight;
							time = (platform.transform.position.x + scenarioSize.x*0.5f)/scenarioSize.x;
						}
						break;

						case Direction.East:
						{
							direction = vertical ? TwoSidedMeshControl.RotateDirection.HorizontalDown : TwoSidedMeshControl.RotateDirection.VerticalLeft;
							time = 1f - (platform.transform.position.x + scenarioSize.x*0.5f)/scenarioSize.x;
						}
						break;
					}

					float kickOffDelay = Easings.InQuad(1.1f * time);
					float duration = Easings.InCubic(1f-time);
					duration = 1.4f + duration * 2f;

					Action platformPaintAction = platform.RotateToColorAction(color, duration, Ease.OutCubic, direction);
					platformPaintAction.SetDelay(kickOffDelay);

					m_rotateAllPlatformToColorDirection[j].Add(platformPaintAction);
                    m_setAllPlatformToColorDirection[j].Add(platform.twoSidedMesh.GenerateSetFrontColorAction(color));
                }
			}
		}

		public Vector3 GetPositionInLevel(float distance, Vector3 preferredDir)
		{
			Vector3 foundPos;
			if(SearchSpawnPositions(out foundPos))
			{
				return foundPos;	
			}

			ScenarioBehaviour scenarioBehaviour = ScenarioArea.main.c_scenarioBehaviour;
            Direction currentDirection = scenarioBehaviour.GetCurrentDirection();

			List<Platform>  searchList;
			List<Platform>  alternativeSearchList;

			if((currentDirection == Direction.North) || currentDirection == Direction.South)
			{
				searchList 				= m_platformListHorizontal;
				alternativeSearchList 	= m_platformListVertical;
			}
			else
			{
				searchList 				= m_platformListVertical;
				alternativeSearchList 	= m_platformListHorizontal;
			}

			int dir = 1;
			if(currentDirection == Direction.South || currentDirection == Direction.East)
			{
				dir = -1;
			}
			Vector3 position;
			bool found = GetPositionOverPlatform(distance, searchList, preferredDir, out position, dir, false);
			
			if(currentDirection == Direction.South || currentDirection == Direction.West)
			{
				dir = -1;
			}
			else
			{
				dir = 1;
			}
			Vector3 alternativePosition;
			bool alternativeFound = GetPositionOverPlatform(distance, alternativeSearchList, preferredDir, out alternativePosition, dir, true);
						
			if((!found && alternativeFound) || (alternativeFound && Vector3.Dot((position - alternativePosition).normalized, preferredDir.normalized) < 0))
			{
				position = alternativePosition;
				found = true;
			} 

			if(!found)
			{
				position = GetSafePosition();
			}

			m_lastPositionsReturned.Add(position);

			if(m_lastPositionsReturned.Count > 5)
			{
				m_lastPositionsReturned.RemoveAt(0);;
			}

			return position;
		}

		public Vector3 GetPositionInLevelAvoidingZone(float distance, Vector3 preferredDir, Vector3 zoneOrigin, float zoneRadius)
		{
			ScenarioBehaviour scenarioBehaviour = ScenarioArea.main.c_scenarioBehaviour;
            Direction currentDirection = scenarioBehaviour.GetCurrentDirection();

			//filter platforms
			List<Platform>  searchList = new List<Platform>();
			List<Platform>  alternativeSearchList = new List<Platform>();

			for (int i = 0; i < m_platformListHorizontal.Count; i++)
			{
				Platform platform = m_platformListHorizontal[i];
				if(Vector3.Distance(platform.transform.position, zoneOrigin) > zoneRadius)
				{
					searchList.Add(platform);
				}
			}
			for (int i = 0; i < m_platformListVertical.Count; i++)
			{
				Platform platform = m_platformListVertical[i];
				if(Vector3.Distance(platform.transform.position, zoneOrigin) > zoneRadius)
				{
					alternativeSearchList.Add(platform);
				}
			}

			if((currentDirection != Direction.North) && currentDirection != Direction.South)
			{
				List<Platform> temp = searchList;
				searchList 	= alternativeSearchList;
				alternativeSearchList = temp;
			}
			
			int dir = 1;
			if(currentDirection == Direction.South || currentDirection == Direction.East)
			{
				dir = -1;
			}
			Vector3 position;
			bool found = GetPositionOverPlatform(distance, searchList, preferredDir, out position, dir, false);
			
			if(currentDirection == Direction.South || currentDirection == Direction.West)
			{
				dir = -1;
			}
			else
			{
				dir = 1;
			}
			Vector3 alternativePosition;
			bool alternativeFound = GetPositionOverPlatform(distance, alternativeSearchList, preferredDir, out alternativePosition, dir, true);
						
			if((!found && alternativeFound) || (alternativeFound && Vector3.Dot((position - alternativePosition).normalized, preferredDir.normalized) < 0))
			{
				position = alternativePosition;
				found = true;
			} 

			if(!found)
			{
				position = GetSafePosition();
			}

			m_lastPositionsReturned.Add(position);

			if(m_lastPositionsReturned.Count > 5)
			{
				m_lastPositionsReturned.RemoveAt(0);;
			}

			return position;
		}

		private bool SearchSpawnPositions(out Vector3 foundPos)
		{
			foundPos = Vector3.zero;

			if(m_playersSpawnPositions != null)
			{
				for(int i = 0; i < m_playersSpawnPositions.Length; i++)
				{
					Vector3 pos = m_playersSpawnPositions[i];
					if(IsSafeFromPreviousPositions(pos) && !IsPositionInsidePlayer(pos))
					{
						m_lastPositionsReturned.Add(pos);

						if(m_lastPositionsReturned.Count > 5)
						{
							m_lastPositionsReturned.RemoveAt(0);
						}
					
						foundPos = pos;
						return true;
					}

				}
			}
			return false;
		}

		private bool GetPositionOverPlatform(float distance, List<Platform> listToSearch, Vector3 preferredDir, out Vector3 bestPos, int dir, bool inVertical)
		{
			int index = -1;
			bestPos = Vector3.zero;

			List<int> availableIndexes = new List<int>();
			//candidates filter
			for(int i = 0; i < listToSearch.Count; ++i)
			{
				int candidateIndex = i;

				Platform platform = listToSearch[candidateIndex];
				Vector3 testPos = GetPotentialPosOfPlatform(platform, distance, dir, inVertical);

				if(m_lastPlatformIndexes.Contains(candidateIndex))
				{
					continue;
				}

				if(IsPositionInsidePlayer(testPos))
				{
					continue;
				}
				
				if(!IsSafeFromPreviousPositions(testPos))
				{
					continue;
				}

				if(!m_owner.IsInsideScenario(testPos, boundariesMargin * 0.3f))
				{
					continue;
				}

				availableIndexes.Add(candidateIndex);
			}

			if(availableIndexes.Count > 0)
			{	
				if(preferredDir.sqrMagnitude < 0.05)
				{
					int random = availableIndexes[Random.Range(0, availableIndexes.Count)];
					
					Platform platform = listToSearch[random];
					Vector3 testPos = GetPotentialPosOfPlatform(platform, distance, dir, inVertical);
					bestPos = testPos;
					index = random;					
				}
				else
				{
					for(int i = 0; i < availableIndexes.Count; ++i)
					{
						int randomIndex = availableIndexes[i];

						Platform platform = listToSearch[randomIndex];
						Vector3 testPos = GetPotentialPosOfPlatform(platform, distance, dir, inVertical);

						if(index == -1)
						{
							index = randomIndex;
							bestPos = testPos;
							continue;
						}

						//platform with less dot angle
						if(Vector3.Dot((listToSearch[index].transform.position - listToSearch[randomIndex].transform.position).normalized, preferredDir.normalized) < 0)
						{
							index = randomIndex;
							bestPos = testPos;
							continue;
						}
					}
				}
			}

			return index != -1;
		}

		private Platform GetPlatformInstance(float platformDesiredLength)
		{
			return InstancePoolManager<Platform>.Get().GetInstance();
		}

		public Vector3 GetSafePosition()
		{
			return GetSafePosition(1,1,1,1);
		}

		public Vector3 GetSafePosition(float distanceToWall)
		{
			distanceToWall = 1f - distanceToWall/(m_owner.GetWidth()*0.5f);
			return GetSafePosition(distanceToWall, distanceToWall, distanceToWall, distanceToWall);
		}

		public Vector3 GetSafePosition(float rightFactor, float leftFactor, float topFactor, float downFactor)
		{
			for(int i = 0; i < 50; ++i)
			{
				Vector3 position = m_owner.GetRandomPositionInside(boundariesMargin * 0.3f, rightFactor, leftFactor, topFactor, downFactor);

				if(IsPositionInsidePlayer(position))
				{
					continue;
				}

				if(!IsSafeFromPreviousPositions(position))
				{
					continue;
				}

				if(IsPositionInsidePlatform(position))
				{
					continue;
				}

				return position;
			}
			return m_owner.GetRandomPositionInside(boundariesMargin * 0.3f);			
		}

		private Vector3 GetPotentialPosOfPlatform(Platform platform, float distance, int dir, bool inVertical)
		{
			Vector3 testPos = Vector3.zero;
			if(inVertical)
			{
				testPos = new Vector3(platform.transform.position.x, platform.transform.position.y, 0) + platform.transform.right * dir * (distance + platform.transform.localScale.x*0.5f);
				if(testPos.y < platform.transform.position.y)
				{
					testPos = new Vector3(platform.transform.position.x, platform.transform.position.y, 0) - platform.transform.right * dir * (distance + platform.transform.localScale.x*0.5f);
				}
			}
			else
			{
				testPos = new Vector3(platform.transform.position.x, platform.transform.position.y, 0) + platform.transform.up * dir * distance;
				if(testPos.y < platform.transform.position.y)
				{
					testPos = new Vector3(platform.transform.position.x, platform.transform.position.y, 0) - platform.transform.up * dir * distance;
				}
			}
			return testPos;
		}

		private bool IsSafeFromPreviousPositions(Vector3 pos)
		{
			float minSquareDistance = GameMode.current.isCompetitive ? Mathf.Pow(showPlatformsDelayOnMatchStarts, 2) : Mathf.Pow(0.1f, 2);

			for(int i = 0; i < m_lastPositionsReturned.Count; ++i)
			{
				if((pos - m_lastPositionsReturned[i]).sqrMagnitude < minSquareDistance)
				{
					return false;
				}
			}
			return true;
		}

		private bool IsPositionInsidePlayer(Vector3 pos)
		{
			float playerRadius = Mathf.Pow(0.45f, 2);

			if(!GameMode.current.isCompetitive)
			{
				playerRadius = Mathf.Pow(0.3f, 2);
			}

			List<PlayerStats> playerList = PlayerManager.main.activePlayers;
			for(int i = 0; i < playerList.Count; ++i)
			{
				if(playerList[i].IsAlive() && Vector3.SqrMagnitude(playerList[i].transform.position - pos) < playerRadius)
				{
					return true;
				}
			}
			return false;
		}

		private bool IsPositionInsidePlatform(Vector3 pos)
		{
			for(int i = 0; i < m_platformListHorizontal.Count; ++i)
			{
				Platform platform = m_platformListHorizontal[i];
				Vector3 posInPlatformSpace = platform.transform.InverseTransformPoint(pos);
				if(Mathf.Abs(posInPlatformSpace.x) < platform.transform.localScale.x* 0.5f && Mathf.Abs(posInPlatformSpace.y) < platform.transform.localScale.y* 0.5f)
				{
					return true;
				}
			}
			for(int i = 0; i < m_platformListVertical.Count; ++i)
			{
				Platform platform = m_platformListVertical[i];
				Vector3 posInPlatformSpace = platform.transform.InverseTransformPoint(pos);
				if(Mathf.Abs(posInPlatformSpace.x) < platform.transform.localScale.x* 0.5f && Mathf.Abs(posInPlatformSpace.y) < platform.transform.localScale.y* 0.5f)
				{
					return true;
				}
			}
			return false;
		}

		public List<Platform> GetPlatforms()
		{
			return m_platformListAll;
		}

        public void SetPlatfomsBounciness(float linearLimit, float spring, float damper, float mass)
		{
			for(int i = 0; i < m_platformListAll.Count; ++i)
			{
				Platform platform = m_platformListAll[i];
				Rigidbody body = platform.GetComponent<Rigidbody>();
				body.mass = mass * 10f;
				body.drag = damper*0.05f;

				DynamicJoint[] joints = platform.GetComponents<DynamicJoint>();
				for(int j=0; j < joints.Length; j++)
				{
					joints[j].force = spring * 3f;
				}
			}
		}
	
		public static PlatformSave[] GenerateRandomPlatforms(float density, Vector3 scenarioSize, Vector3 scenarioCorner, float boundariesMargin, float squareSize, bool symmetricalOnX, bool symmetricalOnY)
		{
			if(density <= 0.00000001f)
			{
				return new PlatformSave[0];
			}
			//margins
			scenarioSize -= new Vector3(boundariesMargin, boundariesMargin, 0);			
			scenarioCorner += new Vector3(boundariesMargin*0.5f, boundariesMargin*0.5f, 0);

			float platformUnitWidth = Random.Range(squareSize, squareSize*1.2f);
			platformUnitWidth *= 1f / (density + 0.5f) ;

			Vector2 gridSize = scenarioSize / platformUnitWidth;
			gridSize = new Vector2(Mathf.Round(gridSize.x), Mathf.Round(gridSize.y));
			platformUnitWidth = Mathf.Min(scenarioSize.x / gridSize.x, scenarioSize.y / gridSize.y);

			if(symmetricalOnY)
			{
				gridSize = new Vector2(Mathf.Ceil(gridSize.x / 2f), gridSize.y);
			}

			if(symmetricalOnX)
			{
				gridSize = new Vector2(gridSize.x, Mathf.Ceil(gridSize.y / 2f));
			}

			List<PlatformSave> randomPlatforms = new List<PlatformSave>();
			bool[] generatedMap = new bool[Mathf.FloorToInt( gridSize.x * gridSize.y)];
			for( int i = 0; i < generatedMap.Length; ++i)
			{
				generatedMap[i] = false;
			}

			for(int i = 0; i < gridSize.x; ++i)
			{
				for(int j = 0; j < gridSize.y; ++j)
				{

					if(generatedMap[Mathf.FloorToInt(i + j * gridSize.x)])
					{
						continue;
					}
					
					generatedMap[Mathf.FloorToInt(i + j * gridSize.x)] = true;

					Vector2 platformOffset1 = new Vector2(-platformUnitWidth * 0.2f, -platformUnitWidth * 0.2f);
					Vector2 platformOffset2 = new Vector2(platformUnitWidth * 0.2f, platformUnitWidth * 0.2f);
					bool useUpVector2 = false;
					bool upVectorIsHorizontal = Random.value > 0.5f;

					if(Random.value < 0.1f/(density+0.2f) )
					{
						if(Random.value < 0.5f)
						{
							if(i < gridSize.x - 1)
							{
								int newIndex = Mathf.FloorToInt(i+1 + j * gridSize.x);
								if(!generatedMap[newIndex])
								{
									platformOffset2.x += platformUnitWidth;
									generatedMap[newIndex] = true;
								
									if(!upVectorIsHorizontal)
									{
										useUpVector2 = true;
									}
								}
							}
						}
						else 
						{
							if(j < gridSize.y  - 1)
							{
								int newIndex = Mathf.FloorToInt(i + (j+1) * gridSize.x);
								if(!generatedMap[newIndex])
								{
									platformOffset2.y += platformUnitWidth;
									generatedMap[newIndex] = true;
								
									if(upVectorIsHorizontal)
									{
										useUpVector2 = true;
									}
								}
							}
						}
					}

					PlatformSave platform = new PlatformSave();
					Vector3 cornerTopLeft = scenarioCorner + new Vector3( (i + 0.5f) * platformUnitWidth, (j + 0.5f) * platformUnitWidth, 0.01f);
					cornerTopLeft.x += Random.Range(platformOffset1.x, platformOffset2.x);
					cornerTopLeft.y += Random.Range(platformOffset1.y, platformOffset2.y);
					platform.position = cornerTopLeft;	
					platform.upVector = Vector3.up;
					if(upVectorIsHorizontal)
					{
						platform.upVector = Vector3.right;
					}

					float minDimention = showPlatformsDelayOnMatchStarts * squareSize;
					float maxDimention = 0.5f * squareSize;
					if(useUpVector2)
					{
						maxDimention = 0.7f * squareSize;
					}
					platform.length = Random.Range(minDimention,maxDimention) * 2;
					randomPlatforms.Add(platform);
				}
			}

			if(symmetricalOnY)
			{
				List<PlatformSave> symmetricalPlatforms = new List<PlatformSave>();
				for(int i = 0; i < randomPlatforms.Count; ++i)
				{
					PlatformSave p = randomPlatforms[i];

					if(Mathf.Abs(p.position.x) < platformUnitWidth * 0.5f)
					{
						p.position = new Vector3(0, p.position.y, 0);
						continue;
					}

					PlatformSave sp = new PlatformSave();
					sp.position = Vector3.Reflect(p.position, Vector3.right);
					sp.upVector = p.upVector;
					sp.length = p.length;
					symmetricalPlatforms.Add(sp);
				}
				randomPlatforms.AddRange(symmetricalPlatforms);
			}

			if(symmetricalOnX)
			{
				List<PlatformSave> symmetricalPlatforms = new List<PlatformSave>();
				for(int i = 0; i < randomPlatforms.Count; ++i)
				{
					PlatformSave p = randomPlatforms[i];
					if(Mathf.Abs(p.position.y) < platformUnitWidth * 0.5f)
					{
						p.position = new Vector3(p.position.x, 0, 0);
						continue;
					}
					
					PlatformSave sp = new PlatformSave();
					sp.position = Vector3.Reflect(p.position, Vector3.up);
					sp.upVector = p.upVector;
					sp.length = p.length;
					symmetricalPlatforms.Add(sp);
				}
				randomPlatforms.AddRange(symmetricalPlatforms);
			}
			return randomPlatforms.ToArray();
		}

		private void DestroyPlatforms()
		{
			ClearAnimations();
			for(int i = 0; i < m_platformListVertical.Count; ++i)
			{	
				InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListVertical[i]);			
			}
			m_platformListVertical.Clear();


			for(int i = 0; i < m_platformListHorizontal.Count; ++i)
			{
				InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListHorizontal[i]);	
			}
			m_platformListHorizontal.Clear();


			for(int i = 0; i < m_platformListDiagonal.Count; ++i)
			{
				InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListDiagonal[i]);	
			}
			m_platformListDiagonal.Clear();


			m_platformListAll.Clear();
		}

		private void DestroyOldPlatforms()
		{
			if(reusePlatforms)
			{
				return;
			}

			if(m_platformListVerticalOld != null)
			{
				for(int i = 0 ; i < m_platformListVerticalOld.Count; ++i)
				{
					InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListVerticalOld[i]);			
				}
				m_platformListVerticalOld.Clear();
			}

			if(m_platformListHorizontalOld != null)
			{
				for(int i = 0 ; i < m_platformListHorizontalOld.Count; ++i)
				{
					InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListHorizontalOld[i]);					
				}
				m_platformListHorizontalOld.Clear();
			}

			if(m_platformListDiagonalOld != null)
			{
				for(int i = 0 ; i < m_platformListDiagonalOld.Count; ++i)
				{
					InstancePoolManager<Platform>.Get().AddInstanceToPool(m_platformListDiagonalOld[i]);					
				}
				m_platformListDiagonalOld.Clear();
			}
		}
			
		private void ClearAnimations()
		{
			m_rotateAllPlatformToColor.Stop();
			m_rotateAllPlatformToColor.Clear();
			m_rotatePlatformToTransparent.Stop();
			m_rotatePlatformToTransparent.Clear();
			m_hideDownPlatforms.Stop();
			m_hideDownPlatforms.Clear();

			for(int i = 0; i < 4; i++)
			{
				m_rotateAllPlatformToColorDirection[i].Stop();
				m_rotateAllPlatformToColorDirection[i].Clear();
                float offset = 0.002f;
                m_rotateAllPlatformToColorDirection[i].AddWithDelay(new DelegateAction(ShowPlatformsGeometry), showPlatformsDelayOnMatchStarts + offset);
                m_setAllPlatformToColorDirection[i].Stop();
                m_setAllPlatformToColorDirection[i].Clear();
            }
		}
	
		private void OnDrawGizmos()
		{
			if(m_owner != null)
			{
				Vector3 scenarioSize = new Vector3(m_owner.GetWidth(), m_owner.GetHeight(), 0.0f);
				Vector3 scenarioCorner = m_owner.GetCornerPos(Vertical.Top, Horizontal.Left);
			
				//margins
				scenarioSize -= new Vector3(boundariesMargin, boundariesMargin, 0);			
				scenarioCorner += new Vector3(boundariesMargin*0.5f, boundariesMargin*0.5f, 0);

				Gizmos.color = Color.green;
				Gizmos.DrawWireCube(scenarioCorner + scenarioSize*0.5f, scenarioSize);
			}
		}

        class ChanteToNextColorAction : WrapAction
        {
            private ScenarioPlatforms m_scenarioPlatfroms;

            public ChanteToNextColorAction(ScenarioPlatforms scenarioPlatfroms)
            {
                m_scenarioPlatfroms = scenarioPlatfroms;
            }

            protected override void OnStart()
            {
                SetAction(m_scenarioPlatfroms.m_rotatePlatformToColorDirection[(int)m_scenarioPlatfroms.m_nextColorDirection]);
                base.OnStart();
            }

        }

        class ChanteToNextColorInmediateAction : WrapAction
        {
            private ScenarioPlatforms m_scenarioPlatfroms;

            public ChanteToNextColorInmediateAction(ScenarioPlatforms scenarioPlatfroms)
            {
                m_scenarioPlatfroms = scenarioPlatfroms;
            }

            protected override void OnStart()
            {
                SetAction(m_scenarioPlatfroms.m_setAllPlatformToColorDirection[(int)m_scenarioPlatfroms.m_nextColorDirection]);
                base.OnStart();
            }

        }

        public class RotatePlatformsAction : ActionParallelList
		{
			private float m_totalHideTime;
			private Vector3 m_rotationDirection;

			public RotatePlatformsAction(float hideTime, Vector3 rotationDirection)
			{
				m_totalHideTime = hideTime;
				m_rotationDirection = rotationDirection;
			}
			
			protected override void OnStart()
			{
				Clear();

				ScenarioArea scenario = Game.Get().GetScenarioArea();

				float height = scenario.GetHeight();

				Add(new WaitAction(m_totalHideTime));

				List<Platform> platformList = scenario.c_scenarioPlatforms.GetPlatforms();
				for(int i = 0; i < platformList.Count; ++i)
				{
					TwoSidedMeshControl twoSidedMesh = platformList[i].twoSidedMesh;
					if(twoSidedMesh != null)
					{
						float delay = m_totalHideTime * (1f - (platformList[i].transform.position.y + height*0.5f)/height);
						
						platformList[i].twoSidedMesh.SetRearColorNow(twoSidedMesh.GetFrontColor());
						platformList[i].twoSidedMesh.SwapActiveFace();

						RotationInterpolationHingeVector action = new RotationInterpolationHingeVector(twoSidedMesh.transform, m_rotationDirection, 0.6f, Ease.InSin);

						Add(new DelayedAction(action, delay));
					}
				}

				base.OnStart();
			}

			protected override ActionStatus Step()
			{
				return base.Step();
			}

			protected override void OnFinish()
			{
				List<Platform> platformList = ScenarioArea.main.c_scenarioPlatforms.GetPlatforms();
				for(int i = 0; i < platformList.Count; ++i)
				{
					platformList[i].twoSidedMesh.SetFinished();
				}

				base.OnFinish();
			}
			
		}

		public class UnPinAllPlatformsAction : ActionParallelList
		{
			protected override ActionStatus Step()
			{
				List<Platform> platformList = Game.Get().GetScenarioArea().c_scenarioPlatforms.GetPlatforms();
				for(int i = 0; i < platformList.Count; ++i)
				{
					platformList[i].UnPin();
				}

				return base.Step();
			}
		}
	}
}
