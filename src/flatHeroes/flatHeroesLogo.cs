/*
 * Shows the game logo with a winner-mark square tied to a player object and an optional text label
 * picked by labelText. Init builds the square and the label, then sets up a parallel
 * scale-and-offset transition for the square and starts it through SetPow. Update either settles
 * the square (Pow mode) or eases the label toward the player (TextLabel mode), and SetMode
 * switches which of the two is shown. Update, SetPow and SetMode use objects that Init creates, so
 * Init must run first.
 */
using lemon;
using lemon.flat;
using UnityEngine;

namespace flatHeroes
{
	public class FlatHeroesLogo : LemonObject
	{
		public enum Style
		{
			Lovelo = 0,
			Comic = 1
		}

		public enum Mode
		{
			Pow = 0,
			TextLabel = 1,
		}


		public enum LabelText
		{
			Demo = 0,
			DaDemo = 1,
			SurvivalDemo = 2,
			WavesMode = 3,
			SurvivalMode = 4,
			None = 5
		}

		/// <summary>
		/// Starts in Pow, so Update drives the winner square until SetMode switches modes.
		/// </summary>
		private Mode m_mode = Mode.Pow;

		public Animator introAnimator;
		public GameObject title;
		public GameObject playerParent;
		public GameObject player;
		public AttackCircleFake fakeAttack;
		public GameObject trailA;
		public GameObject trailB;
		public GameObject trailC;
		public Renderer titleRenderer;
		public Renderer playerRenderer;

		/// <summary>
		/// Read only in Init, so changing it afterwards neither creates nor replaces the label.
		/// </summary>
		public LabelText labelText = LabelText.SurvivalMode;

		private ActionParallelList m_powTransition;
		private ScaleInterpolation m_powScale;
		private Vector3Interpolation m_offsetInterpolation;

		public WinerSquare winnerSquare;
		public MenuLabel textLabel;

		/// <summary>
		/// Added to the player's world position to give the label's follow target in TextLabel
		/// mode. The SurvivalDemo and DaDemo cases in Init overwrite it.
		/// </summary>
		public Vector3 labelPositionOffset = new Vector3(0.084f, 0.0888f, 0f);
		/// <summary>
		/// Multiplied by the logo's x scale to give the square's resting scale once the transition
		/// has finished.
		/// </summary>
		public float powScaleFactor = 0.015f;
		/// <summary>
		/// Times deltaTime this is the Lerp fraction per frame: at 60 fps, 16 × 0.0167 ≈ 0.27 of
		/// the remaining distance. Vector3.Lerp clamps fractions above 1.
		/// </summary>
		public float labelFollowFactor = 16f;

		public bool textFollow = true;


		public void Init()
		{
			// The square is created inactive at a fixed world position.
			winnerSquare = WinerSquare.GenerateGameObject();
			winnerSquare.name = "logo winner mark";
			winnerSquare.transform.position = new Vector3(-0.1896349f, -2f, -13.5f);
			winnerSquare.gameObject.SetActive(false);


			// LabelText.None creates no label, so textLabel stays null; SetMode, Update and
			// SetColor check for null.
			switch (labelText)
			{
			case LabelText.Demo:
				{
					textLabel = MenuLabel.GenerateGameObject("gameplay teaser", FontType.OpenSansRegular);
					textLabel.transform.localScale = Vector3.one * 0.07f;
					textLabel.textLocalPosition += new Vector3(0.909f, -0.2f, 0f);
					textLabel.transform.position = new Vector3(-0.1896349f, -2f, -13.5f);
					textLabel.labelScale = Vector3.one * 0.7f;
					textLabel.labelPositionOffset = Vector3.left * 3f;
					break;
				}
			case LabelText.WavesMode:
				{
					textLabel = MenuLabel.GenerateGameObject("waves mode", FontType.OpenSansRegular);
					textLabel.transform.localScale = Vector3.one * 0.27f;
					textLabel.textLocalPosition += new Vector3(0.4f, -0.2f, 0f);
					textLabel.transform.position = new Vector3(-0.1896349f, -2f, -13.5f);
					textLabel.labelScale = Vector3.one * 0.7f;
					textLabel.labelPositionOffset = Vector3.left * 3f;
					break;
				}
			case LabelText.SurvivalDemo:
				{
					textLabel = MenuLabel.GenerateGameObject("survival demo", FontType.OpenSansRegular);
					textLabel.transform.localScale = Vector3.one * 0.12f;
					textLabel.textLocalPosition += new Vector3(0.66f, -0.2f, 0f);
					textLabel.labelScale = Vector3.one * 0.7f;
					textLabel.transform.position = new Vector3(-0.2896349f, -16f, -13.5f);
					// This case also moves this component's own follow target below the player,
					// not just the label's settings.
					labelPositionOffset = new Vector3(0.084f, -0.12f, 0f);
					textLabel.labelPositionOffset = new Vector3(-2.38f, -0.1f, 0f);
					break;
				}
			case LabelText.DaDemo:
				{
					textLabel = MenuLabel.GenerateGameObject("demo", FontType.OpenSansRegular, 2.5f, new Vector3(-0.8f, 0.637f, -0.1f));
					textLabel.transform.localScale = Vector3.one * 0.12f;
					textLabel.textLocalPosition += new Vector3(0.9f, -0.26f, 0f);
					textLabel.labelScale = Vector3.one * 0.6f;
					textLabel.transform.position = new Vector3(-2f, -16f, -13.5f);
					labelPositionOffset = new Vector3(0.06f, -0.1f, 0f);
					textLabel.labelPositionOffset = new Vector3(0.04f, -0.1f, 0f);
					// These later assignments win, so the label starts at 0.115 × 0.3 = 0.0345
					// scale with offset (-0.04, 0.06, 0). The registered expand action scales it
					// to 0.115 over 0.4 s.
					textLabel.transform.localScale = Vector3.one * 0.115f * 0.3f;
					textLabel.labelPositionOffset = new Vector3(-0.04f, 0.06f, 0f);
					textLabel.AddExpandAction(new ScaleInterpolation(textLabel.transform, Vector3.one * 0.115f, 0.4f, Ease.OutQuad));
					break;
				}
			case LabelText.SurvivalMode:
				{
					textLabel = MenuLabel.GenerateGameObject("survival mode", FontType.OpenSansRegular);
					textLabel.transform.localScale = Vector3.one * 0.3f;
					textLabel.textLocalPosition += new Vector3(0.66f, -0.2f, 0f);
					textLabel.labelScale = Vector3.one * 0.7f;
					textLabel.labelPositionOffset = Vector3.left * 3f;
					textLabel.transform.position = new Vector3(-0.2896349f, -2f, -13.5f);
					break;
				}
			}


			if(textLabel != null)
			{
				textLabel.name = "title text label";
			}

			// The end value is a placeholder that SetPow replaces before the first Execute.
			// useCurrentValueAsStart makes each run start from the square's scale at that moment.
			m_powScale = new ScaleInterpolation(winnerSquare.transform, Vector3.zero, 0.2f, Ease.OutQuad);
			m_powScale.useCurrentValueAsStart = true;

			// Has no target of its own; Update copies its val into the square's positionOffset
			// while the transition runs.
			m_offsetInterpolation = new Vector3Interpolation(Vector3.zero, Vector3.zero, 0.2f, Ease.OutQuad);

			m_powTransition = new ActionParallelList();
			m_powTransition.Add(m_powScale);
			m_powTransition.Add(m_offsetInterpolation);

			SetPow(winnerSquare);
				
		}

