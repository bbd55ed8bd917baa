/*
 * Shows a count-down ring with a number around a button icon. SetNumStages sets the total and the
 * current stage together. After that, callers change currentStage and run the action from
 * GenerateUpdateCountDown, which updates the number, animates the ring's space to the new share
 * and shows or hides the button. ColorReact returns a flash from the react colour back to the
 * current colour.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	/// <summary>
	/// Rounded ring around a button that counts down stages (players still needed): the ring
	/// fills by the share of stages left and a number in the middle shows them.
	/// </summary>
	public class CountDownRoundedQuad : LemonObject
	{
		public int currentStage;
		int m_numStages = 1;
		RoundedQuad m_ring;
		TextObject m_text;
		Color m_reactColor = Color.white;
		ActionList m_colorReact;
		ColorObjectInterpolation m_reactIn;
		ColorObjectInterpolation m_reactOut;
		public float updateTime = 0.3f;
		ButtonIcon m_button;
		ActivateAndShowAction m_showButton;
		HideAndDeactivateAction m_hideButton;

		public static CountDownRoundedQuad GenerateObject(ButtonIcon button)
		{
			CountDownRoundedQuad countDown = new GameObject("CountDownRoundedQuad").AddComponent<CountDownRoundedQuad>();
			countDown.Init(button);
			return countDown;
		}

		void Init(ButtonIcon button)
		{
			m_button = button;
			m_showButton = new ActivateAndShowAction(button);
			m_hideButton = new HideAndDeactivateAction(button);
			// Copies the button's scale so the ring matches it, and the show animation grows back
			// to that scale.
			transform.localScale = button.transform.localScale;
			m_ring = RoundedQuad.GenerateGameObject();
			m_ring.name = "count down ring";
			m_ring.Init();
			// Takes the button border's shape when it has one; the space is then reset to zero.
			if (button.borderSquare != null)
				m_ring.CopyShapeProperties(button.borderSquare);
			m_ring.space = 0f;
			m_ring.transform.SetParentAndReset(transform);

			m_text = TextObject.GenerateObject(FontType.CorbertRegular);
			m_text.textMesh.anchor = TextAnchor.MiddleCenter;
			m_text.transform.parent = transform;
			m_text.transform.localPosition = Vector3.back * 0.01f;
			m_text.transform.localRotation = Quaternion.identity;

			m_show.Add(new ScaleInterpolation(transform, 0f, transform.localScale.x, 0.3f, Ease.OutBack));
			m_show.Add(m_text.Show());
			m_showImmediate.Add(m_text.ShowInmediate());
			m_hide.Add(new ScaleInterpolation(transform, 0f, 0.2f, Ease.InQuad));

			m_reactIn = new ColorObjectInterpolation(this, m_reactColor, 0.1f, Ease.OutQuad);
			m_reactOut = new ColorObjectInterpolation(this, m_reactColor, color, 0.3f, Ease.InQuad);
			m_colorReact = new ActionList();
			m_colorReact.Add(m_reactIn);
			m_colorReact.Add(m_reactOut);
		}

		public void SetNumStages(int numStages)
		{
			// The total never drops below one, so GetSpace never divides by zero.
			m_numStages = Mathf.Max(1, numStages);
			currentStage = numStages;
			UpdateForegroundText();
			UpdateCountDown();
		}

		float GetSpace()
		{
			// The space grows with the share of stages done: with 4 stages and 1 left it is
			// 2π·0.75, and it reaches a full 2π with none left.
			return Mathf.PI * 2f * (1f - Mathf.Clamp01((float)currentStage / m_numStages));
		}

		public void UpdateForegroundText()
		{
			// Negative stages show as 0.
			m_text.text = Mathf.Max(0, currentStage).ToString();
		}

		public void UpdateCountDown()
		{
			m_ring.space = GetSpace();
		}

		/// <summary>
		/// Text and ring move to the current stage when the action runs.
		/// </summary>
		public Action GenerateUpdateCountDown()
		{
			ActionParallelList update = new ActionParallelList();
			update.Add(new DelegateAction(UpdateForegroundText));
			update.Add(new StageSpaceInterpolation(this, updateTime));
			update.Add(new DelegateAction(UpdateButton));
			return update;
		}

		/// <summary>
		/// The button stands in the ring once no stage is left, and goes when one comes back.
		/// </summary>
		void UpdateButton()
		{
			if (currentStage <= 0)
			{
				// This also reshows a button that is active but hidden; the opposite action is
				// stopped first so the two do not run together.
				if (!m_button.gameObject.activeSelf || !m_button.lemonActive)
				{
					m_hideButton.Stop();
					m_showButton.Execute();
				}
			}
			else if (m_button.gameObject.activeSelf)
			{
				m_showButton.Stop();
				m_hideButton.Execute();
			}
		}

		public void UpdateReactColor(Color color)
		{
			m_reactColor = color;
		}

		public Action ColorReact()
		{
			// The same ActionList is returned on every call, so both steps are reset here to the
			// latest react colour and the current colour.
			m_reactIn.Set(m_reactColor);
			m_reactOut.Set(m_reactColor, color);
			return m_colorReact;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_ring == null)
				return;
			m_ring.color = color;
			m_text.SetOpaqueColor(color);
		}

		class StageSpaceInterpolation : RoundedQuad.SpaceInterpolation
		{
			CountDownRoundedQuad m_owner;

			public StageSpaceInterpolation(CountDownRoundedQuad owner, float time) : base(owner.m_ring, 0f, time, Ease.OutQuad)
			{
				m_owner = owner;
			}

			protected override void OnStart()
			{
				// The end value is read when the interpolation starts, so it follows currentStage
				// at run time rather than when the action was built.
				m_end = m_owner.GetSpace();
				base.OnStart();
			}
		}
	}
}
