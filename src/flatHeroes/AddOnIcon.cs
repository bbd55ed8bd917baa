/*
 * Builds a hidden icon from one 32-segment circle and adds its show and hide animation steps to
 * the base object's m_show and m_hide lists. GenerateObject creates the game object and runs Init.
 * Setting iconSize afterwards re-runs the circle's expand setup.
 */
using lemon.graphic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
    public class AddOnIcon : LemonObject
    {
        float m_iconSize = 1f;

        public Circle m_circle;
       
        public static AddOnIcon GenerateObject(string letter)
        {
            GameObject obj = new GameObject("AddOnIcon");
            AddOnIcon addOnIcon = obj.AddComponent<AddOnIcon>();
            // Init ends by deactivating the object, so the returned icon starts hidden.
            addOnIcon.Init();

            return addOnIcon;
        }


        public virtual void Init()
        {
            name = "Add On Icon";

            m_circle = Instantiate(Resources.Load("circle", typeof(Circle)), Vector3.right * 1000f, Quaternion.identity) as Circle;
            m_circle.numSegments = 32;
            m_circle.Init();
            m_circle.transform.position = Vector3.zero;
            m_circle.transform.parent = transform;

            m_show.Add(new Circle.SetOutRadious(m_circle, 0f));
            m_show.Add(new SetScaleAction(m_circle.transform, Vector3.one));
            m_show.Add(m_circle.Expand());
            // UpdateExpand reads m_circle, so it and the iconSize setter work only after Init has
            // created the circle.
            UpdateExpand();
            
            m_hide.Add(new ScaleInterpolation(m_circle.transform, Vector3.zero, 0.3f, Ease.InBack));

            ChangeColorPaletteAction.Get().AddRendererShader(m_circle.GetComponent<Renderer>(), Palette.ColorType.Special);

            gameObject.SetActive(false);
        }


        public float iconSize
        {
            get { return m_iconSize; }
            set
            {
                m_iconSize = value;
                UpdateExpand();
            }
        }


        private void UpdateExpand()
        {
            // Worked: iconSize 1 gives half 0.5, so the third and fourth Expand arguments are 0.46
            // and 0.5.
            float half = m_iconSize * 0.5f;
            m_circle.Expand(0f, 0f, half * 0.92f, half, 0.8f, 0.8f, 0.06f, Ease.OutBack);
        }


        public override void SetColor(Color color)
        {
            // Writes the color straight into the renderer's material, not through the palette
            // action registered in Init.
            m_circle.GetComponent<Renderer>().material.color = color;
        }

    }
}
