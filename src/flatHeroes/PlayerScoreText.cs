/*
 * Keeps a score TextMesh over its owner, placing it in LateUpdate after the owner has moved and
 * keeping it upright. The text starts at zero scale, so it stays invisible until a caller executes
 * Show. Show, Hide and TransitionToScore only return actions and never run them.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Score number floating over a player on the party score screens. It pops in and out, and
	/// can swap to a new value with a short squash.
	/// </summary>
	public class PlayerScoreText : MonoBehaviour
	{
		public float height = 0.55f;

		private PlayerStats m_owner;
		private TextMesh m_text;

		public void Init(PlayerStats player)
		{
			m_owner = player;
			// A repeat Init only changes the owner; the text keeps the colour of the first player.
			if (m_text != null)
				return;
			GameObject textObject = new GameObject("player score text");
			m_text = textObject.AddComponent<TextMesh>();
			m_text.anchor = TextAnchor.MiddleCenter;
			m_text.color = player.GetColor();
			m_text.text = "0";
			// The text object has no parent, so LateUpdate must place it every frame.
			textObject.transform.localScale = Vector3.zero;
		}

		void LateUpdate()
		{
			if (m_owner == null)
				return;
			m_text.transform.position = m_owner.transform.position + Vector3.up * height;
			m_text.transform.rotation = Quaternion.identity;
		}

		public void UpdateScore(string score)
		{
			m_text.text = score;
		}

		public Action Show()
		{
			return new ScaleInterpolation(m_text.transform, Vector3.zero, Vector3.one * 0.1f, 0.3f, Ease.OutBack);
		}

		public Action Hide()
		{
			return new ScaleInterpolation(m_text.transform, Vector3.one * 0.1f, Vector3.zero, 0.2f, Ease.InBack);
		}

		public Action TransitionToScore(string score)
		{
			ActionList transition = new ActionList();
			// The score is squashed flat in Y, swapped while it is flat, then sprung back; this
			// assumes the current scale is the shown scale of 0.1.
			transition.Add(new ScaleInterpolation(m_text.transform, Vector3.one * 0.1f, new Vector3(0.1f, 0.0f, 0.1f), 0.15f, Ease.InSin));
			transition.Add(new DelegateAction(delegate { UpdateScore(score); }));
			transition.Add(new ScaleInterpolation(m_text.transform, new Vector3(0.1f, 0.0f, 0.1f), Vector3.one * 0.1f, 0.25f, Ease.OutBack));
			return transition;
		}
	}
}
