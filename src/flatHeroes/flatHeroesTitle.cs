/*
 * Builds the title logo at runtime: a textured quad for the title text, a hidden rounded-square
 * player shape, an attack ring, a winner-mark square and an optional text label. Style and
 * withoutO choose the texture and the ring size. Three static factories create a GameObject, add
 * this component and call Init, differing only in how labelText is set. Init ends by wiring a
 * parallel scale-and-offset transition for the square, starting it through SetPow and applying the
 * palette's special color. Each frame Update copies sizeR and cornerR into the player shape. In
 * Pow mode it then settles the square; in TextLabel mode it eases the label after the player while
 * keeping it above objectToDodge.
 */
using System;
using lemon;
using lemon.flat;
using UnityEngine;

namespace flatHeroes
{
	public class FlatHeroesTitle : LemonObject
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
		/// Written into the player shape's contours every frame, so they override the W of 0.6 that
		/// Init sets and any runtime change shows at once.
		/// </summary>
		public float sizeR = 0.5f;
		public float cornerR = 0.2f;

		public LabelText labelText = LabelText.SurvivalMode;

		/// <summary>
		/// Uses StyleManager.titleStyle, keeps the O and creates no label.
		/// </summary>
		public static FlatHeroesTitle GenerateGameObject()
		{
			GameObject go = new GameObject();		
			FlatHeroesTitle title = go.AddComponent<FlatHeroesTitle>();
			// Must be set before Init, because Init reads it once to build the label; the
			// two-argument overload keeps the field default, SurvivalMode.
			title.labelText = LabelText.None;
			title.Init(StyleManager.titleStyle, false);
			return title;
		}

		public static FlatHeroesTitle GenerateGameObject(Style style, bool withoutO)
		{
			GameObject go = new GameObject();		
			FlatHeroesTitle title = go.AddComponent<FlatHeroesTitle>();
			title.Init(style, withoutO);
			return title;
		}

		public static FlatHeroesTitle GenerateGameObject(Style style, bool withoutO, LabelText labelText)
		{
			GameObject go = new GameObject();		
			FlatHeroesTitle title = go.AddComponent<FlatHeroesTitle>();
			title.labelText = labelText;
			title.Init(style, withoutO);
			return title;
		}  

		/// <summary>
		/// Assigned in Init and read by SetColor, so SetColor only works after Init has created it.
		/// </summary>
		public GameObject text
		{
			get;
			private set;
		}

		public TwoSidedRoundedQuadrillateralHollow m_player;

		public WinerSquare winnerSquare;

		public Circle attackCircle;

		public MenuLabel textLabel;
		public Vector3 labelPositionOffset = new Vector3(0.084f, 0.0888f, 0f);
		public float labelFollowFactor = 16f;

		private ActionParallelList m_powTransition;
		private ScaleInterpolation m_powScale;
		private Vector3Interpolation m_offsetInterpolation;

		public bool textFollow = true;

		public float powScaleFactor = 0.03f;


