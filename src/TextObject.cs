/*
 * Builds world-space text labels and gives each one a fade-and-rise show animation. GenerateObject
 * either takes a prebuilt Open Sans Light object from the prefab factory or assembles a TextMesh
 * from scratch. The from-scratch path loads a font from Resources and hands the mesh to Init,
 * which sets up the show actions. The static forceFont, when not None, replaces the requested font
 * for every later from-scratch build. After creation, text and colour go straight to the wrapped
 * TextMesh.
 */
using UnityEngine;


/// <summary>
/// Text object script
/// </summary>
public class TextObject : lemon.LemonObject {

    //main text mesh
    public TextMesh c_textMesh;
    //type
    public FontType font;

    /// <summary>
    /// Create a new text object
    /// </summary>
    /// <param name="font">Font to create the object.</param>
    public static TextObject GenerateObject(FontType font = FontType.CorbertRegular)
    {
        // Open Sans Light returns early, so forceFont never applies to it and none of the setup
        // below runs for it.
        if(font == FontType.OpenSansLight)
        {
            return flatHeroes.GamePrefabs.Get().GenerateTextMeshOpenSansLightTextObject();
        }


        GameObject go = new GameObject();
        Destroy(go.GetComponent<Collider>());

        TextMesh tm = go.AddComponent<TextMesh>();
        // The mesh is laid out at size 80 and then shrunk by 0.02 on every axis, so change both
        // together to keep the on-screen size.
        tm.fontSize = 80;
        tm.transform.localScale = Vector3.one * 0.02f;
        tm.transform.localPosition = Vector3.zero;

        TextObject textObject = go.AddComponent<TextObject>();
        textObject.Init(tm);
        // The field records the requested font even when forceFont changes which font is actually
        // loaded below.
        textObject.font = font;
        Font f = null;

        //forced
        if (forceFont != FontType.None)
            font = forceFont;

        // Each case maps a font value to its Resources path; a value with no case leaves f null.
        switch (font)
        {
            case FontType.OpenSansRegular:
                f = Resources.Load("fonts/OpenSans/OpenSans-Regular", typeof(Font)) as Font;
                break;

            case FontType.OpenSansLight:
                f = Resources.Load("fonts/OpenSans/OpenSans-Light", typeof(Font)) as Font;
                break;
            case FontType.CorbertRegular:
                f = Resources.Load("fonts/Corbert-Regular_new", typeof(Font)) as Font;
                break;
            case FontType.CorbertMedium:
                f = Resources.Load("fonts/Corbert/Corbert_Medium", typeof(Font)) as Font;
                break;
            case FontType.ProximaNova:
                f = Resources.Load("fonts/ProximaNova-Regular", typeof(Font)) as Font;
                break;

            case FontType.ProximaNovaLight:
                f = Resources.Load("fonts/ProximaNova-Light", typeof(Font)) as Font;
                break;
            case FontType.NunitoLight:
                f = Resources.Load("fonts/NunitoSans/NunitoSans-Light", typeof(Font)) as Font;
                break;
            case FontType.ComicSans:
                f = Resources.Load("fonts/ComicSans/ComicSans", typeof(Font)) as Font;
                break;
        }

        tm.font = f;
        // A TextMesh draws its glyphs through its font's material, so the renderer gets the
        // material of the loaded font.
        go.GetComponent<Renderer>().material = f.material;



        return textObject;
    }


    /// <summary>
    /// Initialize the Text object
    /// </summary>
    /// <param name="textMesh">Text mesh.</param>
    public void Init(TextMesh textMesh)
    {
        c_textMesh = textMesh;
        // Starting at alpha 0 keeps the text invisible until a show runs.
        c_textMesh.color = new Color(1f, 1f, 1f, 0f);

        // The animated show fades in and moves with a downward offset of 0.08, eased with InQuad;
        // the immediate show just sets alpha to 1.
        GenerateFadeMovementShow(0.2f, 0.2f , lemon.Ease.InQuad, lemon.Ease.InQuad, Vector3.down * 0.08f);
        m_showImmediate.Add(new SetColorAlphaObjectAction(this, 1f));
    }

    /// <summary>
    /// Gets the text mesh c.
    /// </summary>
    /// <value>The c text mesh.</value>
    public TextMesh textMesh{
        get{
            return c_textMesh;
        }
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public string text{

        get{
            return c_textMesh.text;
        }
        set{
            c_textMesh.text = value;
        }

    }

    public override void SetColor(Color color)
    {        
        base.SetColor(color);
        // The alpha of the given colour is applied as well, replacing whatever a show or hide
        // left.
        c_textMesh.color = color;
    }
    
    /// <summary>
    /// Static, so it affects every TextObject built from scratch after it is set, but not ones
    /// already made.
    /// </summary>
    public static FontType forceFont = FontType.None;
}
