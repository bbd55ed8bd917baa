using UnityEngine;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Base of an in-engine cutscene drawn by a CutsceneManager into its output texture. It owns a
	/// world root that subclasses put their actors under, the camera that films it and that
	/// camera's CameraManager. Subclasses set action (run with the cutscene) and key frames:
	/// times from the start of the cutscene; each step, currentKeyFrames holds the indexes, in the
	/// order they were added, of the key frames passed since the previous step.
	/// </summary>
	public class CutsceneAction : Action
	{
		public GameObject m_world;
		protected CutsceneManager m_cutsceneManager;
		protected Camera camera;
		protected CameraManager cameraManager;
		protected Action action;
		protected List<int> currentKeyFrames = new List<int>();

		List<float> m_keyFrames = new List<float>();
		float m_previousTime;

		public CutsceneAction(CutsceneManager cutsceneManager)
		{
			m_cutsceneManager = cutsceneManager;
			m_world = new GameObject("cutscene world");

			GameObject cameraObject = new GameObject("cutscene camera");
			camera = cameraObject.AddComponent<Camera>();
			camera.enabled = false;
			cameraManager = cameraObject.AddComponent<CameraManager>();
			// The cutscene camera renders into the manager's texture, not to the screen.
			cameraManager.Init(camera, cutsceneManager.output);
			camera.enabled = true;
		}

		protected void AddKeyFrame(float time)
		{
			m_keyFrames.Add(time);
		}

		protected void ClearKeyframes()
		{
			m_keyFrames.Clear();
			currentKeyFrames.Clear();
		}

		protected override void OnStart()
		{
			m_previousTime = -1f;
			currentKeyFrames.Clear();
			if (action != null)
			{
				action.Start();
			}
		}

		protected override ActionStatus Step()
		{
			float time = GetActiveTime();
			currentKeyFrames.Clear();
			for (int i = 0; i < m_keyFrames.Count; ++i)
			{
				if (m_keyFrames[i] > m_previousTime && m_keyFrames[i] <= time)
				{
					currentKeyFrames.Add(i);
				}
			}
			m_previousTime = time;

			if (action == null)
			{
				return ActionStatus.Started;
			}
			action.timeMode = timeMode;
			return action.Update();
		}

		protected override void OnStop()
		{
			if (action != null && action.isActive)
			{
				action.Stop();
			}
			// Each run sets its own action, so nothing carries over to the next one.
			action = null;
		}

		protected override void OnFinish()
		{
			action = null;
			base.OnFinish();
		}
	}
}
