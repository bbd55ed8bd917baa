/*
 * Runs a pooled boss hazard bar. A thin preview strip grows first. After a delay the full bar
 * sweeps in, holds, sweeps out and shrinks. Init builds the two child quads, the collider and a
 * prebuilt animation, and Reset parks the quads at near-zero scale. Each DoUpdate call starts the
 * animation from the Off state, and once the animation ends it calls Remove. Remove tells the
 * owner set through SetOwner and returns the bar to its pool. The player is hit only while the
 * bar's color interpolation is running.
 */
using UnityEngine;
using System.Collections.Generic;

using lemon;

namespace flatHeroes
{
/// <summary>
/// Enemy subclass driven by DoUpdate rather than its own state of Unity updates; it can't be killed
/// because Die is empty.
/// </summary>
public class BarsBossBar : Enemy {

    /// <summary>
    /// Off means the animation has not been started since the last Reset; Deployed means it is
    /// playing and the bar waits for it to end.
    /// </summary>
    enum State{Deployed, Off}

    ActionParallelList m_actionAnimation    ;
    LemonObject.ColorObjectInterpolation m_colorInterpolation;

    BarsBoss m_owner;
    /// <summary>
    /// Widths are x scales for the bar and preview quads; times are in seconds and feed
    /// GenerateBarMove and the delays in Init.
    /// </summary>
    float m_width           = 0.15f;
    float m_previewWidth    = 0.05f;
    float m_previewTime     = 0.5f;
    float m_moveInTime      = 0.4f;
    float m_waitTime        = 0.8f;
    float m_moveOutTime     = 0.5f;

    Quadrilateral m_barQuad;
    Quadrilateral m_previewQuad;

    BoxCollider m_myCollider;
    Renderer    m_myRenderer;


    State m_currentState;

    ActionParallelList m_hideEverything;

    public override void Init (){
        
        m_barQuad = Quadrilateral.GenerateGameObject();

        m_barQuad.name = "bar quad";
        m_barQuad.SetShapeSquare(0.5f);
        m_barQuad.transform.SetParentAndReset( transform);

        //Add collider
        m_myCollider = m_barQuad.gameObject.AddComponent<BoxCollider>();
        m_barQuad.gameObject.layer = this.gameObject.layer;
        m_myRenderer = m_barQuad.GetComponent<Renderer>();

        m_previewQuad = Quadrilateral.GenerateGameObject();

        m_previewQuad.name = "preview bar quad";
        m_previewQuad.SetShapeSquare(0.5f);
        m_previewQuad.transform.SetParentAndReset(transform);

        m_overrideDefaultColor = DefaultColor.Special;
        m_defaultColor = DefaultColor.Special;

        // This interpolation also gates collisions, because ProcessCollision only kills while it
        // is active. It starts with the bar at m_previewTime, so the kill window runs from 0.5 s
        // to 1.3 s after deployment.
        m_colorInterpolation = new LemonObject.ColorObjectInterpolation(m_barQuad, Color.red, 0.8f, Ease.OutSin);
        m_colorInterpolation.useCurrentValueAsStart = false;

        //setup animation
        m_actionAnimation = new ActionParallelList();
        // Parallel list: the preview sweep starts at once, while the color change and the full bar
        // sweep both wait m_previewTime. The bar sweep lasts 0.4 + 0.8 + 0.5 = 1.7 s, so the whole
        // animation ends at 2.2 s.
        m_actionAnimation.Add(GenerateBarMove(m_previewQuad.transform, m_previewWidth));
        m_actionAnimation.AddWithDelay(m_colorInterpolation, m_previewTime);
        m_actionAnimation.AddWithDelay(GenerateBarMove(m_barQuad.transform, m_width), m_previewTime);

        m_hideEverything = new ActionParallelList();
        {
            // The hide action collapses both quads' y scale to zero over 0.3 s, starting from
            // whatever scale they have when hidden.
            var interpolation     = new ScaleInterpolation(m_barQuad.transform, new Vector3(m_width, 0 ), 0.3f, Ease.Explosion);
            interpolation.useCurrentValueAsStart = true;
            m_hideEverything.Add( interpolation );
            
            var previewInterpolation     = new ScaleInterpolation(m_previewQuad.transform, new Vector3(m_previewWidth, 0 ), 0.3f, Ease.Explosion);
            previewInterpolation.useCurrentValueAsStart = true;
            m_hideEverything.Add( previewInterpolation );
        }
        base.Init();
    }

    /// <summary>
    /// Builds one sweep as a sequence: grow in y from 0 to the scenario width while shifting by
    /// half that, wait m_waitTime, then shrink back to 0 with another half-width shift. Both
    /// offsets are -height/2 and relative, so the quad ends a full height below its start. Reset's
    /// ResetLocal puts it back.
    /// </summary>
    Action GenerateBarMove(Transform targetTransform, float width){
        // The bar length is taken from the scenario's width, so the bar spans the play area along
        // its local y axis.
        float height = ScenarioArea.main.GetWidth();

        var list = new ActionParallelList();

        list.Add( new ScaleInterpolation(targetTransform, new Vector3(width, 0, 1), new Vector3(width, height, 1 ), m_moveInTime, Ease.Explosion));
        var offsetInterpolation = new PositionInterpolationRelative(targetTransform, new Vector3(0, -height*0.5f, 0), m_moveInTime, Ease.Explosion);
        list.Add(offsetInterpolation);

        var moveOut = new ActionParallelList();
        moveOut.Add( new ScaleInterpolation(targetTransform, new Vector3(width, height, 1), new Vector3(width, 0, 1 ), m_moveOutTime, Ease.InSin));
        var offsetInterpolationOut = new PositionInterpolationRelative(targetTransform, new Vector3(0, -height*0.5f, 0), m_moveOutTime, Ease.InSin);
        moveOut.Add(offsetInterpolationOut);

        var complete = new ActionList();
        complete.Add(list);
        complete.Add(new WaitAction(m_waitTime));
        complete.Add(moveOut);
        return complete;
    }

