// Stand-in only (no Unity counterpart): the frame loop that Unity's player runs; the host calls Step once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static bool quitRequested;
		static bool s_quitSent, s_focusSent;
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();

		internal static void Register(MonoBehaviour mb)
		{
			mb.BindLoopMessages();
			s_behaviours.Add(mb);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		public static void Step(float dt)
		{
			Time.BeginFrame(dt);
			Input.BeginFrame();
			MonoBehaviour[] all = s_behaviours.ToArray();
			if (!s_focusSent)
			{
				s_focusSent = true;
				foreach (MonoBehaviour mb in all)
					if (mb.isActiveAndEnabled) Messages.Send(mb, "OnApplicationFocus", true);
			}
			while (Time.NextFixedStep())
			{
				RunStarts();
				Time.s_inFixed = true;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (mb.m_fixedUpdate != null && mb.m_started && mb.isActiveAndEnabled) Messages.Run(mb.m_fixedUpdate);
				Physics.Simulate(Time.fixedDeltaTime);
				Time.s_inFixed = false;
			}
			RunStarts();
			all = s_behaviours.ToArray();
			// As in Unity, the pass updates the behaviours enabled as it begins: one enabled during it has its first Update next frame.
			foreach (MonoBehaviour mb in System.Array.FindAll(all, b => b.m_started && b.isActiveAndEnabled))
				if (mb.m_update != null && mb.isActiveAndEnabled) Messages.Run(mb.m_update);
			Coroutine.RunPhase(Coroutine.Wait.NextFrame);
			foreach (MonoBehaviour mb in all)
				if (mb.m_lateUpdate != null && mb.m_started && mb.isActiveAndEnabled) Messages.Run(mb.m_lateUpdate);
			Coroutine.RunPhase(Coroutine.Wait.EndOfFrame);
			// Queued destroys run after the end-of-frame coroutines, so those coroutines still see
			// objects destroyed this frame; Unity destroys before rendering, ahead of
			// WaitForEndOfFrame.
			RunDestroys();
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			Input.EndFrame();
			// Unity's player exits on Quit; here OnApplicationQuit goes out once at frame end, and
			// later Step calls still run.
			if (quitRequested && !s_quitSent)
			{
				s_quitSent = true;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
					if (!mb.m_destroyed) Messages.Call(mb, "OnApplicationQuit");
				PlayerPrefs.Save();
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_started && mb.isActiveAndEnabled) mb.CallStart();
		}

		static void RunDestroys()
		{
			for (int i = 0; i < s_destroyQueue.Count;)
			{
				var item = s_destroyQueue[i];
				if (item.Value > Time.time && Object.Alive(item.Key)) { i++; continue; }
				s_destroyQueue.RemoveAt(i);
				Object.DestroyNow(item.Key);
				i = 0;
			}
		}
	}
}
