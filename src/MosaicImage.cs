/*
 * Fills a rows-by-columns grid with small shapes, each tinted with one of the first four palette
 * player colours, and can add two crossed thin bars under every shape. Start walks the grid once.
 * It draws shape kinds and colours from two lists that are reshuffled whenever they run out, and
 * GenerateObject builds the chosen shape. Every renderer created along the way goes into one list.
 * Update uses that list to push inspector changes of alpha or colour onto all of them, but only in
 * frames where those values differ from the cached ones.
 */
using lemon;
using lemon.flat;
using UnityEngine;
using flatHeroes;
using System.Collections.Generic;

public class MosaicImage : MonoBehaviour {

    public GameObject[] prefabsList;

    /// <summary>
    /// Cell pitch: a cell sits at x = column * spaceBetweenElements and y = row * spaceBetweenRows,
    /// before the centring offset is added.
    /// </summary>
    public float spaceBetweenElements = 0.4f;
    public float spaceBetweenRows = 0.4f;
    public int rows = 15;
    public int columns = 25;
    /// <summary>
    /// When true, each cell also gets two thin rotated bars below its shape, each with its own
    /// renderer in m_renderers.
    /// </summary>
    public bool bones = true;
    /// <summary>
    /// Added to the cell position for both bars, so by default they sit 0.2 below the shape's
    /// centre.
    /// </summary>
    public Vector3 boneOffset = Vector3.down * 0.2f;

    /// <summary>
    /// Target alpha for every collected material; Update compares it with m_previusColorAlpha and
    /// rewrites materials only when it has changed.
    /// </summary>
    public float colorAlpha = 1;
    /// <summary>
    /// The cached values start equal to the field defaults, so only non-default inspector values
    /// are applied on the first Update.
    /// </summary>
    float m_previusColorAlpha = 1;
    /// <summary>
    /// Changing this at runtime replaces the RGB of every collected material with this colour,
    /// discarding the per-cell palette colours; its own alpha is ignored in favour of colorAlpha.
    /// </summary>
    public Color colorOverride = Color.white;
    Color m_previusColor = Color.white; 

    /// <summary>
    /// Shape kinds 0 to 4 in drawing order; consumed by index and reshuffled when exhausted.
    /// </summary>
    List<int> m_objectsToShow;
    /// <summary>
    /// The first four palette player colours, consumed and reshuffled like m_objectsToShow but on
    /// their own cycle of four, so the pairing of shape and colour shifts from cell to cell.
    /// </summary>
    List<Color> m_objectsColors;

    /// <summary>
    /// Every renderer this component creates, in creation order; it must exist before
    /// GenerateObject runs, because each case of that method appends to it.
    /// </summary>
    List<Renderer> m_renderers;

