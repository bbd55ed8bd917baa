/*
 * Keeps a rolling buffer of small gameplay frames and freezes the stretch around the most exciting
 * recent moment so it can be saved as a looping GIF. A coroutine renders the main camera into a
 * temporary render texture once per period at end of frame, and on a later pass copies it into a
 * Texture2D on the active one of two queues, recycling the oldest frame once the queue is full.
 * Update scores the scene every 0.1 s from player and enemy state. A high enough score schedules a
 * window swap, which makes the just-filled queue the frozen one. CreateGif turns the frozen queue
 * into images, encodes them on a worker thread, and a polling coroutine stores the result as
 * base64 and as a numbered file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System;

using lemon;

using uGIF;

namespace flatHeroes {
	
public class AwesomenessTracker : MonoBehaviour {
	public string lastEncodedGif { get {
		return m_lastEncodedGif;
	}}

	/// <summary>
	/// Set in Awake, so Get returns whichever instance woke last.
	/// </summary>
	static AwesomenessTracker ms_instance = null;
	
	private float m_miniLogoSize = 100f;
	private float m_miniLogoMargin = 10f;
	private GUITexture m_miniLogo;
	private float m_miniLogoAspectRatio;
	
	private float m_screenshotTimer;
	
	/// <summary>
	/// One frame every 1/24 s; the same value sets the encoder FPS and GetFPS, both 24.
	/// </summary>
	private float m_period = (1f/24f);
	/// <summary>
	/// 100 frames at 1/24 s is about 4.17 s of footage; Update pads this by 1.2 to a 5 s time
	/// window.
	/// </summary>
	private int m_maxScreens = 100;
	private int m_imageWidth = 720;
	
	private bool m_takeScreenshotNextFrame;
	
	private float m_lastScreenshot;
	private bool m_waitingToSwapWindow;
	
	private float m_accumAwesomeness;

	private Texture2D m_bestScreenshot;
	private float m_bestScore;
	
	private Camera mainCamera;


	private float m_gifTimer;
	private RenderTexture m_lastRenderTexture;

	/// <summary>
	/// Two capture queues: m_activeWindow indexes the one being filled, and 1 - m_activeWindow is
	/// the frozen one that CreateGif reads.
	/// </summary>
	private Queue<Texture2D>[] m_bestScreenshotRenderTextures;
	private Queue<Texture2D> m_highScoreWindow;
	private int m_activeWindow;


	private GIFEncoder m_gifEncoder;
	private Texture2D[] m_gifTexture2D;
	private Image[] m_gifImages;
	private byte[] m_gifBytes;
	private bool m_encodingGif;

	private string m_lastGifIndexKeyString;
	private int m_lastGifIndex;



	private Rect m_lastRenderTextureRect = new Rect();

	private enum RenderTextureState {
		Invalid,
		Ready
	};

	/// <summary>
	/// Invalid means the next capture must render the camera; Ready means m_lastRenderTexture holds
	/// a frame waiting to be read back.
	/// </summary>
	private RenderTextureState m_renderTextureState = RenderTextureState.Invalid;

	private string m_lastEncodedGif;

	/// <summary>
	/// A negative value means Update uses its default swap point of 0.4.
	/// </summary>
	private float m_forceGifAtProgress = -1.0f;

	private WaitForEndOfFrame waitingForEndOfFrame = new WaitForEndOfFrame();

	// Unity Functions
	void Awake () {
		ms_instance = this;

		m_bestScreenshot = new Texture2D(Screen.width, Screen.height);
		mainCamera = CameraUtils.main;

		m_bestScreenshotRenderTextures = new Queue<Texture2D>[2];
		m_bestScreenshotRenderTextures[0] = new Queue<Texture2D>(m_maxScreens);
		m_bestScreenshotRenderTextures[1] = new Queue<Texture2D>(m_maxScreens);
		m_highScoreWindow = new Queue<Texture2D>(m_maxScreens);

		m_gifTexture2D = new Texture2D[m_maxScreens];
		m_gifImages = new Image[m_maxScreens];

		m_gifEncoder = new GIFEncoder();
		m_gifEncoder.useGlobalColorTable = true;
		m_gifEncoder.repeat = 0;
		m_gifEncoder.FPS = 1f/m_period;
		m_gifEncoder.transparent = null;
		m_gifEncoder.dispose = 1;
		m_gifEncoder.quality = 1;


		StartCoroutine(CopyLastTexture());
		
		m_lastGifIndex = PlayerPrefs.GetInt(m_lastGifIndexKeyString, 0);
		
		string imagePath = "miniFHLogo";
		if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
		{
			imagePath = "miniFHLogo_demo";
			m_miniLogoSize = 120f;
		}
		
		Texture2D logoTexture = Resources.Load(imagePath) as Texture2D;
		m_miniLogo = new GameObject("miniLogo").AddComponent<GUITexture>();
		m_miniLogo.transform.localScale = Vector3.zero;
		m_miniLogo.texture = logoTexture;
		m_miniLogoAspectRatio = logoTexture.width / (float)logoTexture.height;
		// Places the logo near the right edge of the 720-pixel capture: x = 720 - (100 + 10) =
		// 610, width 100, and height from the logo's aspect ratio; the zero local scale set above
		// lets pixelInset alone give the size.
		m_miniLogo.pixelInset = new Rect(m_imageWidth - (m_miniLogoSize + m_miniLogoMargin), m_miniLogoMargin / mainCamera.aspect, m_miniLogoSize, (m_miniLogoSize/m_miniLogoAspectRatio ));
		// Kept hidden except during the capture render, so the logo shows in GIF frames but not on
		// screen.
		m_miniLogo.enabled = false;
	}

	public static AwesomenessTracker Get()
	{
		return ms_instance;
	}

	public Texture2D GetLastAwesomeScreenshot()
	{
		return m_bestScreenshot;
	}

	public Texture2D[] GetLastAwesomeScreenshotCollection(bool clearQueue)
	{
		if(clearQueue)
		{
			// Swaps m_highScoreWindow with the frozen queue; the returned array is whatever
			// CreateGifCoroutine last built, and until then it holds null entries.
			Queue<Texture2D> tmp = m_highScoreWindow;
			m_highScoreWindow = m_bestScreenshotRenderTextures[1-m_activeWindow];
			m_bestScreenshotRenderTextures[1-m_activeWindow] = tmp;
		}

		return m_gifTexture2D;
	}

	void OnEnable()
	{
		m_miniLogo.color = StyleManager.currentPalette.special;
	}

	public void Reset () {
		m_bestScore = 0f;
	}

	public float GetFPS()
	{
		return 1f/m_period;
	}

	// Update is called once per frame
	void Update () 
	{
		// While a GIF is encoding, no scoring or window swap happens.
		if(m_encodingGif)
		{
			return;
		}

		m_screenshotTimer += Time.deltaTime;
		
		float timeSinceLastScreenshot = Time.time - m_lastScreenshot;
		// 100 × (1/24) × 1.2 = 5 seconds.
		float timeWindow = m_maxScreens * m_period * 1.2f;


		
		if(m_screenshotTimer > 0.1f) 
		{
			m_screenshotTimer = 0f;

			// A new moment is scored only after 0.5 s have passed since the last accepted one.
			if(timeSinceLastScreenshot > 0.5f)
			{
				float forceGifAtProgress = -1f;
				float awesomeness = ComputeAwesomenessThisFrame(ref forceGifAtProgress);
				
				float timeSmoothingFactor = 0.07f;
				// Longer gaps inflate the candidate. For example, a score of 8 arriving 20 s after
				// the last moment counts as 8 × max(1, 1.4) = 11.2 against m_bestScore.
				if(awesomeness * Mathf.Max(1f, timeSinceLastScreenshot * timeSmoothingFactor) > m_bestScore)
				{

					// Accepts scores above 10, or above 3 while the best is still under 5.
					if(awesomeness > 10f || (m_bestScore < 5f && awesomeness > 3f))
					{
						m_forceGifAtProgress = forceGifAtProgress;

						// A swap is scheduled only after a full window has passed. Otherwise the
						// best score is raised: best 12 and awesomeness 15 give 15 + 13.5 × 0.1 =
						// 16.35.
						if(timeSinceLastScreenshot > timeWindow)
						{
							m_waitingToSwapWindow = true;

							m_bestScore = awesomeness;
							m_lastScreenshot = Time.time;

						}
						else if(m_bestScore > 1f)
						{
							m_bestScore = Mathf.Max(m_bestScore, awesomeness) + Mathf.Lerp(m_bestScore, awesomeness, 0.5f) * 0.1f;
						}
					}
				}
			}
		}

		// Unscaled time keeps the capture rate steady whatever the time scale.
		m_gifTimer += Time.unscaledDeltaTime;

		float swapGifAtProgress = 0.4f;
		if(m_forceGifAtProgress > 0f)
		{
			swapGifAtProgress = m_forceGifAtProgress;
		}

		// Fires only on the frame where elapsed time crosses window × progress. With the default
		// 0.4 that is 2 s after the moment, so the frozen ~4.17 s queue holds about 2.17 s before
		// it and 2 s after; a forced 0.1 swaps after 0.5 s.
		if(m_waitingToSwapWindow && timeSinceLastScreenshot >= (timeWindow * swapGifAtProgress) && (timeSinceLastScreenshot - Time.deltaTime) < (timeWindow * swapGifAtProgress))
		{
			m_waitingToSwapWindow = false;
			m_forceGifAtProgress = -1f;

			m_activeWindow = 1-m_activeWindow;
		}
	}

	private IEnumerator CopyLastTexture()
	{
		while(Application.isPlaying)
		{
			yield return waitingForEndOfFrame;

			// No frames are captured while the object is inactive, while a GIF is encoding or
			// while the game is paused.
			if(!gameObject.activeInHierarchy || m_encodingGif || PauseManager.Get().isPaused)
			{
				continue;
			}

			switch(m_renderTextureState)
			{
			case RenderTextureState.Invalid:
				// The render happens on one end-of-frame pass and the readback on a later one, so
				// each frame takes at least two passes.
				if(m_gifTimer >= m_period)
				{
					// Height follows the camera aspect: for 16:9, 720 / 1.778 ≈ 405.
					int height = Mathf.RoundToInt(m_imageWidth / mainCamera.aspect);
					m_gifTimer = 0f;

					if(m_lastRenderTexture != null)
					{
						// An aspect change makes the old texture the wrong size, so it is released
						// and a new one is requested.
						if(m_lastRenderTexture.width != m_imageWidth || m_lastRenderTexture.height != height)
						{
							RenderTexture.ReleaseTemporary(m_lastRenderTexture);
							m_lastRenderTexture = null;
						}
					}

					if(m_lastRenderTexture == null)
					{
						m_lastRenderTexture = RequestRenderTexture(m_imageWidth, height);
						m_lastRenderTextureRect.width = m_imageWidth;
						m_lastRenderTextureRect.height = height;
					}

					RenderTexture oldRenderTexture = mainCamera.targetTexture;

					mainCamera.targetTexture = m_lastRenderTexture;
					m_miniLogo.enabled = true;
					
					mainCamera.Render();
					m_miniLogo.enabled = false;
					
					mainCamera.targetTexture = oldRenderTexture;
					
					// Puts the camera aspect back to the screen's after it rendered into the
					// differently sized texture.
					mainCamera.ResetAspect();
					m_renderTextureState = RenderTextureState.Ready;
				}
				break;
			
			case RenderTextureState.Ready:
				int width = Mathf.RoundToInt(m_lastRenderTextureRect.width);
				int textureHeight = Mathf.RoundToInt(m_lastRenderTextureRect.height);
				Texture2D newTexture2D;
				Queue<Texture2D> currentWindowQueue = m_bestScreenshotRenderTextures[m_activeWindow];
				// Once the queue holds m_maxScreens frames, the oldest texture is reused; a new
				// one is allocated only if the capture size changed.
				if(currentWindowQueue.Count >= m_maxScreens)
				{
					newTexture2D = currentWindowQueue.Dequeue();
					if(newTexture2D.width != width || newTexture2D.height != textureHeight)
					{
						newTexture2D = new Texture2D(width, textureHeight, TextureFormat.RGB24, false);
					}
				}
				else
				{
					newTexture2D = new Texture2D(width, textureHeight, TextureFormat.RGB24, false);
				}

				currentWindowQueue.Enqueue(newTexture2D);
				
				RenderTexture.active = m_lastRenderTexture;
				// ReadPixels copies from RenderTexture.active, which is why it is set just above
				// and cleared after.
				newTexture2D.ReadPixels(m_lastRenderTextureRect, 0, 0);
				newTexture2D.Apply();
				
				RenderTexture.active = null;
				// The temporary texture is released after each readback, so the Invalid branch
				// requests a fresh one for the next capture.
				RenderTexture.ReleaseTemporary(m_lastRenderTexture);
				m_lastRenderTexture = null;
				m_renderTextureState = RenderTextureState.Invalid;

				break;
			}
		}
	}

	void OnPreRender()
	{
		GL.Flush();
	}

	RenderTexture RequestRenderTexture(int width, int height)
	{
		// The texture has a 16-bit depth buffer and 2× antialiasing.
		return RenderTexture.GetTemporary(width,height,16,RenderTextureFormat.ARGB32,RenderTextureReadWrite.sRGB,2);
	}


	IEnumerator TakeSingleScreenShot() {
		yield return new WaitForEndOfFrame();

		TakeSingleScreenShotNow();

	}

	void TakeSingleScreenShotNow()
	{
		if(Screen.width != m_bestScreenshot.width || Screen.height != m_bestScreenshot.height)
		{
			m_bestScreenshot = new Texture2D(Screen.width, Screen.height);
		}

		m_bestScreenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		m_bestScreenshot.Apply();
	}

	/// <summary>
	/// Each living player scores 1, plus 0.5 while dashing, 0.25 when collidingTimer is negative
	/// and 0.5 while airborne from a jump. During the 0.1–0.15 s attack window, each kill adds 5
	/// (capped at 50), and dash progress past 0.5 multiplies the total by 1.2. For example, a dash
	/// at 0.6 that kills 3 enemies gives (1 + 0.5 + 15) × 1.2 = 19.8. Every active enemy then adds
	/// its own score.
	/// </summary>
	float ComputeAwesomenessThisFrame(ref float forceGifAtProgress)
	{
		float accumAwesomeness = 0f;
		List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
		for(int i = 0, count = activePlayers.Count; i < count; i++)
		{
			PlayerStats player = activePlayers[i];
			if(!player.IsAlive())
			{
				continue;
			}

			float awesomeness = 1f;
			if(player.c_playerMovement.GetDashProgress() > 0f)
			{
				awesomeness += 0.5f;
			}

			if(player.c_playerMovement.collidingTimer < 0f)
			{
				awesomeness += 0.25f;
			}

			if(player.c_playerMovement.inAirForJumping)
			{
				awesomeness += 0.5f;
			}

			if(player.c_attackCircle.timeAttacking > 0.1f && player.c_attackCircle.timeAttacking < 0.15f)
			{
				awesomeness += Mathf.Min(player.c_attackCircle.enemiesKilledDuringLastAttack * 5f, 50f);

				if(player.c_playerMovement.GetDashProgress() > 0.5f)
				{
					awesomeness *= 1.2f;
				}
			}

			accumAwesomeness += awesomeness;
		}

		List<Enemy> enemies = EnemyManager.main.GetActiveEnemies();
		float accumEnemyAwesomeness = 0f;
		for(int i = 0; i < enemies.Count; i++)
		{
			Enemy enemy = enemies[i];
			float enemyAwesome = enemy.GetAwesomeScore();
			accumEnemyAwesomeness += enemyAwesome;

			// An exact type check, so subclasses of SuperBomb don't trigger it; a big bomb moves
			// the swap to 10% of the window so the GIF centres on it.
			if(enemy.GetType() == typeof(SuperBomb) && enemyAwesome > 5f)
			{
				forceGifAtProgress = 0.1f;
			}
		}

		accumAwesomeness += accumEnemyAwesomeness;

		return accumAwesomeness;
	}

	public void CreateGif()
	{
		StartCoroutine(CreateGifCoroutine());
	}

	IEnumerator CreateGifCoroutine()
	{
		// The frozen queue must be full, or the GIF is not built.
		if(m_bestScreenshotRenderTextures[1-m_activeWindow].Count != m_maxScreens)
		{
			Debug.LogError("m_bestScreenshotRenderTextures.Count != m_maxScreens");
			yield break;
		}

		// ToArray gives the frames in queue order, oldest first.
		m_gifTexture2D = m_bestScreenshotRenderTextures[1-m_activeWindow].ToArray();

		for(int i=0; i<m_maxScreens; i++)
		{
			m_gifImages[i] = new Image(m_gifTexture2D[i]);
			m_gifImages[i].Flip();
			// Yields on every fourth frame, so the 100 conversions are spread over 25 frames.
			if(i%4 == 0)
			{
				yield return null;
			}
		}

		SaveGif();
	}

	void SaveGif()
	{
		m_encodingGif = true;
		m_gifBytes = null;
		m_lastEncodedGif = null;

		// Encoding runs on a worker thread. m_gifBytes is set only when it finishes, which is the
		// signal that WaitForBytes polls for each frame.
		Thread t = new Thread(SaveGifThread);
		t.Start();
		StartCoroutine(WaitForBytes());
	}

	void SaveGifThread()
	{
		MemoryStream stream = new MemoryStream();

		m_gifEncoder.Start(stream);
		
		int count = m_gifImages.Length;
		for(int i=0; i<count; i++)
		{
			m_gifEncoder.AddFrame(m_gifImages[i]);
		}
		m_gifEncoder.Finish();

		m_gifBytes = stream.ToArray();

		stream.Close();
	}

	IEnumerator WaitForBytes()
	{
		while(m_gifBytes == null)
		{
			yield return null;
		}

		m_lastEncodedGif = System.Convert.ToBase64String(m_gifBytes);
		
		System.IO.FileInfo file = new System.IO.FileInfo("gifs/survivalGif" + m_lastGifIndex + ".gif");
		file.Directory.Create(); // If the directory already exists, this method does nothing.
		System.IO.File.WriteAllBytes(file.FullName, m_gifBytes);
		// The index cycles through 0 to 4, so at most five GIF files exist and each save
		// overwrites the oldest; PlayerPrefs keeps the index between runs.
		m_lastGifIndex = (m_lastGifIndex + 1) % 5;
		PlayerPrefs.SetInt(m_lastGifIndexKeyString, m_lastGifIndex);
		
		m_gifBytes = null;
		// Clearing the flag lets Update scoring and frame capture resume.
		m_encodingGif = false;
	}

	void OnDisable()
	{
		// Returns any render texture still held between render and readback.
		if(m_lastRenderTexture != null)
		{
			RenderTexture.ReleaseTemporary(m_lastRenderTexture);
			m_lastRenderTexture = null;
		}
	}
}
}