    //--------------------------------------------------------------------------------------------
    public override void Reset(){
        base.Reset();

        // Returning to Off makes the next DoUpdate restart the animation.
        m_currentState = State.Off;

        // The quads exist only after Init, so this block is skipped when Reset runs before them.
        if(m_previewQuad != null){
            
            m_actionAnimation.Stop();

            m_barQuad.transform.ResetLocal();
            // Different small z offsets keep the bar and the preview at separate depths so they
            // don't z-fight.
            m_barQuad.transform.localPosition += Vector3.forward * 0.01f;
            // Scale 0.001 rather than zero keeps the quads effectively invisible until the
            // animation scales them.
            m_barQuad.transform.localScale = Vector3.one * 0.001f;


            m_previewQuad.transform.ResetLocal();
            m_previewQuad.transform.localPosition += Vector3.forward * 0.03f;
            m_previewQuad.transform.localScale = Vector3.one * 0.001f;

            //Update collider
            m_myCollider.size = Vector3.one;
        }
        // The SetColor override then forces the quads to palette colors, whatever value is passed.
        color = StyleManager.currentPalette.special;
    }

    //--------------------------------------------------------------------------------------------    
    protected override Action GetAppearSoundAction(){
        // No appear sound for bars.
        return Action.dummy;
    }

    //--------------------------------------------------------------------------------------------  
	public void SetOwner(BarsBoss owner){
		m_owner = owner;
    }

    //--------------------------------------------------------------------------------------------
    public void DoUpdate(){

        //Scale update
        BasicUpdate();

        // While hiding, the bar neither starts nor removes itself, so the hide animation can
        // finish.
        if(m_hideAction.IsActive())
            return;

        switch(m_currentState){

            case State.Off :
                if(m_actionAnimation != null){
                    // Colors are re-read from the current palette on each deployment, so a palette
                    // change since Init is picked up.
                    m_colorInterpolation.Set(StyleManager.currentPalette.attack, StyleManager.currentPalette.special);
                    m_actionAnimation.Execute();
                    m_currentState = State.Deployed;
                }
                break;

            case State.Deployed :
                // The removal comes from the animation ending, not from a timer.
                if(!m_actionAnimation.isActive)
                    Remove();
                break;

        }

    }

    //--------------------------------------------------------------------------------------------  
	void OnCollisionEnter(Collision collision){
		ProcessCollision(collision);
	}

	//--------------------------------------------------------------------------------------------  
	void OnCollisionStay(Collision collision){
		// Stay is handled as well as Enter, so a player already touching the bar when the kill
		// window opens is still hit.
		ProcessCollision(collision);
	}

    //--------------------------------------------------------------------------------------------
    void ProcessCollision(Collision collision){
        
        if(m_colorInterpolation.isActive && collision.collider.CompareTag(PlayerStats.playerTag)){

            //kill player
            PlayerStats player = collision.collider.GetComponent<PlayerStats> ();
            // Hitting an already dead player is skipped.
            if (!player.IsAlive ())
                return;


            var bounds = m_myRenderer.bounds;

            // The player's offset from the bar is split into across-bar (right) and along-bar (up)
            // parts.
            var vec = player.transform.position - m_barQuad.transform.position;

            float xDot = Vector3.Dot(vec, transform.right);
            float yDot = Vector3.Dot(vec, transform.up);

            // Hit if the player is beyond 90% of the bar's current half length, or within half of
            // (bar width + 0.7 × player scale) across it. Example: with a y scale of 2, any |yDot|
            // above 0.9 counts.
            if(Mathf.Abs(yDot) > m_barQuad.transform.localScale.y * 0.5f * 0.9f || Mathf.Abs(xDot) < (m_width + PlayerStats.defaultScale * 0.7f) * 0.5f)
                player.Hit (PlayerStats.KillCause.Enemy);
        }
    }

    //--------------------------------------------------------------------------------------------
    public override void Die (PlayerStats player, int attackID, DieCause dieCause){
    }

    //--------------------------------------------------------------------------------------------
    protected override Action SetupHideAction(){
        // Hiding uses the shrink list built in Init.
        return m_hideEverything;
    }

    //--------------------------------------------------------------------------------------------
    public override void SetColor(Color color){
        base.SetColor(color);

        if(m_barQuad != null){
            // The bar gets the attack color and the preview gets a mix 80% of the way toward the
            // background, so the preview reads as a faded warning.
            m_barQuad.material.color            = StyleManager.currentPalette.attack;
            m_previewQuad.material.color    = Color.Lerp(StyleManager.currentPalette.attack, StyleManager.currentPalette.background, 0.8f);
        }
    }

    //--------------------------------------------------------------------------------------------
    public override void Remove(){
        // The owner is notified before the base removal and pooling. Without SetOwner, no owner is
        // told.
        if( m_owner != null)
            m_owner.BarFinished(this);
        base.Remove();

        InstancePoolManager<BarsBossBar>.Get().AddInstanceToPool(this);
    }

}//end of class

}//end of namespace
