/*
 * Builds four rounded-quad wall shapes that mirror the four walls of a flatHeroes.ScenarioArea,
 * parented under one object. Awake creates the shapes and their contours while AddComponent runs.
 * The factories then store the area and either lay the walls out as a square from a size (SetSize)
 * or copy each live wall's transform (Snapshot); both also record a per-wall color index. Every
 * frame, Update pushes the four quads into the shared generated-geometry mesh. When geometry
 * shaders are available, the Shape renderers are switched off so that only the mesh path draws the
 * walls.
 */
using UnityEngine;
using System;

using lemon;
using lemon.flat;
using lemon.graphic;

public class ScenarioReplica : LemonObject {
    /// <summary>
    /// Set by SetSize, or by Snapshot from the area's width; it sizes the square layout in SetSize.
    /// </summary>
    private float m_size;
    private float m_wallThickness = 0.1f;
    /// <summary>
    /// One contour per wall, shared with the matching Shape; Update reads their width and height to
    /// size the mesh quads.
    /// </summary>
    private QuadRoundedCornersContour[] m_quadrilaterals;
    private Shape[] m_walls;
    /// <summary>
    /// Per-wall color index handed to the mesh in Update: 5 when the area reports a previous danger
    /// status for that wall, otherwise the wall's colorType cast to int.
    /// </summary>
    private int[] m_colorIndices;
    private const int m_numSides = 4;

    private flatHeroes.ScenarioArea m_scenarioArea;


    /// <summary>
    /// The area is stored before SetSize because SetSize reads wall colors and danger status from
    /// it.
    /// </summary>
    public static ScenarioReplica GenerateObject( float size, flatHeroes.ScenarioArea scenarioArea ) {
        GameObject go = new GameObject( "scenario replica" );
        ScenarioReplica tmp = go.AddComponent<ScenarioReplica>();

        tmp.m_scenarioArea = scenarioArea;

        tmp.SetSize( size );

        return tmp;
    }

    /// <summary>
    /// Same as the other factory, but takes positions, rotations and sizes from the area's existing
    /// walls through Snapshot instead of computing a square.
    /// </summary>
    public static ScenarioReplica GenerateObject(  flatHeroes.ScenarioArea scenarioArea ) {
        GameObject go = new GameObject( "scenario replica" );
        ScenarioReplica tmp = go.AddComponent<ScenarioReplica>();

        tmp.m_scenarioArea = scenarioArea;

        tmp.Snapshot();

        return tmp;
    }

    protected override void Awake() {
        base.Awake();

        // All arrays share the length m_numSides, and every loop runs over m_walls.Length, so
        // indices line up across the three arrays.
        m_walls = new Shape[m_numSides];
        m_quadrilaterals = new QuadRoundedCornersContour[m_numSides];
        m_colorIndices = new int[m_numSides];

        var area = m_scenarioArea;

        for ( int i = 0; i < m_walls.Length; i++ ) {
            // Starts as a unit quad with only the top-left corner rounded, drawn with 6 segments
            // per corner.
            QuadRoundedCornersContour quad = new QuadRoundedCornersContour();
            quad.width = 1f;
            quad.height = 1f;
            quad.cornerRadius = 0;
            quad.cornerTopLeftRadius = flatHeroes.StyleManager.scenarioRoundness;
            quad.numSegmentsPerCorner = 6;
        
            m_quadrilaterals[i] = quad;
            Shape shape = Shape.GenerateGameObject();
            shape.SetOutContour( quad );
            // Transparent shader, so that a material color alpha below 1 has a visible effect.
            shape.GetComponent<Renderer>().material.shader = Shader.Find( "Transparent/Diffuse" );

            m_walls[i] = shape;
            m_walls[i].transform.parent = transform;
        }
    }