		public void Init(Style style, bool withoutO)
		{
			name = "title logo";

			// Both known styles replace these values; only the default case keeps them.
			float radius = 1f;
			float innerRadius = 0.8f;

			Vector3 logoCircleOffset = Vector3.zero;

			Texture2D tex;

			switch (style)
			{
			case Style.Lovelo:
				{
					if (withoutO)
					{
						tex = Resources.Load("titleWithoutO", typeof(Texture2D)) as Texture2D;
					}
					else
					{
						tex = Resources.Load("title", typeof(Texture2D)) as Texture2D;
					}

					radius = 0.064f;
					innerRadius = 0.04f;

					logoCircleOffset = new Vector3(0.2678f, 0, -0.0001f);
				} break;
			case Style.Comic:
				{
					if (withoutO)
					{
						tex = Resources.Load("titleWithoutOComic", typeof(Texture2D)) as Texture2D;
					}
					else
					{
						tex = Resources.Load("titleComic", typeof(Texture2D)) as Texture2D;
					}

					radius = 0.062f;
					innerRadius = 0.046f;

					logoCircleOffset = new Vector3(0.2569f, 0, -0.0001f);
				} break;
			default:
				{
					// An unknown style only logs an error; building goes on and the quad gets no
					// texture.
					tex = null;
					Debug.LogError("Unknown tittle style");
				} break;
			}

			text = GameObject.CreatePrimitive(PrimitiveType.Quad);
			text.name = "text";
			Destroy(text.GetComponent<Collider>());
			// The quad is 8 times wider than it is tall (1 by 0.125).
			text.transform.localScale = new Vector3(1f, 0.125f, 1f);
			text.transform.parent = transform;
			text.transform.localPosition = Vector3.zero;
			// A new Material per object lets SetColor tint this quad without touching other
			// renderers.
			text.GetComponent<Renderer>().material = new Material(ShaderUtils.transparentDiffuse);
			text.GetComponent<Renderer>().material.mainTexture = tex;

			// The player shape stays inactive but still moves with the logo, because it is
			// parented below. Its transform is the target the square and the label follow.
			m_player = TwoSidedRoundedQuadrillateralHollow.GenerateGameObject(StyleManager.Get().playerRoundness * 2f, 6, false);

			float W = 0.6f;

			m_player.roundedQuadrilateralInContourA.width = W;
			m_player.roundedQuadrilateralInContourA.height = W;

			m_player.gameObject.SetActive(false);

			m_player.name = "player";

			m_player.SetFrontColor(StyleManager.currentPalette.special);

			m_player.transform.Reset();
			m_player.transform.parent = transform;
			m_player.transform.localScale = Vector3.one * 0.12f;
			m_player.transform.localPosition = Vector3.right * 0.26f;

			m_player.GetFrontRenderer().material = new Material(ShaderUtils.transparentDiffuse);
			m_player.GetRearRenderer().material = new Material(ShaderUtils.transparentDiffuse);


			winnerSquare = WinerSquare.GenerateGameObject();
			winnerSquare.name = "logo winner mark";
			winnerSquare.transform.position = new Vector3(-0.1896349f, -2f, -13.5f);
			winnerSquare.gameObject.SetActive(false);

			attackCircle = Circle.GenerateGameObject();
			attackCircle.name = "Attack Circle";

			attackCircle.outRadius = radius;
			attackCircle.inRadius = innerRadius;
			attackCircle.numSegments = 64;

			attackCircle.Init();

			attackCircle.transform.SetParentAndReset(transform);
			attackCircle.transform.localPosition = logoCircleOffset;
			attackCircle.GetComponent<Renderer>().material = new Material(ShaderUtils.transparentDiffuse);


			// Hiding the ring does not stop SetColor from recoloring it.
			if(withoutO)
			{
				attackCircle.gameObject.SetActive(false);
			}


			// LabelText.None, which the parameterless factory sets, matches no case, so textLabel
			// stays null.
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
					// Like SurvivalDemo, this case moves the follow target below the player.
					labelPositionOffset = new Vector3(0.06f, -0.1f, 0f);
					textLabel.labelPositionOffset = new Vector3(0.04f, -0.1f, 0f);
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

			// The end value is a placeholder; SetPow sets the real end and target, and
			// useCurrentValueAsStart starts each run from the square's scale at that moment.
			m_powScale = new ScaleInterpolation(winnerSquare.transform, Vector3.zero, 0.2f, Ease.OutQuad);
			m_powScale.useCurrentValueAsStart = true;

			m_offsetInterpolation = new Vector3Interpolation(Vector3.zero, Vector3.zero, 0.2f, Ease.OutQuad);

			m_powTransition = new ActionParallelList();
			m_powTransition.Add(m_powScale);
			m_powTransition.Add(m_offsetInterpolation);

			SetPow(winnerSquare);
			// Runs last because SetColor uses the text quad, the player shape and the ring created
			// above.
			SetColor(StyleManager.Get().GetSpecialColor());
		}

