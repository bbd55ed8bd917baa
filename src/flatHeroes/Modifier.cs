/*
 * Timed gameplay modifiers. The abstract base holds the active flag, the triggering player and the
 * elapsed time. Trigger marks it active, Update runs Step each frame and calls UnTrigger once the
 * elapsed time exceeds totalTime unless the modifier manager is pinned, and UnTrigger or Stop
 * reset it. TriggerAction and UnTriggerAction wrap these calls so they can be queued as actions.
 * One subclass repaints all other players in the colour of one of them, chosen at random, with an
 * animated brush icon; the other only collects the other players.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Specialized;
using flatHeroes;
using lemon;
using lemon.flat;

namespace flatHeroes
{
public abstract class Modifier
{
    public enum AppearProbability
    {
        SuperCommon,
        Common,
        Normal,
        Rare,
        Exotic,
        Never
    }

    /// <summary>
    /// Seconds accumulated while active. totalTime is the limit: 12 by default and 9 in both
    /// subclasses.
    /// </summary>
    public float timeActive        = 0.0f;
    public float totalTime         = 12.0f;
    bool isitinUse          = false;
    protected int     m_minNumPlayers;
    public AppearProbability probability;
    public BitVector32 modesAllowed;
    protected GameObject  m_iconNode = null;

    protected PlayerStats m_player;


    protected Action m_finishActions;
    protected DelayedAction m_finishActionsGood;

    protected Modifier()
    {
    }

    /// <summary>
    /// Subclasses call this first and then override fields such as totalTime and m_minNumPlayers;
    /// it ends with Reset so the modifier starts inactive.
    /// </summary>
    public virtual void Init()
    {
        // Per object
        m_iconNode = new GameObject("Modifier Icon");
        m_iconNode.transform.position = new Vector3(0.0f, 0.0f, 0.2f);
        m_minNumPlayers = 4;

        float finishDelay = 0.0f;
        m_finishActionsGood = new DelayedAction(Action.dummy, finishDelay);

        for (int i = 0; i < 32; i++)
        {
            modesAllowed[i] = false;
        }

        // Start running (force a reset)
        Reset();
    }

    protected void Reset()
    {
        isitinUse = false;
        m_player = null;

        timeActive       = 0.0f;
    }

    public int GetMinNumPlayers()
    {
        return m_minNumPlayers;
    }


    public bool IsActive()
    {
        return isitinUse;
    }

    /// <summary>
    /// Step runs before time is added, and the limit test is strict: with totalTime 9 the modifier
    /// ends on the first frame where the sum passes 9. While the manager's pin is set, it stays
    /// active past the limit.
    /// </summary>
    public void Update()
    {
        if (isitinUse)
        {
            Step();
            timeActive += Time.deltaTime;

            if (timeActive > totalTime)
            {
                if (ModifierManager.Get().pin == false)
                    UnTrigger();
            }
        }
    }

    // Ugly hack to be able to use late update on modifiers that need it
    public void LateUpdate() {
        // Runs LateStep only while active, like Update but without the timer.
        if (isitinUse)
        {
            LateStep();
        }
    }

    public virtual void Step()
    {
    }

    public virtual void LateStep() {
    }

    public virtual Action PickUpAction(PickUp pickup)
    {
        return null;
    }

    /// <summary>
    /// The base ignores pin; a subclass uses it to skip scheduling its exit animation. The start
    /// sound plays only when a player is given.
    /// </summary>
    public virtual void Trigger(PlayerStats player, bool pin)
    {
        if (player != null)
        {
            player.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.StartModifier);
        }

        isitinUse = true;
        m_player = player;
    }

    public virtual void UnTrigger() {
        // The end sound has to play before Reset, which clears m_player.
        if (m_player != null)
        {
            m_player.playerManager.gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.EndModifier);
        }

        Reset();
    }

    /// <summary>
    /// Unlike UnTrigger, this plays no end sound; it also zeroes the delays of both finish actions.
    /// </summary>
    public virtual void Stop() {
        Reset();

        if (m_finishActions != null)
        {
            m_finishActions.SetDelay(0.0f);
        }
        m_finishActionsGood.delayTime = 0.0f;
    }

    public GameObject GetIconNode()
    {
        return m_iconNode;
    }

    public TriggerAction GenerateTriggerAction()
    {
        return new TriggerAction(this);
    }

    public UnTriggerAction GenerateUnTriggerAction()
    {
        return new UnTriggerAction(this);
    }

    /// <summary>
    /// Action form of Trigger that stops after one step; set pin before it runs to pass pin true.
    /// </summary>
    public class TriggerAction : Action
    {
        Modifier m_modifier;
        PlayerStats m_player;
        public bool pin;

        public TriggerAction(Modifier modifier, PlayerStats player) {
            m_modifier  = modifier;
            m_player    = player; }

        public TriggerAction(Modifier modifier)
        {
            m_modifier  = modifier;
            m_player    = PlayerManager.main.GetPlayer(0);
        }

        protected override ActionStatus Step()
        {
            m_modifier.Trigger(m_player, pin);
            return ActionStatus.Stopped;
        }
    }

    public class UnTriggerAction : Action
    {
        Modifier m_modifier;
        public UnTriggerAction(Modifier modifier) { m_modifier = modifier; }
        protected override ActionStatus Step()
        {
            m_modifier.UnTrigger();
            return ActionStatus.Stopped;
        }
    }

    public void OnPaletteChange() {
        Color specialColor        = StyleManager.Get().GetSpecialColor();
        Color backgroundColour    = StyleManager.Get().GetBackgroundColour();
        float backgroundInfoAlpha = StyleManager.Get().GetBackgroundInfoAlpha();

        // Mixes the special colour and the background by the background-info alpha: with alpha
        // 0.25 the result is 25% special and 75% background.
        float overridedBackgroundInfoHalpAlpha = 1.0f - backgroundInfoAlpha;

        SetColor(specialColor * backgroundInfoAlpha + overridedBackgroundInfoHalpAlpha * backgroundColour);
    }

    public abstract void SetColor(Color color);
}

/// <summary>
/// Repaints all other players in one randomly chosen other player's colour for 9 seconds and shows
/// a brush icon that flips in on trigger and out near the end.
/// </summary>
public class ModifierChangeOthersColour : Modifier
{
    private Game                  m_game;
    private List<PlayerStats>     m_otherPlayers;

    private ActionList            m_pickupAction;
    private RotateToColorTwoSidedAction m_firstRotation;
    private RotateToColorTwoSidedAction m_secondRotation;
    private RotateToColorTwoSidedAction m_finalRotation;

    public RotationInterpolation  m_rotateActionStart;
    public DelayedAction          m_rotateActionExit;
    private GameObject            m_brush;
    public float                  startAnimationTime = 0.6f;
    public float                  exitAnimationTime  = 0.6f;

    public override void Init()
    {
        base.Init();

        probability     = AppearProbability.Normal;
        m_otherPlayers  = new List<PlayerStats>();
        m_minNumPlayers = 3;

        m_game          = Game.Get();
        totalTime       = 9.0f;

        // Targets and colours here are placeholders; PickUpAction replaces them with the pickup's
        // mesh and the real colours each time.
        m_firstRotation  = new RotateToColorTwoSidedAction(null, Color.black);
        m_secondRotation = new RotateToColorTwoSidedAction(null, Color.yellow);
        m_finalRotation  = new RotateToColorTwoSidedAction(null, Color.red);
        m_pickupAction   = new ActionList();
        m_pickupAction.Add(m_firstRotation);
        m_pickupAction.Add(m_secondRotation);
        m_pickupAction.Add(m_finalRotation);


        Color specialColor = StyleManager.Get().GetSpecialColor();
        specialColor = new Color(specialColor.r, specialColor.g, specialColor.b, StyleManager.Get().GetBackgroundInfoAlpha());

        GameObject prefabBrush = Resources.Load("brush", typeof(GameObject)) as GameObject;
        m_brush = MonoBehaviour.Instantiate(prefabBrush) as GameObject;
        m_brush.transform.position = new Vector3(0.0f, -0.12f, 0.2f);
        m_brush.transform.Rotate(Vector3.up * 180.0f);
        m_brush.GetComponent<Renderer>().material.color = specialColor;
        m_brush.GetComponent<Renderer>().enabled = false;
        m_brush.transform.parent = m_iconNode.transform;

        m_rotateActionStart = new RotationInterpolation(m_brush.transform, Vector3.zero, startAnimationTime, Ease.OutQuad);
        // Exit turns the brush 180 degrees about y from wherever it is, over exitAnimationTime. It
        // is wrapped in a delayed action so Trigger can schedule it and Stop can clear the delay.
        RotationInterpolation rotation = new RotationInterpolation(m_brush.transform, Vector3.up * 180.0f, exitAnimationTime, Ease.OutQuad);
        rotation.useCurrentValueAsStart = true;
        m_rotateActionExit    = new DelayedAction(rotation, 0.0f);
        m_finishActions       = m_rotateActionExit;

    }

    // Public
    public override void Trigger(PlayerStats player, bool pin)
    {
        base.Trigger(player, pin);

        Game.playerManager.GetOtherPlayers(ref m_otherPlayers, player);

        // The list must hold at least one other player for this index to be valid.
        int randomIndex = UnityEngine.Random.Range(0, m_otherPlayers.Count);
        PlayerStats randomPlayer = m_otherPlayers[randomIndex];

        Color color = randomPlayer.GetColor();
        // All other players, including the one picked, take its colour.
        foreach (PlayerStats playerOthers in m_otherPlayers)
        {
            playerOthers.PointToColor(color);
        }


        m_brush.GetComponent<Renderer>().enabled = true;
        // The brush is reset to 180 degrees about y and the start action turns it back to 0, so it
        // flips into view on each trigger.
        m_brush.transform.rotation = Quaternion.identity;
        m_brush.transform.Rotate(Vector3.up * 180.0f);
        m_rotateActionStart.Execute();

        // The delay makes the exit end with the timer: 9 - 0.6 = 8.4 s. With pin true no exit is
        // scheduled.
        float finishDelay = totalTime - exitAnimationTime;
        if (pin == false) {
            m_rotateActionExit.delayTime =  finishDelay;
            m_finishActions.Execute();
        }
    }

    public override void UnTrigger()
    {
        base.UnTrigger();

        // Each other player goes back to its own palette colour by player index; Stop does the
        // same.
        foreach (PlayerStats otherPlayer in m_otherPlayers)
        {
            otherPlayer.PointToColor( StyleManager.Get().GetPlayerColour(otherPlayer.GetPlayerIndex())  );
        }
    }

    public override void Stop()
    {
        base.Stop();

        foreach (PlayerStats otherPlayer in m_otherPlayers)
        {
            otherPlayer.PointToColor(StyleManager.Get().GetPlayerColour(otherPlayer.GetPlayerIndex()));
        }
    }


    public override Action PickUpAction(PickUp pickup)
    {
        int numPlayers = Game.playerManager.numActivePlayers;
        int colourOwnerIndex = UnityEngine.Random.Range(0, numPlayers);
        // Adding a step of 1 to n-1 to the owner and wrapping gives a receiver that differs from
        // the owner whenever there are two or more players: with 4 players, owner 3 and step 2
        // give (3 + 2) % 4 = 1.
        int colourReceiverIndex = (colourOwnerIndex + UnityEngine.Random.Range(1, numPlayers)) % numPlayers;

        m_firstRotation.Set(pickup.c_twoSidedMeshControl, StyleManager.Get().GetPlayerColour(colourOwnerIndex));
        m_secondRotation.Set(pickup.c_twoSidedMeshControl, StyleManager.Get().GetPlayerColour(colourReceiverIndex));
        m_finalRotation.Set(pickup.c_twoSidedMeshControl, StyleManager.Get().GetSpecialColor());

        // The same list instance is returned on every call, with its three rotations retargeted in
        // place: owner colour, receiver colour, then the special colour.
        return m_pickupAction;
    }

    public override void SetColor(Color color) {
        m_brush.GetComponent<Renderer>().material.color = color;
    }
}

/// <summary>
/// Collects the other players on trigger and otherwise only times out after 9 seconds; it has no
/// icon and ignores colour changes.
/// </summary>
public class ModifierChangeOthersToTranparent : Modifier
{
    private Game m_game;
    private List<PlayerStats> m_otherPlayers;

    public override void Init()
    {
		base.Init();

		m_otherPlayers  = new List<PlayerStats>();
		m_minNumPlayers = 3;
		
		m_game = Game.Get();
		totalTime =  9.0f;
    }
    
    // Public
    public override void Trigger(PlayerStats player, bool pin)
    {
        base.Trigger(player, pin);
    
		Game.playerManager.GetOtherPlayers(ref m_otherPlayers, player);
    }
    
    public override void UnTrigger()
    { 
        base.UnTrigger();
    }

    public override void SetColor(Color color) {
    }
}
}
