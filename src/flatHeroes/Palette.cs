/*
 * Holds one colour scheme: four player colours, special, attack, enemy and background colours, a
 * four-corner background gradient, vignette values and shape-rendering parameters. GetColor reads
 * a colour by ColorType, SameColors compares the main colours, and Copy takes values from another
 * palette. SetShaderValues pushes values into global shader properties whose ids come from
 * StyleManager. OnUse and OnFinishUse are empty hooks that subclasses override to change the
 * camera setup while the palette is active.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
    [System.Serializable]
    public class Palette : PaletteBase
    {
        /// <summary>
        /// Player1 to Player4 must stay first and in this order, because GetColor uses their values
        /// 0 to 3 as indexes into players. Count is not a colour, and GetColor answers it with
        /// cyan.
        /// </summary>
        public enum ColorType
        {
            Player1,
            Player2,
            Player3,
            Player4,
            Special,
            Attack,
            Enemy,
            Background,
            Count
        }


        /// <summary>
        /// A value of FlatHeroesText.Count here means no translation, and GetTranslatedName then
        /// returns the raw name.
        /// </summary>
        LocalizationManager.FlatHeroesText m_translationText;

        public Color[] players;
        public Color special;
        public Color attack;
        public Color enemy;
        public Color background;
        /// <summary>
        /// Holds one flag per player slot, sized 4 in the constructor; Copy carries it over but
        /// SameColors ignores it.
        /// </summary>
        public bool[] bannedPlatformColor;

        /// <summary>
        /// Subclasses with special camera handling set this to false.
        /// </summary>
        public bool couldBeInitialPalette = true;

     

        [Header("Background parameters")]
        public Color backgroundTopLeft = Color.black;
        public Color backgroundTopRight = Color.black;
        public Color backgroundDownLeft = Color.black;
        public Color backgroundDownRight = Color.black;
        public float vignetteWeight = 0.3f;
        public float vignetteIntensity = 0.5f;

        [SerializeField]
        public float roundnessLevel = 1.0f;

        [SerializeField]
        public float extrudeFactor = 0.25f;

        [SerializeField]
        public float perpetuaWeight = 0.07f;

        [SerializeField]
        public float shadowSoftness = 0.8f;

        [SerializeField]
        public float dropShadowBlurSize = 1.64f;


        public Palette(string name, LocalizationManager.FlatHeroesText translationText)
        {
            this.name = name;
            m_translationText = translationText;

            // Both arrays get four entries, matching the four player properties below.
            players = new Color[4];
            bannedPlatformColor = new bool[4];
        }

        public Color player1
        {
            get { return players[0]; }
            set { players[0] = value; }
        }

        public Color player2
        {
            get { return players[1]; }
            set { players[1] = value; }
        }

        public Color player3
        {
            get { return players[2]; }
            set { players[2] = value; }
        }

        public Color player4
        {
            get { return players[3]; }
            set { players[3] = value; }
        }

        public string GetTranslatedName()
        {
            if ( m_translationText == LocalizationManager.FlatHeroesText.Count )
            {
                return name;
            }
            else
            {
                return LocalizationManager.Get().GetTranslatedText(m_translationText).stringText;
            }
            
        }
        

        /// <summary>
        /// For example, ColorType.Player3 has value 2 and returns players[2]. Any value outside the
        /// listed cases, such as Count, falls through to cyan.
        /// </summary>
        public Color GetColor(ColorType colorType)
        {
            switch (colorType)
            {
                case ColorType.Player1:
                case ColorType.Player2:
                case ColorType.Player3:
                case ColorType.Player4:
                        return players[(int)colorType];
                case ColorType.Special:
                    return special;
                case ColorType.Attack:
                    return attack;
                case ColorType.Enemy:
                    return enemy;
                case ColorType.Background:
                    return background;
            }

            return Color.cyan; /* Returning a warning color as default */
        }

        /// <summary>
        /// Compares the first PlayerManager.numPlayers player colours plus the background, special,
        /// attack and enemy colours; the gradient, vignette and shape values are not compared. It
        /// uses &amp;= instead of returning early, so every listed field is checked. It assumes
        /// numPlayers does not exceed the length of either players array.
        /// </summary>
        public bool SameColors(Palette other)
        {
            bool same = true;
            for (int i = 0; i < PlayerManager.numPlayers; ++i)
            {
                same &= (players[i] == other.players[i]);
            }
            same &= background == other.background;
            same &= special == other.special;
            same &= attack == other.attack;
            same &= enemy == other.enemy;

            return same;
        }

        /// <summary>
        /// Copies the player colours and banned flags for the first PlayerManager.numPlayers slots,
        /// with the same index bound as SameColors. It then copies the main colours, gradient
        /// corners, vignette values, roundnessLevel, extrudeFactor and perpetuaWeight.
        /// </summary>
        public void Copy(Palette other)
        {
            for (int i = 0; i < PlayerManager.numPlayers; ++i)
            {
                players[i] = other.players[i];
                bannedPlatformColor[i] = other.bannedPlatformColor[i];
            }

            background = other.background;
            special = other.special;
            attack = other.attack;
            enemy = other.enemy;



            background = other.background;
            backgroundTopLeft = other.backgroundTopLeft;
            backgroundTopRight = other.backgroundTopRight;
            backgroundDownLeft = other.backgroundDownLeft;
            backgroundDownRight = other.backgroundDownRight;
            vignetteWeight = other.vignetteWeight;
            vignetteIntensity = other.vignetteIntensity;
            roundnessLevel = other.roundnessLevel;
            extrudeFactor = other.extrudeFactor;
            perpetuaWeight = other.perpetuaWeight;
            roundnessLevel = other.roundnessLevel;

        }
        /// <summary>
        /// Writes the colours, vignette values and three shape floats as global shader values, so
        /// every shader reading those ids changes together. Attack goes to the danger colour
        /// property, and the drop shadow blur size is stored on StyleManager rather than in a
        /// shader.
        /// </summary>
        public void SetShaderValues()
        {
            var styleManager = StyleManager.Get();

            
            Shader.SetGlobalColor(styleManager.backgroundColorTopLeftPropertyId, backgroundTopLeft);
            Shader.SetGlobalColor(styleManager.backgroundColorTopRightPropertyId, backgroundTopRight);
            Shader.SetGlobalColor(styleManager.backgroundColorDownLeftPropertyId, backgroundDownLeft);
            Shader.SetGlobalColor(styleManager.backgroundColorDownRightPropertyId, backgroundDownRight);
            Shader.SetGlobalFloat(styleManager.backgroundVignetteWeightPropertyId, vignetteWeight);
            Shader.SetGlobalFloat(styleManager.backgroundVignetteIntensityPropertyId, vignetteIntensity);
            Shader.SetGlobalColor(styleManager.player1ColorPropertyId, player1);
            Shader.SetGlobalColor( styleManager.player2ColorPropertyId, player2 );
            Shader.SetGlobalColor( styleManager.player3ColorPropertyId, player3 );
            Shader.SetGlobalColor(styleManager.player4ColorPropertyId, player4);
            Shader.SetGlobalColor( styleManager.specialColorPropertyId, special  );
            Shader.SetGlobalColor(styleManager.dangerColorPropertyId, attack);
            Shader.SetGlobalColor(styleManager.enemyColorPropertyId, enemy);
            Shader.SetGlobalColor(styleManager.backgroundColorPropertyId, background);
            Shader.SetGlobalFloat(styleManager.extrudeFactorPropertyId, extrudeFactor);
            Shader.SetGlobalFloat(styleManager.perpetuaWeightPropertyId, perpetuaWeight);
            Shader.SetGlobalFloat(styleManager.shadowSoftnessPropertyId, shadowSoftness);

            styleManager.currentDropShadowBlurSize = dropShadowBlurSize;
        }

    

        /// <summary>
        /// Hook for subclasses to adjust the given camera, with OnFinishUse as its counterpart for
        /// undoing the change; both base versions do nothing.
        /// </summary>
        public virtual void OnUse(Camera camera)
        {

        }


        public virtual void OnFinishUse(Camera camera)
        {

        }
       
        
    }
}