    void Start() {
        // The first five cells use kinds 0 to 4 in order, because index starts at 0 and no shuffle
        // happens until the list is used up.
        m_objectsToShow = new List<int>();
        for(int i = 0; i < 5; ++i) {
            m_objectsToShow.Add(i);
        }

        m_objectsColors = new List<Color>();
        for(int i=0;i<4;++i) {
            m_objectsColors.Add(StyleManager.currentPalette.players[i]);
        }

        // 512 is only the starting capacity; the list grows past it, e.g. 375 cells with bones
        // produce 1125 renderers.
        m_renderers = new List<Renderer>(512);

        int index = 0;
        int colorIndex = 0;
        int lastIndex = -1;
        Color lastColor = Color.black;

        // rows and columns use integer division before scaling, so with rows = 15 the offset is 7
        // * -0.4 = -2.8, not -3.0. Columns pair with the x spacing and rows with the y spacing,
        // matching the loop below.
        Vector3 centerOffset = new Vector3(columns/2 * -spaceBetweenElements, rows/2 * -spaceBetweenRows, 0);

        for(int r=0; r<rows; ++r) {
            for(int c=0; c<columns; ++c) {
                // Once all five kinds are used, each slot is swapped with a random slot. If the
                // new first kind equals the last one placed, it trades places with the final kind,
                // so the same kind is not placed in two consecutive cells across a reshuffle.
                if(index >= m_objectsToShow.Count) {
                    for(int i=0;i<m_objectsToShow.Count;++i) {
                        int otherIndex = Random.Range(0, m_objectsToShow.Count);
                        int temp = m_objectsToShow[i];
                        m_objectsToShow[i] = m_objectsToShow[otherIndex];
                        m_objectsToShow[otherIndex] = temp;
                    }

                    if(lastIndex == m_objectsToShow[0]) {
                        m_objectsToShow[0] = m_objectsToShow[m_objectsToShow.Count-1];
                        m_objectsToShow[m_objectsToShow.Count-1] = lastIndex;
                    }

                    index = 0;
                }

                // Colours follow the same refill rule with four entries; the check compares Color
                // values, so identical palette entries could still land in consecutive cells.
                if(colorIndex >= m_objectsColors.Count) {
                    for(int i=0;i<m_objectsColors.Count;++i) {
                        int otherIndex = Random.Range(0, m_objectsColors.Count);
                        Color color = m_objectsColors[i];
                        m_objectsColors[i] = m_objectsColors[otherIndex];
                        m_objectsColors[otherIndex] = color;
                    }

                    if(lastColor == m_objectsColors[0]) {
                        m_objectsColors[0] = m_objectsColors[m_objectsColors.Count-1];
                        m_objectsColors[m_objectsColors.Count-1] = lastColor;
                    }

                    colorIndex = 0;
                }

                // With defaults, column 0 sits at x = 12 * -0.4 = -4.8 and column 24 at 4.8, while
                // rows span -2.8 to 2.8, so the grid is centred on the origin.
                Vector3 position = new Vector3(c * spaceBetweenElements, r * spaceBetweenRows, 0) + centerOffset;
                // Post-increment consumes the current entry; the values stay in lastIndex and
                // lastColor for the next reshuffle check.
                lastIndex = m_objectsToShow[index++];
                lastColor = m_objectsColors[colorIndex++];

                LemonObject lo = GenerateObject(lastIndex);
                lo.transform.localPosition = position;
                lo.transform.localScale = Vector3.one * 0.3f;
                // This overrides the enemy colour GenerateObject assigned, so cells show palette
                // player colours.
                lo.color = lastColor;

                if(bones) {
                    // The two bars share size and corner radius and are rotated +28 and -28
                    // degrees about z at the same position, forming an X under the shape.
                    QuadRoundedCornersContour contour = new QuadRoundedCornersContour();
                    contour.cornerRadius = 0.014f;
                    contour.width = 0.34f;
                    contour.height = 0.04f;

                    QuadRoundedCornersContour contour2 = new QuadRoundedCornersContour();
                    contour2.cornerRadius = 0.014f;
                    contour2.width = contour.width;
                    contour2.height = contour.height;

                    Shape shape = Shape.GenerateGameObject();
                    shape.SetOutContour(contour);
                    shape.transform.Rotate(Vector3.forward * 28);
                    shape.transform.localPosition = position + boneOffset;
                    Renderer renderer = shape.GetComponent<Renderer>();
                    // Bars get the same transparent shader as the shapes, and their renderers are
                    // registered so Update's alpha and colour changes reach them too.
                    renderer.material.shader = ShaderUtils.transparentDiffuse;
                    m_renderers.Add(renderer);
                    shape.color = lastColor;

                    Shape shape2 = Shape.GenerateGameObject();
                    shape2.SetOutContour(contour2);
                    shape2.transform.Rotate(Vector3.back * 28);
                    shape2.transform.localPosition = position + boneOffset;
                    Renderer renderer2 = shape2.GetComponent<Renderer>();
                    renderer2.material.shader = ShaderUtils.transparentDiffuse;
                    m_renderers.Add(renderer2);
                    shape2.color = lastColor;
                }
            }
        }
    }