		public void SetFollow(bool follow)
		{
			// In Pow mode the request is dropped and textFollow keeps its value, so a SetFollow
			// call made before SetMode(TextLabel) has no effect.
			switch (m_mode)
			{
			case Mode.Pow:
				{
				} break;
			case Mode.TextLabel:
				{
					textFollow = follow;
				} break;
			}
		}

		/// <summary>
		/// When set, the label's y is kept at least dodgeRadius above this object's y.
		/// </summary>
		public Transform objectToDodge;

		public float dodgeRadius = 0.5f;

		void Update()
		{
			
			m_player.roundedQuadrilateralInContourA.width = sizeR;
			m_player.roundedQuadrilateralInContourA.height = sizeR;
			m_player.roundedQuadrilateralContourA.cornerRadius = cornerR;
			m_player.roundedQuadrilateralInContourA.cornerRadius = cornerR;

			switch (m_mode)
			{
			case Mode.Pow:
				{
					float scaleFactor = transform.localScale.x;
					float offset = 0.09f * scaleFactor;

					// At scale 1 the square settles at offset (0.09, 0.09, 0) and scale 0.03.
					// These equal SetPow's end values, so switching from interpolated to fixed
					// values causes no jump.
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
					if(textFollow)
					{
						Vector3 dest = m_player.transform.position + labelPositionOffset;
						// The fraction is deltaTime × labelFollowFactor: at 60 fps about 0.27 of
						// the remaining distance per frame.
						Vector3 finalDest = Vector3.Lerp(textLabel.transform.position, dest, Time.deltaTime * labelFollowFactor);

						if(objectToDodge != null)
						{
							// For example, a label y of 1.0 with the dodged object at y 0.8 and
							// radius 0.5 becomes max(1.0, 1.3) = 1.3. Only y is lifted, never
							// lowered below the eased value.
							float maxHeight = Mathf.Max(finalDest.y, objectToDodge.position.y + dodgeRadius);
							finalDest = new Vector3(finalDest.x, maxHeight, finalDest.z);
						}

						textLabel.transform.position = finalDest;
					}
				} break;
			}
		}

		public void SetMode(Mode mode)
		{
			m_mode = mode;
			switch(m_mode)
			{
			case Mode.Pow:
				{
					textLabel.Hide().Execute();
				} break;
			case Mode.TextLabel:
				{
					winnerSquare.Hide().Execute();
					textLabel.Show().Execute();
				} break;
			}
		}

		public void SetPow(WinerSquare pow)
		{
			winnerSquare = pow;

			pow.SetTarget(m_player.transform);

			float scaleFactor = transform.localScale.x;

			// With localScale.x 2 the transition ends at offset (0.18, 0.18, 0) and scale 0.06.
			float offset = 0.09f * scaleFactor;

			m_offsetInterpolation.end = new Vector3(offset, offset, 0f);

			m_powScale.target = pow.transform;
			m_powScale.end = Vector3.one * 0.03f * scaleFactor;
			m_powTransition.Execute();
		}

		/// <summary>
		/// When true, the ring takes the palette's attack color but keeps the alpha of the color
		/// passed to SetColor, so fades still apply to it.
		/// </summary>
		public bool circleAttackColor;

		private Mode m_mode = Mode.Pow;

		public override void SetColor(Color color)
		{
			base.SetColor(color);

			text.GetComponent<Renderer>().material.color = color;
			m_player.SetFrontColor(color);

			if(circleAttackColor)
			{
				Color c2 = StyleManager.currentPalette.attack;
				attackCircle.color = new Color(c2.r, c2.g, c2.b, color.a);
			}
			else
			{
				attackCircle.color = color;
			}
		}

		/// <summary>
		/// Packs SetFollow and a fixed argument into a lemon.Action so the toggle can be queued
		/// with other actions.
		/// </summary>
		public lemon.Action GenerateSetFollowAction(bool follow)
		{
			return new DelegateActionBool(SetFollow, follow);
		}
	}
}
