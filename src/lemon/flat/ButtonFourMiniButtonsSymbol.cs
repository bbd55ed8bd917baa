/*
 * Draws four small circles around a centre, one per Direction, with one filled and slightly larger
 * to mark the highlighted button. GenerateGameObject creates the circles as children. Init then
 * shapes and positions each circle, scales it to zero, and queues its staggered scale-in and
 * scale-out on the inherited show and hide lists.
 */
using System;
using UnityEngine;

namespace lemon.flat
{
    public class ButtonFourMiniButtonsSymbol: LemonObject
    {
        public Circle[] m_circles;
        public float showTime = 0.2f;
        public float hideTime = 0.2f;

        public float circlesSize = 0.26f;
        public float circlesThickness = 0.03f;
        public float hilightedCircleScaleFactor = 1.14f;


        public static ButtonFourMiniButtonsSymbol GenerateGameObject()
        {
            GameObject newGameObject = new GameObject();
            newGameObject.name = "Button Four Mini Buttons Symmbol";
            UnityEngine.Object.Destroy(newGameObject.GetComponent<Collider>());
            ButtonFourMiniButtonsSymbol buttonDirectionIndicator = newGameObject.AddComponent<ButtonFourMiniButtonsSymbol>();
            Transform parent = newGameObject.transform;

            buttonDirectionIndicator.m_circles = new Circle[4];

            for (int i = 0; i < 4; i++){   
                buttonDirectionIndicator.m_circles[i] = Circle.GenerateGameObject();
                buttonDirectionIndicator.m_circles[i].transform.parent = parent;
            }
            return buttonDirectionIndicator;
        }

        public void Init(Direction hilightedButton)
        {
            // Offsetting the loop index by highlighted+1 makes the highlighted direction come
            // last. Example: highlighted 1 gives correctionFix 2 and the order 2, 3, 0, 1.
            int correctionFix = ((int)hilightedButton) + 1;

            float firstShowDelay = 0.0f;
            float firstHideDelay = 0.0f;
            float delayStep = 0.04f;
            float hideDelayStep = delayStep;
            float extraDelayStepForBetweenX = 0.06f;
            for (int i = 0; i < 4; i++)
            {
                Direction dir = (Direction)((i + correctionFix) % 4);
                Circle c = m_circles[(int)dir];
                c.name = "minicircle";
                c.numSegments = 16;
                if(hilightedButton == dir){
                    // Filled disc with radius 0.26 × 1.14 ≈ 0.296; the other circles are rings
                    // spanning radii 0.23 to 0.26.
                    c.outRadius = circlesSize * hilightedCircleScaleFactor;
                    c.inRadius = 0;
                    c.GenerateScaleShowAction(0.4f, 0.4f, Ease.OutBackSuperLight, Ease.InBackSuperLight, Vector3.one);
                }else{
                    c.outRadius = circlesSize;
                    c.inRadius = circlesSize - circlesThickness;
                    c.GenerateScaleShowAction(0.2f, 0.2f, Ease.OutBackSuperLight, Ease.InBackSuperLight, Vector3.one);
                }
                
                c.Init();
                c.transform.localScale = Vector3.zero;
                // Sets the world position, half a unit from the origin in the circle's direction.
                c.transform.position = Utils.DirectionToVector3(dir) * 0.5f;
                m_show.AddWithDelay(c.Show(), firstShowDelay);
                m_hide.AddWithDelay(c.Hide(), firstHideDelay);
                firstShowDelay += delayStep;
                firstHideDelay += hideDelayStep;
                // Adds an extra pause before the last, highlighted circle. Show delays run 0,
                // 0.04, 0.08 and 0.18 s, while hide delays stay 0, 0.04, 0.08 and 0.12 s.
                if(i == 2)
                {
                    firstShowDelay += extraDelayStepForBetweenX;
                }
            }
        }

        public override void SetColor(Color color)
        {
            for(int i = 0; i < 4; i ++)
            {
                m_circles[i].color = color;
            }
            base.SetColor(color);
        }


    }
}
