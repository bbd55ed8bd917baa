/*
 * Builds a vertical text list: a title TextObject plus element TextObjects, all parented to this
 * object. GenerateObject adds the component and runs Init, and AddElement appends texts.
 * UpdateLayout must be called after any change, to place the texts and rebuild the show and hide
 * actions.
 */
using lemon;
using UnityEngine;
using System.Collections.Generic;

public class TextList : LemonObject
{
	public enum Align 
	{
		Top,
		Middle,
		Bottom
	}

	//--------------------------------------------------------------//
	// DECLARATIONS
	//--------------------------------------------------------------//
	//
	public Align align;
	public float height;
	public Color defaultTextColor;
	public FontType defaultFont = FontType.CorbertRegular;
	public Vector3 stepSize = Vector3.zero;
	/// <summary>
	/// -1 makes the gap after the title equal to the regular step; any other value is the downward
	/// gap in local units.
	/// </summary>
	public float titleSize = -1;
	//--------------------------------------------------------------//
	// PUBLIC METHODS
	//--------------------------------------------------------------// 

	public TextObject title { get; private set; }
	public List<TextObject> elements {get; private set; }
	public static TextList GenerateObject(string tittle, float height)
	{
		return GenerateObject (tittle, height, Color.black);
	}

	public static TextList GenerateObject(string tittle, float height, Color defaultTextColor)
	{
		TextList result = GameObjectUtils.GenerateObjectWithComponent<TextList>();
		result.Init(tittle, height, defaultTextColor);
		return result;
	}

	public void Init(string tittle, float height, Color defaultTextColor)
	{
		name = tittle;
		this.defaultTextColor = defaultTextColor;
        title = CreateText(tittle);
        this.height = height;
		elements = new List<TextObject>();
	}

	public void AddElement(string text)
	{
		elements.Add(CreateText(text));
	}

	public void UpdateLayout()
	{
		Format();
		UpdateAnims();
	}

	//--------------------------------------------------------------//
	// PRIVATE METHODS
	//--------------------------------------------------------------//
	// 
	void Format()
	{
		// Place title
		Vector3 actualPoint = Vector3.zero;
		// With height 4, three elements and Align.Top, the step is 1 down: the title sits at y 2
		// and the elements at 1, 0 and -1.
		Vector3 step = Vector3.down * height/(elements.Count+1);
		// A non-zero stepSize replaces the computed step and skips alignment, which leaves the
		// title at the local origin.
		if(stepSize.sqrMagnitude != 0)
		{
			step = stepSize;
		}
		else
		{
			switch (align) 
			{
			case Align.Top:
				actualPoint = Vector3.up * 0.5f * height;
				break;
				
			case Align.Middle:
				actualPoint = Vector3.zero;
				break;
				
			case Align.Bottom:
				actualPoint = Vector3.down * 0.5f * height;
				break;   
			}	
		}
			
		this.title.transform.localPosition = actualPoint;
		if(titleSize == -1)
		{
			actualPoint += step;
		}
		else
		{
			actualPoint += Vector3.down * titleSize;
		}

		// Place elements under it
		for (int i = 0; i < elements.Count; ++i)
		{
			elements[i].transform.localPosition = actualPoint;
			actualPoint += step;
		}
	}

	void UpdateAnims()
	{
		// Clearing first keeps repeated UpdateLayout calls from stacking duplicate actions. The
		// list's own show and hide carry the title, while each element gets its fade and movement
		// set on itself.
		m_show.Clear();
		m_hide.Clear();

		// Title
		title.GenerateFadeMovementShow(
			0.2f, 0.2f, 
			Ease.InQuad, Ease.InQuad, 
			Vector3.left * 0.08f, Vector3.right * 0.08f);
		
		m_show.Add(title.Show());
		m_hide.Add(title.Hide());
		
		// Elements
		for (int i = 0; i < elements.Count; ++i)
		{
			elements[i].GenerateFadeMovementShow(
				0.2f, 0.2f, 
				Ease.InQuad, Ease.InQuad, 
				Vector3.up * 0.08f, Vector3.down * 0.08f);
		}
	}

	public TextObject CreateText(string name)
	{
		return CreateText (name, name, defaultFont);
	}

	public TextObject CreateText(string name, FontType font)
	{
		return CreateText (name, name, font);
	}

	/// <summary>
	/// The text shows the name. Middle-left anchoring makes the local position the left edge of
	/// each line, and the 0.08 scale together with font size 32 sets the text size.
	/// </summary>
	public TextObject CreateText(string name, string key, FontType font)
    {
        TextObject to = TextObject.GenerateObject(font);
		to.name = name;
		to.text = name;
		to.textMesh.fontSize = 32;
		to.textMesh.alignment = TextAlignment.Center;
		to.textMesh.anchor = TextAnchor.MiddleLeft;
		to.SetOpaqueColor (defaultTextColor);
		to.transform.parent = this.transform;
		to.transform.localScale = Vector3.one * 0.08f;
		to.transform.localPosition = Vector3.zero;
		to.transform.localRotation = Quaternion.identity;
		return to;
    }
}
