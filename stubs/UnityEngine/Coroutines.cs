// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, nested enumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

		internal static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal readonly MonoBehaviour m_owner;
		internal bool m_done;
		internal Wait m_wait;
		internal int m_waitFrame;
		float m_resumeTime;
		Coroutine m_waitFor;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
			s_running.Add(this);
		}

		internal bool Ready(Wait phase)
		{
			if (m_done) return false;
			switch (m_wait)
			{
				case Wait.NextFrame: return phase == Wait.NextFrame && m_waitFrame < Time.frameCount;
				case Wait.Seconds: return phase == Wait.NextFrame && m_waitFrame < Time.frameCount && Time.time >= m_resumeTime;
				// A waiting coroutine resumes in the first NextFrame pass after the awaited one
				// ends, which can be a frame later; Unity resumes it as soon as the awaited one
				// finishes.
				case Wait.Routine: return phase == Wait.NextFrame && m_waitFor.m_done;
				default: return phase == m_wait;
			}
		}

		internal void Resume()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_done) return;
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				m_waitFrame = Time.frameCount;
				m_wait = Wait.NextFrame;
				if (y is WaitForSeconds ws) { m_wait = Wait.Seconds; m_resumeTime = Time.time + ws.m_seconds; }
				else if (y is WaitForEndOfFrame) m_wait = Wait.EndOfFrame;
				else if (y is Coroutine c && !c.m_done) { m_wait = Wait.Routine; m_waitFor = c; }
				return;
			}
		}

		internal void Stop()
		{
			if (m_done) return;
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}

		internal static void RunPhase(Wait phase)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (co.Ready(phase)) co.Resume();
			s_running.RemoveAll(co => co.m_done);
		}
	}
}