    public void SetSize( float size ) {
        var area = m_scenarioArea;

        m_size = size;
        for ( int i = 0; i < m_walls.Length; i++ ) {
            // Resets rotation before applying i*90+180 degrees about Z, so walls 0 to 3 end at
            // 180, 270, 360 and 450 degrees; scale is (size, thickness, 2) before rotation.
            m_walls[i].transform.position = flatHeroes.ScenarioArea.CalculateWallPos( i, m_size, m_size, m_wallThickness );
            m_walls[i].transform.rotation = Quaternion.identity;
            m_walls[i].transform.localScale = new Vector3( m_size, m_wallThickness, 2f );
            m_walls[i].transform.Rotate( 0, 0, i * 90 + 180 );

            // Adds a rounded bottom-right corner to the contour, on top of the top-left one set in
            // Awake.
            m_quadrilaterals[i].cornerDownRightRadius = flatHeroes.StyleManager.scenarioRoundness;
            m_walls[i].color = area.GetWall( i ).color;

            // A danger status overrides the wall's own color type with index 5.
            m_colorIndices[i] = (area.GetPreviusDangerWallStatus(i)) ?
                (5) : ((int)area.GetWall( i ).colorType);
            
            if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
                m_walls[i].GetComponent<Renderer>().enabled = false;
            }

        }
    }

    void Update() {
        int numSides = m_walls.Length;
        float a = 0.6f;

        GeometryMeshData mesh = GeneratedGeometriesManager.Get().GetMeshData( GeneratedGeometryObject.Type.GenericQuadRoundedSquares );
        // Mesh corner radius is a fixed fraction of the style roundness; for example, a roundness
        // of 1 gives 0.22.
        float roundCorner = flatHeroes.StyleManager.scenarioRoundness * 0.22f;
        // Each wall gets one rounded corner in a different argument slot. Walls 1 and 3 pass
        // height before width, which matches their quarter-turn relative to walls 0 and 2. Alpha
        // is fixed at 0.6.
        mesh.AddQuadRoundedCorners( m_walls[0].transform.position,
                                    m_quadrilaterals[0].width,
                                    m_quadrilaterals[0].height,
                                    0,
                                    0,
                                    0,
                                    roundCorner,
                                    a,
                                    m_colorIndices[0] );
        
        mesh.AddQuadRoundedCorners( m_walls[1].transform.position,
                                    m_quadrilaterals[1].height,
                                    m_quadrilaterals[1].width,
                                    0,
                                    roundCorner,
                                    0,
                                    0,
                                    a,
                                    m_colorIndices[1] );
        mesh.AddQuadRoundedCorners( m_walls[2].transform.position,
                                    m_quadrilaterals[2].width,
                                    m_quadrilaterals[2].height,
                                    roundCorner,
                                    0,
                                    0,
                                    0,
                                    a,
                                    m_colorIndices[2] );
        mesh.AddQuadRoundedCorners( m_walls[3].transform.position,
                                    m_quadrilaterals[3].height,
                                    m_quadrilaterals[3].width,
                                    0,
                                    0,
                                    roundCorner,
                                    0,
                                    a,
                                    m_colorIndices[3] );
    }


    public void SetBaseIndex( int baseIndex ) {
        var area = m_scenarioArea;

        for ( int i = 0; i < m_walls.Length; i++ ) {
            // Rotates which area wall colors which replica wall; for example, with baseIndex 3,
            // replica wall 2 takes area wall (2+3)%4 = 1.
            m_walls[i].GetComponent<Renderer>().material.color = area.GetWall( ( i + baseIndex ) % m_numSides ).color;
        }
    }

    public void Snapshot() {
        var area = m_scenarioArea;

        m_size = area.GetWidth();
        for ( int i = 0; i < m_walls.Length; i++ ) {
            flatHeroes.Wall wall = area.GetWall( i );
            // Copies the live wall transform, then moves its scale into the contour width and
            // height and resets the scale to one, so the contour geometry carries the size;
            // UpdateVertices rebuilds the mesh from it.
            m_walls[i].transform.Copy( wall.transform );
            m_quadrilaterals[i].width = m_walls[i].transform.localScale.x;
            m_quadrilaterals[i].height = m_walls[i].transform.localScale.y;
            m_walls[i].transform.localScale = Vector3.one;
            m_walls[i].UpdateVertices();
            // Material takes the wall's RGB at full opacity, while the Shape color keeps the
            // wall's own alpha.
            m_walls[i].GetComponent<Renderer>().material.color = new Color( wall.color.r, wall.color.g, wall.color.b, 1 );
            m_walls[i].color = area.GetWall( i ).color;

            m_colorIndices[i] = (area.GetPreviusDangerWallStatus(i)) ?
                (5) : ((int)area.GetWall( i ).colorType);
            
            if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
                m_walls[i].GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public lemon.Action GenerateSnapshotAction() {
        // Wraps Snapshot as an action, so the copy happens when the action runs inside a sequence,
        // not when the action is created.
        return new DelegateAction( Snapshot );
    }

    public GameObject GetWall( int index ) {
        return m_walls[index].gameObject;
    }

    public override void ActivateRenderer( bool active ) {
        base.ActivateRenderer( active );

        for ( int i = 0; i < m_walls.Length; i++ ) {
            m_walls[i].GetComponent<Renderer>().enabled = active;
        }
    }
}