		public void SetTitleNormalShader()
		{
			titleRenderer.material.shader = ShaderUtils.transparentDiffuse;
		}

		public void DisableAnimator()
		{
			introAnimator.enabled = false;
		}


		void Update()
		{
			switch (m_mode)
			{
			case Mode.Pow:
				{
					// The offset grows with the logo's x scale: localScale.x 2 gives 0.06 on x and
					// y.
					float scaleFactor = transform.localScale.x;
					float offset = 0.03f * scaleFactor;

					// While the transition runs, the offset comes from the interpolation and the
					// scale from m_powScale. Afterwards both are set directly every frame.
					if(m_powTransition.isActive)
					{
						winnerSquare.positionOffset = m_offsetInterpolation.val;
					}
					else
					{
						winnerSquare.positionOffset = new Vector3(offset, offset, 0f);
						winnerSquare.transform.localScale = Vector3.one * powScaleFactor * scaleFactor;
					}
				} break;
			case Mode.TextLabel:
				{
					if(textFollow && textLabel != null)
					{
						Vector3 dest = player.transform.position + labelPositionOffset;

						// Following is skipped whenever the target's z lies within 0.01 of -11.8,
						// leaving the label where it is.
						if(!(Mathf.Abs(dest.z + 11.8f) < 0.01f))
						{
							Vector3 finalDest = Vector3.Lerp(textLabel.transform.position, dest, Time.deltaTime * labelFollowFactor);
							textLabel.transform.position = finalDest;
						}
					}
				} break;
			}
		}

		public void SetPow(WinerSquare pow)
		{
			// Replaces the tracked square, so Update, SetMode and SetColor act on this one from
			// now on.
			winnerSquare = pow;

			pow.SetTarget(player.transform);

			float scaleFactor = transform.localScale.x;

			// With localScale.x 2 the transition ends at offset (0.18, 0.18, 0) and scale 0.06.
			float offset = 0.09f * scaleFactor;

			m_offsetInterpolation.end = new Vector3(offset, offset, 0f);

			m_powScale.target = pow.transform;
			m_powScale.end = Vector3.one * 0.03f * scaleFactor;
			m_powTransition.Execute();
		}

		/// <summary>
		/// Both mode branches skip textLabel when no label was created.
		/// </summary>
		public void SetMode(Mode mode)
		{
			m_mode = mode;
			switch(m_mode)
			{
			case Mode.Pow:
				{
					if(textLabel != null)
					{
						textLabel.Hide().Execute();
					}
					winnerSquare.Show().Execute();
				} break;
			case Mode.TextLabel:
				{
					winnerSquare.Hide().Execute();
					if(textLabel != null)
					{
						textLabel.Show().Execute();
					}
				} break;
			}
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);

			// Renderer.material gives this renderer its own material instance. The sharedMaterial
			// write below changes the shared asset for every renderer that uses it.
			titleRenderer.material.color = color;

			fakeAttack.SetColor(color);
			if(winnerSquare != null)
			{
				winnerSquare.SetColor(color);
			}
			if(textLabel != null)
			{
				textLabel.SetColor(color);
			}

			playerRenderer.sharedMaterial.color = color;
		}
	}
}