    /// <summary>
    /// Builds one shape for kind 0 to 4, tinted with the palette enemy colour, switches its
    /// material to the transparent shader and records the renderer in m_renderers; Start passes
    /// only values from m_objectsToShow, so it never reaches the null default.
    /// </summary>
    private LemonObject GenerateObject(int index) {
        Color enemyColor = StyleManager.currentPalette.enemy;

        switch(index) {
            case 0: 
                // Kind 0: a solid disc of radius 0.5 from 32 segments.
                Circle fullCircle = GameObject.Instantiate<Circle>(GamePrefabs.Get().circlePrefab);
                fullCircle.outRadius = 0.5f;
                fullCircle.inRadius = 0;
                fullCircle.numSegments = 32;
                fullCircle.Init();
                fullCircle.color = enemyColor;
                Renderer renderer = fullCircle.GetComponent<Renderer>();
                renderer.material.shader = ShaderUtils.transparentDiffuse;
                m_renderers.Add(renderer);
                return fullCircle;
            case 1:
                // Kind 1: the same disc with a 0.2 inner radius, giving a ring.
                Circle ringCircle = GameObject.Instantiate<Circle>(GamePrefabs.Get().circlePrefab);
                ringCircle.outRadius = 0.5f;
                ringCircle.inRadius = 0.2f;
                ringCircle.numSegments = 32;
                ringCircle.Init();
                ringCircle.color = enemyColor;
                renderer = ringCircle.GetComponent<Renderer>();
                renderer.material.shader = ShaderUtils.transparentDiffuse;
                m_renderers.Add(renderer);
                return ringCircle;
            case 2:
                // Kind 2: six segments with no inner radius give a hexagon.
                Circle triangle = GameObject.Instantiate<Circle>(GamePrefabs.Get().circlePrefab);
                triangle.outRadius = 0.5f;
                triangle.inRadius = 0;
                triangle.numSegments = 6;
                triangle.Init();
                triangle.color = enemyColor;
                renderer = triangle.GetComponent<Renderer>();
                renderer.material.shader = ShaderUtils.transparentDiffuse;
                m_renderers.Add(renderer);
                return triangle;
            case 3:
                // Kind 3: a 0.7 square with small rounded corners, turned 45 degrees into a
                // diamond.
                QuadRoundedCornersContour flatQuadContourDiamond = new QuadRoundedCornersContour();
                flatQuadContourDiamond.cornerRadius = 0.04f;
                flatQuadContourDiamond.width = 0.7f;
                flatQuadContourDiamond.height = 0.7f;
                flatQuadContourDiamond.transform.Rotate(Vector3.back * 45);

                Shape diamond = Shape.GenerateGameObject();
                diamond.SetOutContour(flatQuadContourDiamond);
                diamond.color = enemyColor;
                renderer = diamond.GetComponent<Renderer>();
                renderer.material.shader = ShaderUtils.transparentDiffuse;
                m_renderers.Add(renderer);

                return diamond;
            case 4:
                // Kind 4: a 1.04 by 0.6 rounded rectangle whose two lower corners use radius 0.52
                // instead of 0.08, raised by 0.12.
                QuadRoundedCornersContour flatQuadContourHead = new QuadRoundedCornersContour();
                flatQuadContourHead.cornerRadius = 0.08f;
                flatQuadContourHead.cornerDownLeftRadius = 0.52f;
                flatQuadContourHead.cornerDownRightRadius = 0.52f;
                flatQuadContourHead.width = 1.04f;
                flatQuadContourHead.height = 0.6f;
                flatQuadContourHead.transform.localPosition = Vector3.up * 0.12f;

                Shape head = Shape.GenerateGameObject();
                head.SetOutContour(flatQuadContourHead);
                head.color = enemyColor;
                renderer = head.GetComponent<Renderer>();
                renderer.material.shader = ShaderUtils.transparentDiffuse;
                m_renderers.Add(renderer);

                return head;
            default: 
                return null;
        }
    }

    void Update() {
        // Each material keeps its current RGB and only its alpha is replaced; m_previusColorAlpha
        // is updated afterwards, so this runs once per change.
        if(colorAlpha != m_previusColorAlpha) {
            for(int i=0;i<m_renderers.Count;++i) {
                Renderer r = m_renderers[i];
                Color color = r.material.color;
                color = new Color(color.r, color.g, color.b, colorAlpha);
                r.material.color = color;
            }

            m_previusColorAlpha = colorAlpha;
        }

        // Runs after the alpha pass in the same frame, so if both changed the materials end up
        // with colorOverride's RGB and colorAlpha.
        if(colorOverride != m_previusColor) {
            for(int i=0;i<m_renderers.Count;++i) {
                Renderer r = m_renderers[i];
                Color color = colorOverride;
                color = new Color(color.r, color.g, color.b, colorAlpha);
                r.material.color = color;
            }

            m_previusColor = colorOverride;
        }
    }
}
