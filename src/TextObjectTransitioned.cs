/*
 * Holds two stacked, centred TextObjects so that a text change can slide and crossfade.
 * textMeshMain is the visible text and drives show, hide and show-immediate; textMeshTransition is
 * only switched on while a transition runs. A transition moves the incoming text in while the old
 * text moves out and fades. A second step then switches off the helper, restores the main object
 * and copies the new text into it. GenerateObject calls Init only after both children exist,
 * because Init builds actions that reference them.
 */
using UnityEngine;
using lemon;

public class TextObjectTransitioned : LemonObject {

    public static TextObjectTransitioned GenerateObject(FontType font)
    {
        var go = new GameObject();
        go.name = "TextObject Transitioned";
        Destroy(go.GetComponent<Collider>());

        var tor = go.AddComponent<TextObjectTransitioned>();

        tor.textMeshMain = TextObject.GenerateObject(font);
        tor.textMeshMain.transform.parent = tor.transform;
        tor.textMeshMain.transform.localPosition = Vector3.zero;
        tor.textMeshMain.textMesh.anchor = TextAnchor.MiddleCenter;

        var transitonObject = TextObject.GenerateObject(font);
        tor.textMeshTransition = transitonObject;
        tor.textMeshTransition.transform.parent = tor.transform;
        tor.textMeshTransition.transform.localPosition = Vector3.zero;
        tor.textMeshTransition.textMesh.anchor = TextAnchor.MiddleCenter;

        tor.Init();

        return tor;
    }

    private void Init()
    {
        m_show.Add(textMeshMain.Show());        

        m_showImmediate.Add(textMeshMain.ShowInmediate());
        // Hiding runs the main text's hide, so hide makes the text invisible.
        m_hide.Add(textMeshMain.Hide());

        // The default transition is built once, with an upward offset of 0.08 over 0.2 s; its text
        // setter is kept so GetDefaultTransition can change the text later.
        defaultTextTransition = GenerateTransitionText(string.Empty, Vector3.up * 0.08f, 0.2f, Ease.OutQuad, out setTextActionDefault);
    }

    public Action GenerateTransitionText(string text, Vector3 offset, float time, Ease ease)
    {
        // The setter is discarded, so the text of a transition made here is fixed when it is
        // built.
        TextMeshSetText nothing;
        return GenerateTransitionText(text, offset, time, ease, out nothing);
    }

    private Action defaultTextTransition;
    private TextMeshSetText setTextActionDefault;
    public Action GetDefaultTransition(string text)
    {
        // Every call returns the same action instance, so changing the text here also changes it
        // for any run of that action already in progress.
        setTextActionDefault.text = text;
        return defaultTextTransition;
    }

    public Action GenerateTransitionText(string text, Vector3 offset, float time, Ease ease, out TextMeshSetText setTextAction)
    {
        
        // Stage one runs in parallel: the helper is switched on, given the new text and pushed
        // back by -offset. Both objects then move by +offset while the helper fades from 0 to 1
        // and main fades to 0. With an upward offset of 0.08, the new text rises from -0.08 to 0
        // and the old text from 0 to 0.08.
        setTextAction = new TextMeshSetText(textMeshTransition.textMesh, text);

        var movement1 = new PositionInterpolationRelative(textMeshTransition.transform, offset, time, ease);
        movement1.useLocalValues = true;

        var movement2 = new PositionInterpolationRelative(textMeshMain.transform, offset, time, ease);
        movement2.useLocalValues = true;

        var transAction = new ActionParallelList();
        transAction.name = "text trasnsicion core";

        transAction.Add(new ActivateGameObject(textMeshTransition.gameObject, true));
        transAction.Add(setTextAction);
        transAction.Add(new SetPositionRelativeAction(textMeshTransition.transform, -offset));

        transAction.Add(movement1);
        transAction.Add(new ColorAlphaObjectInterpolation(textMeshTransition, 0, 1f, time, ease));

        transAction.Add(movement2);
        transAction.Add(new ColorAlphaObjectInterpolation(textMeshMain, 0f, time, ease));


        // Stage two swaps the roles: main is put back at Vector3.zero with full alpha and takes
        // the helper's text, and the helper is switched off. Afterwards only main shows the new
        // text, at the spot where the helper ended.
        var simpleFinish = new ActionParallelList();
        simpleFinish.name = "text trasnsicion swap";
        simpleFinish.Add(new ActivateGameObject(textMeshTransition.gameObject, false));
        simpleFinish.Add(new SetPositionAction(textMeshMain.transform, Vector3.zero, true));
        simpleFinish.Add(new SetColorAlphaObjectAction(textMeshMain, 1f));
        simpleFinish.Add(new CopyTextMeshText(textMeshMain.textMesh, textMeshTransition.textMesh));

        // The two stages run in order, so the swap happens only after the slide and fade finish.
        var list = new ActionList();
        list.Add(transAction);
        list.Add(simpleFinish);

        return list;
    }

    public override void SetColor(Color color)
    {
        base.SetColor(color);
        
        // Only RGB is copied; each child keeps its current alpha, so a fade in progress is not
        // reset.
        textMeshMain.color = new Color(color.r, color.g, color.b, textMeshMain.color.a);
        textMeshTransition.color = new Color(color.r, color.g, color.b, textMeshTransition.color.a);
    }

    //Gets

    public TextObject textMeshMain { get; protected set; }
    public TextObject textMeshTransition { get; protected set; }

    public string text{

        get
        {
            return textMeshMain.text;
        }
        set
        {
            // Setting text directly touches only main and does not animate; the helper keeps
            // whatever text it last had.
            textMeshMain.text = value;
        }
    }

    public TextAnchor anchor
    {
        get
        {
            return textMeshMain.textMesh.anchor;
        }
        set
        {
            // Only main's anchor changes; the helper stays MiddleCenter, so a later transition can
            // be aligned differently from the resting text.
            textMeshMain.textMesh.anchor = value;
        }
    }
}
