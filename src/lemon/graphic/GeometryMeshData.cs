/*
 * Collects vertex data for one kind of generated geometry and re-uploads it each frame into a
 * single dynamic Unity Mesh. The constructor uses the geometry type to fix two things: how many
 * vertex streams exist (position plus up to four 2D UV channels) and the mesh topology. Each Add
 * method appends one vertex by spreading its parameters across the position and UV lists,
 * sometimes packing two numbers into one float. UploadMeshData copies the lists into pooled
 * arrays, writes them into the mesh with an identity index buffer, sets fixed bounds and empties
 * the lists for the next frame. Between uploads, each Add call must fill exactly the lists the
 * type allocated, because the upload reads every list at the same indices as the positions.
 */
namespace lemon.graphic {

  using System.Collections.Generic;
  using flat;
  using UnityEngine;


  public class GeometryMeshData
  {
    /// <summary>
    /// arraySize only sets the starting capacity of each list; the lists still grow if a frame adds
    /// more vertices than that.
    /// </summary>
    public GeometryMeshData(GeneratedGeometryObject.Type type , int arraySize){

      cs_type = type;

      mesh    = new Mesh();
      // MarkDynamic tells Unity the mesh buffers will be rewritten often, which fits the per-frame
      // upload.
      mesh.MarkDynamic();

      // Starting as true means the first upload with no vertices clears the mesh.
      m_lastFrameHasGeometry = true;

      // Types are grouped by stream count. 5 means position plus uv0 to uv3, 3 means position plus
      // uv0 and uv1, 2 means position plus uv0, and 1 means position only. Lists not allocated
      // here stay null, so an Add method that writes to them cannot be used with that type.
      switch (cs_type) {
        case GeneratedGeometryObject.Type.GenericQuadRoundedSquares:
        case GeneratedGeometryObject.Type.MiniArrowTrail:
        case GeneratedGeometryObject.Type.MissileTrails:
        case GeneratedGeometryObject.Type.MissileRedTrails:
        case GeneratedGeometryObject.Type.FlockersTrails:
        case GeneratedGeometryObject.Type.EnforcerTrails:
        case GeneratedGeometryObject.Type.MegaMissileTrails:
        case GeneratedGeometryObject.Type.SeekingMinesTrails:
        case GeneratedGeometryObject.Type.PiercingArrowsBody:
        case GeneratedGeometryObject.Type.TracersTrails:
        case GeneratedGeometryObject.Type.MiniMeteorsTrail:
        case GeneratedGeometryObject.Type.GeneralSmallTrails:
        case GeneratedGeometryObject.Type.Trails:
          m_positions = new List<Vector3>(arraySize);
          m_uvs0      = new List<Vector2>(arraySize);
          m_uvs1      = new List<Vector2>(arraySize);
          m_uvs2      = new List<Vector2>(arraySize);
          m_uvs3      = new List<Vector2>(arraySize);
          m_numAttributes = 5;
          break;

        case GeneratedGeometryObject.Type.DiagonalPlatforms:
        case GeneratedGeometryObject.Type.PlayerQuads:
        case GeneratedGeometryObject.Type.StretchersAnticipation:
        case GeneratedGeometryObject.Type.StretchersBody:

        case GeneratedGeometryObject.Type.SplitedTrianglesCustomSpecial:
        case GeneratedGeometryObject.Type.SplitedTrianglesCustomRed:
        case GeneratedGeometryObject.Type.SplitedTrianglesCustomEnemy:

        case GeneratedGeometryObject.Type.Circles64:
          m_positions = new List<Vector3>(arraySize);
          m_uvs0      = new List<Vector2>(arraySize);
          m_uvs1      = new List<Vector2>(arraySize);
          m_numAttributes = 3;
          break;

        case GeneratedGeometryObject.Type.TracersHead:
        case GeneratedGeometryObject.Type.MegaTracersHead:
        case GeneratedGeometryObject.Type.JailsGeometry:
        case GeneratedGeometryObject.Type.JailsRedGeometry:
        case GeneratedGeometryObject.Type.GhostBody:
        case GeneratedGeometryObject.Type.GhostTail:
        case GeneratedGeometryObject.Type.SeekingMinesPulse:

        case GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesSpecial:
        case GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesRed:
        case GeneratedGeometryObject.Type.SplitedTrianglesIsoscelesEnemy:

        case GeneratedGeometryObject.Type.SplitedTrianglesRectangleSpecial:
        case GeneratedGeometryObject.Type.SplitedTrianglesRectangleRed:
        case GeneratedGeometryObject.Type.SplitedTrianglesRectangleEnemy:

        case GeneratedGeometryObject.Type.SudenBossBombBody:
        case GeneratedGeometryObject.Type.Circles16Enemy:
          m_positions     = new List<Vector3>(arraySize);
          m_uvs0          = new List<Vector2>(arraySize);
          m_numAttributes = 2;
          break;

        case GeneratedGeometryObject.Type.AnticipationCircles:
        case GeneratedGeometryObject.Type.SwappersBody:
        case GeneratedGeometryObject.Type.SwappersRedBody:

        case GeneratedGeometryObject.Type.MiniArrowBody:
        case GeneratedGeometryObject.Type.ArrowsHead:
        case GeneratedGeometryObject.Type.ArrowsRedHead:
        case GeneratedGeometryObject.Type.MegaArrowsHead:
        case GeneratedGeometryObject.Type.MiniMeteorBody:

        case GeneratedGeometryObject.Type.FlockersHead:

        case GeneratedGeometryObject.Type.EnforcerHead:

        case GeneratedGeometryObject.Type.TargeterSeekLines:

        case GeneratedGeometryObject.Type.SeekingMineHexagon:
        case GeneratedGeometryObject.Type.SeekingMineExplosions:

        case GeneratedGeometryObject.Type.ParticleEnemyCircles: {

          m_positions     = new List<Vector3>(arraySize);
          m_numAttributes = 1;
          break;
        }
          
        // An unlisted type logs an error and pauses the editor through Debug.Break; all lists stay
        // null and m_numAttributes stays 0.
        default:
          Debug.LogError("Not setted num of attributtes");
          Debug.Break();
          break;
      }

      // Only these five trail types use Triangles, where each three consecutive indices form one
      // triangle, so their vertex count needs to be a multiple of three. Every other type is a
      // point list.
      switch (cs_type) {
        case GeneratedGeometryObject.Type.MissileTrails:
        case GeneratedGeometryObject.Type.MissileRedTrails:
        case GeneratedGeometryObject.Type.EnforcerTrails:
        case GeneratedGeometryObject.Type.MegaMissileTrails:
        case GeneratedGeometryObject.Type.MiniMeteorsTrail :
          m_meshTopology = MeshTopology.Triangles;
          break;

        default:
          m_meshTopology = MeshTopology.Points;
          break;
      }
    }

    /// <summary>
    /// Fixed box centred on the origin with extents of 1000 per axis. It is assigned after every
    /// upload so culling uses this box rather than bounds computed from vertices whose z often
    /// carries packed data instead of depth.
    /// </summary>
    private Bounds  m_meshBounds     = new Bounds(Vector3.zero, new Vector3(2000,2000,2000));

    private GeneratedGeometryObject.Type        cs_type;
    private MeshTopology m_meshTopology;
    
    /// <summary>
    /// Staging lists with one entry per vertex; index i of every allocated list belongs to the same
    /// vertex.
    /// </summary>
    private List<Vector3> m_positions;
    private List<Vector2> m_uvs0;
    private List<Vector2> m_uvs1;
    private List<Vector2> m_uvs2;
    private List<Vector2> m_uvs3;
    /// <summary>
    /// Number of allocated streams; UploadMeshData dispatches on it to pick the matching copy
    /// routine.
    /// </summary>
    private int m_numAttributes;

    /// <summary>
    /// Lets UploadMeshData clear the mesh when a frame arrives with no vertices.
    /// </summary>
    private bool m_lastFrameHasGeometry;

    /// <summary>
    /// Only assigned in the constructor, so the same Mesh object is rewritten on every upload.
    /// </summary>
    public Mesh mesh {get;private set;}

    /// <summary>
    /// Static pools shared by every instance; each upload borrows its arrays and returns them
    /// before it finishes. The int pool is constructed here, while the vector pools come from
    /// TypeArrayPool's instance property.
    /// </summary>
    private static TypeArrayPool<int>     m_intArrayPool     = new TypeArrayPool<int>();
    private static TypeArrayPool<Vector2> m_vector2ArrayPool = TypeArrayPool<Vector2>.instance;
    private static TypeArrayPool<Vector3> m_vector3ArrayPool = TypeArrayPool<Vector3>.instance;

    public void AddPositionValue(Vector3 pos){var p2 = new Vector3(pos.x , pos.y , pos.z); m_positions.Add(p2);}
    /// <summary>
    /// Keeps x and y and replaces z with zValueA and zValueB packed by PackFloatAndAlpha. zValueA
    /// keeps only two decimals, and zValueB decodes correctly only within 0 to 1.
    /// </summary>
    public void AddPosition2ZValues(Vector3 pos , float zValueA , float zValueB){var p2 = new Vector3(pos.x , pos.y , PackFloatAndAlpha(zValueA,zValueB)); m_positions.Add(p2);}

    /// <summary>
    /// Writes only positions and uv0, so its vertex count matches the two-stream types.
    /// </summary>
    public void AddPosition2ZValuesUV0xUV0y(Vector3 pos , float zValueA , float zValueB , float uv0x , float uv0y){
      var p2 = new Vector3(pos.x , pos.y ,PackFloatAndAlpha(zValueA,zValueB)); m_positions.Add(p2); m_uvs0.Add(new Vector2(uv0x,uv0y));
    }

    /// <summary>
    /// Same as the method above, but z takes zValue as is instead of a packed pair.
    /// </summary>
    public void AddPositionZValueUV0xUV0y(Vector3 pos , float zValue , float uv0x , float uv0y){
      var p2 = new Vector3(pos.x , pos.y ,zValue); m_positions.Add(p2); m_uvs0.Add(new Vector2(uv0x,uv0y));
    }

    /// <summary>
    /// Fills position, uv0 and uv1, matching the three-stream layout; z packs zValueA, rounded to
    /// hundredths, with zValueB.
    /// </summary>
    public void AddPositionXYZValueAZValueBUV0UV1(
      Vector2 pos,
      float zValueA,
      float zValueB,
      Vector2 uv0,
      Vector2 uv1
      ){

      var valueZ = PackFloatAndAlpha(zValueA,zValueB);
      var p3 = new Vector3(pos.x , pos.y , valueZ); 
      m_positions.Add(p3); 

      m_uvs0.Add(uv0); 
      m_uvs1.Add(uv1); 
    }

    /// <summary>
    /// Shorthands that start reading at row 0; the array overload counts only the first
    /// validElements entries as present.
    /// </summary>
    public void AddTrail5(List<Vector3> tailRows){AddTrail5(tailRows , 0);}
    public void AddTrail5(Vector3[] tailRows , int validElements){AddTrail5(tailRows, validElements , 0);}

    /// <summary>
    /// Emits two vertices from one row list. The first reads rows 0 to 2; the second starts at row
    /// 3, or at the last row if the list is shorter. With 5 rows the offsets are 0 and 3, and the
    /// second call sees 2 remaining rows.
    /// </summary>
    public void AddTrail6(List<Vector3> tailRows){
      AddTrail3(tailRows , 0);
      AddTrail3(tailRows , Mathf.Min(tailRows.Count-1 , 3));
    }

    /// <summary>
    /// Two four-row vertices at offsets 0 and min(count−1, 4). With 6 rows the second vertex takes
    /// row 4 as its position and repeats row 5 into uv0, uv1 and uv2.
    /// </summary>
    public void AddTrail8(List<Vector3> tailRows){
      AddTrail4(tailRows , 0);
      AddTrail4(tailRows , Mathf.Min(tailRows.Count-1 , 4));
    }

    /// <summary>
    /// Two five-row vertices at offsets 0 and min(count−1, 5). With 3 rows the second offset clamps
    /// to 2, so that vertex is built from row 2 alone.
    /// </summary>
    public void AddTrail10(List<Vector3> tailRows){
      AddTrail5(tailRows , 0);
      AddTrail5(tailRows , Mathf.Min(tailRows.Count-1 , 5));
    }

    /// <summary>
    /// Three four-row vertices at offsets 0, 4 and 8, each clamped to the last row; with 10 rows
    /// the third reads rows 8 and 9.
    /// </summary>
    public void AddTrail12(List<Vector3> tailRows){
      var tailCount = tailRows.Count;
      AddTrail4(tailRows , 0);
      AddTrail4(tailRows , Mathf.Min(tailCount-1 , 4));
      AddTrail4(tailRows , Mathf.Min(tailCount-1 , 8));
    }

    /// <summary>
    /// Three five-row vertices at offsets 0, 5 and 10, with the same clamping to the last row.
    /// </summary>
    public void AddTrail15(List<Vector3> tailRows){
      var tailCount = tailRows.Count;
      AddTrail5(tailRows , 0);
      AddTrail5(tailRows , Mathf.Min(tailCount-1 , 5));
      AddTrail5(tailRows , Mathf.Min(tailCount-1 , 10));
    }

    /// <summary>
    /// The switch counts the rows remaining after indexOffset, clamped at zero. Five or more go to
    /// default, which reads exactly five rows: row 0 becomes the position with its z, and the x and
    /// y of rows 1 to 4 go into uv0 to uv3, dropping their z. With fewer rows, the last available
    /// row is repeated into the remaining channels. Each case therefore adds one entry to all five
    /// lists and keeps them aligned, while zero rows add nothing.
    /// </summary>
    public void AddTrail5(Vector3[] tailRows , int validElements , int indexOffset){
      switch (Mathf.Max(validElements-indexOffset,0)) {

        default:
          m_positions.Add(tailRows[0 + indexOffset]);
          var posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          posZero = tailRows[3 + indexOffset];
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[4 + indexOffset];
          m_uvs3.Add(new Vector2(posZero.x,posZero.y));
          break;

        // Four rows: row 3 fills both uv2 and uv3.
        case 4:
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          posZero = tailRows[3 + indexOffset];
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));

          m_uvs3.Add(new Vector2(posZero.x, posZero.y)); 
          break;

        case 3: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          m_uvs3.Add(new Vector2(posZero.x, posZero.y));
          break;

        case 2: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          m_uvs1.Add(new Vector2(posZero.x,posZero.y));
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          m_uvs3.Add(new Vector2(posZero.x, posZero.y));
          break;

        // A single row supplies the position and also its own x and y for every UV channel.
        case 1: 
          m_positions.Add(tailRows[0 + indexOffset]);

          var p1 = tailRows[0 + indexOffset];
          m_uvs0.Add(new Vector2(p1.x, p1.y));

          m_uvs1.Add(new Vector2(p1.x, p1.y));
          m_uvs2.Add(new Vector2(p1.x, p1.y));
          m_uvs3.Add(new Vector2(p1.x, p1.y));
          break;

        case 0:
          break;
      }
    }

    /// <summary>
    /// Same branching as the array overload, but the list's Count sets how many rows are available.
    /// </summary>
    public void AddTrail5(List<Vector3> tailRows , int indexOffset){
      switch (Mathf.Max(tailRows.Count-indexOffset,0)) {

        default:
          m_positions.Add(tailRows[0 + indexOffset]);
          var posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          posZero = tailRows[3 + indexOffset];
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[4 + indexOffset];
          m_uvs3.Add(new Vector2(posZero.x,posZero.y));
          break;

        case 4:
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          posZero = tailRows[3 + indexOffset];
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));

          m_uvs3.Add(new Vector2(posZero.x, posZero.y)); 
          break;

        case 3: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          m_uvs3.Add(new Vector2(posZero.x, posZero.y));
          break;

        case 2: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          m_uvs1.Add(new Vector2(posZero.x,posZero.y));
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          m_uvs3.Add(new Vector2(posZero.x, posZero.y));
          break;

        case 1: 
          m_positions.Add(tailRows[0 + indexOffset]);

          var p1 = tailRows[0 + indexOffset];
          m_uvs0.Add(new Vector2(p1.x, p1.y));

          m_uvs1.Add(new Vector2(p1.x, p1.y));
          m_uvs2.Add(new Vector2(p1.x, p1.y));
          m_uvs3.Add(new Vector2(p1.x, p1.y));
          break;

        case 0:
          break;
      }
    }

    /// <summary>
    /// Four-stream variant: row 0 is the position and rows 1 to 3 go to uv0 to uv2, with the same
    /// repeat-last-row rule; it writes nothing to uv3.
    /// </summary>
    public void AddTrail4(List<Vector3> tailRows , int indexOffset){
      switch (Mathf.Max(tailRows.Count-indexOffset,0)) {

        default:
          m_positions.Add(tailRows[0 + indexOffset]);
          var posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          posZero = tailRows[3 + indexOffset];
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));

          break;

        case 3: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));

          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          break;

        case 2: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          m_uvs1.Add(new Vector2(posZero.x,posZero.y));
          m_uvs2.Add(new Vector2(posZero.x, posZero.y));
          break;

        case 1: 
          m_positions.Add(tailRows[0 + indexOffset]);

          var p1 = tailRows[0 + indexOffset];
          m_uvs0.Add(new Vector2(p1.x, p1.y));

          m_uvs1.Add(new Vector2(p1.x, p1.y));
          m_uvs2.Add(new Vector2(p1.x, p1.y));
          break;

        case 0:
          break;
      }
    }

    /// <summary>
    /// Three-stream variant filling only position, uv0 and uv1, with the same repeat-last-row rule.
    /// </summary>
    public void AddTrail3(List<Vector3> tailRows , int indexOffset){
      switch (Mathf.Max(tailRows.Count-indexOffset,0)) {

        default:
          m_positions.Add(tailRows[0 + indexOffset]);
          var posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          posZero = tailRows[2 + indexOffset];
          m_uvs1.Add(new Vector2(posZero.x,posZero.y));
          break;

        case 2: 
          m_positions.Add(tailRows[0 + indexOffset]);
          posZero = tailRows[1 + indexOffset];
          m_uvs0.Add(new Vector2(posZero.x, posZero.y));

          m_uvs1.Add(new Vector2(posZero.x,posZero.y));
          break;

        case 1: 
          m_positions.Add(tailRows[0 + indexOffset]);

          var p1 = tailRows[0 + indexOffset];
          m_uvs0.Add(new Vector2(p1.x, p1.y));

          m_uvs1.Add(new Vector2(p1.x, p1.y));
          break;

        case 0:
          break;
      }
    }

    /// <summary>
    /// Builds one vertex whose position keeps x and y of row 0 but carries dangerColorAlpha in z.
    /// Counts 5 to 12 all read only rows 0 to 4, and counts 2 to 4 repeat the last row as AddTrail5
    /// does. A count of 1 or above 12 matches no case and adds no vertex.
    /// </summary>
    public void AddTrailSeekingMine(List<Vector3> tailRows , float dangerColorAlpha){

      Vector3 posZero;
      var pos0 = new Vector3(tailRows[0].x , tailRows[0].y , dangerColorAlpha);
 
      switch (tailRows.Count) {
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:{
            m_positions.Add(pos0);

            posZero = tailRows[1];
            m_uvs0.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[2];
            m_uvs1.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[3];
            m_uvs2.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[4];
            m_uvs3.Add(new Vector2(posZero.x , posZero.y));

            break;
          }

        case 4:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[3];
          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 3:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 2:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;
      }
    }

    /// <summary>
    /// Same layout and count rules as AddTrailSeekingMine, but the position keeps row 0's own z.
    /// </summary>
    public void AddTrailArrow(List<Vector3> tailRows){

      Vector3 posZero;
      var pos0 = new Vector3(tailRows[0].x , tailRows[0].y , tailRows[0].z);
 
      switch (tailRows.Count) {
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:{
            m_positions.Add(pos0);

            posZero = tailRows[1];
            m_uvs0.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[2];
            m_uvs1.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[3];
            m_uvs2.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[4];
            m_uvs3.Add(new Vector2(posZero.x , posZero.y));

            break;
          }

        case 4:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[3];
          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 3:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 2:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;
      }
    }

     /// <summary>
     /// Same layout again, with colorIndex converted to float and stored in z.
     /// </summary>
     public void AddTrailSmallGeneral(List<Vector3> tailRows , int colorIndex){

      Vector3 posZero;
      var pos0 = new Vector3(tailRows[0].x , tailRows[0].y , colorIndex);
 
      switch (tailRows.Count) {
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
        case 10:
        case 11:
        case 12:{
            m_positions.Add(pos0);

            posZero = tailRows[1];
            m_uvs0.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[2];
            m_uvs1.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[3];
            m_uvs2.Add(new Vector2(posZero.x , posZero.y));

            posZero = tailRows[4];
            m_uvs3.Add(new Vector2(posZero.x , posZero.y));

            break;
          }

        case 4:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[3];
          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 3:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          posZero = tailRows[2];
          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;

        case 2:
          m_positions.Add(pos0);

          posZero = tailRows[1];
          m_uvs0.Add(new Vector2(posZero.x , posZero.y));

          m_uvs1.Add(new Vector2(posZero.x , posZero.y));

          m_uvs2.Add(new Vector2(posZero.x , posZero.y));
          m_uvs3.Add(new Vector2(posZero.x , posZero.y));
          break;
      }
    }

    /// <summary>
    /// Writes one rounded-quad vertex from the contour. uv0 holds width and height, uv1 the two top
    /// radii, uv2 the two bottom radii, and uv3 repeats the bottom radii.
    /// </summary>
    public void AddQuadRoundedCorners(QuadRoundedCornersContour quadRoundedCorners){
      m_positions.Add(quadRoundedCorners.transform.position);
      m_uvs0.Add(new Vector2(quadRoundedCorners.width,quadRoundedCorners.height));
      m_uvs1.Add(new Vector2(quadRoundedCorners.cornerTopLeftRadius,quadRoundedCorners.cornerTopRightRadius));
      m_uvs2.Add(new Vector2(quadRoundedCorners.cornerDownLeftRadius,quadRoundedCorners.cornerDownRightRadius));
      m_uvs3.Add(new Vector2(quadRoundedCorners.cornerDownLeftRadius,quadRoundedCorners.cornerDownRightRadius));
    }

    /// <summary>
    /// Same streams as the overload above, with the position taken from the argument instead of the
    /// contour's transform.
    /// </summary>
    public void AddQuadRoundedCorners(QuadRoundedCornersContour quadRoundedCorners , Vector3 position , int colorIndex){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(quadRoundedCorners.width,quadRoundedCorners.height));
      m_uvs1.Add(new Vector2(quadRoundedCorners.cornerTopLeftRadius,quadRoundedCorners.cornerTopRightRadius));
      m_uvs2.Add(new Vector2(quadRoundedCorners.cornerDownLeftRadius,quadRoundedCorners.cornerDownRightRadius));
      m_uvs3.Add(new Vector2(quadRoundedCorners.cornerDownLeftRadius,quadRoundedCorners.cornerDownRightRadius));
    }

    /// <summary>
    /// Explicit form in which uv3 carries colorIndex and extrudeDistance instead of repeating the
    /// bottom radii.
    /// </summary>
    public void AddQuadRoundedCorners(
      Vector3 position,
      float width,
      float height,
      float cornerTopLeftRadius,
      float cornerTopRightRadius,
      float cornerDownLeftRadius,
      float cornerDownRightRadius,
      float extrudeDistance,
      int colorIndex
      ){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(width,height));
      m_uvs1.Add(new Vector2(cornerTopLeftRadius,cornerTopRightRadius));
      m_uvs2.Add(new Vector2(cornerDownLeftRadius,cornerDownRightRadius));
      m_uvs3.Add(new Vector2(colorIndex,extrudeDistance));
    }

    /// <summary>
    /// Three-stream vertex. z packs position.z, kept to hundredths, with rotation, which survives
    /// GetCompresedValues only within 0 to 1. uv0 holds width and corner radius, and uv1 holds
    /// colorIndex and extrusion.
    /// </summary>
    public void AddRotatedPlatform(
      Vector3 position,
      float rotation,
      float width,
      float cornerRadius,
      float extrudeDistance,
      int colorIndex
      ){
      var valueZ = PackFloatAndAlpha(position.z , rotation);
      m_positions.Add(new Vector3(position.x,position.y , valueZ));
      m_uvs0.Add(new Vector2(width,cornerRadius));
      m_uvs1.Add(
        new Vector2(
          colorIndex,
          extrudeDistance
        )
      );
    }

    public void AddPositionUV0UV1(Vector3 position,float uv0x,float uv0y,float uv1x , float uv1y){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(uv0x,uv0y));
      m_uvs1.Add(new Vector2(uv1x,uv1y));
    }

    /// <summary>
    /// uv0 is (scale, corner radius) and uv1 is (colorIndex, rotation); position z is kept as
    /// given.
    /// </summary>
    public void AddQuadGeometry(Vector3 position , float rotation , float scale , float cornerRadious, int colorIndex){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(scale,cornerRadious));
      m_uvs1.Add(new Vector2(colorIndex,rotation));
    }

    /// <summary>
    /// Replaces z with rotationZ and puts both scales in uv0.
    /// </summary>
    public void AddPositionRotationZAndScaleXY(Vector3 position , float rotationZ , float scaleX , float scaleY){
      var p1 = new Vector3(position.x , position.y , rotationZ);
      m_positions.Add(p1);
      m_uvs0.Add(new Vector2(scaleX,scaleY));
    }

    public void AddPositionZValue(Vector3 position , float zValue){
      var p1 = new Vector3(position.x , position.y , zValue);
      m_positions.Add(p1);
    }

    /// <summary>
    /// uv0 stores outRadius first and inRadius second, the reverse of the parameter order.
    /// </summary>
    public void AddCircleGeometry(Vector3 position, float inRadius, float outRadius){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(outRadius,inRadius));
    }

    /// <summary>
    /// Same uv0 order as above, plus colorIndex and extrude in uv1, matching the three-stream
    /// layout.
    /// </summary>
    public void AddCircleGeometry(
      Vector3 position,
      float inRadius,
      float outRadius,
      float extrude,
      int colorIndex
      
      ){
      m_positions.Add(position);
      m_uvs0.Add(new Vector2(outRadius,inRadius));
      m_uvs1.Add(new Vector2(colorIndex,extrude));
    }

    /// <summary>
    /// z carries rotationZ instead of depth; only the position list is written.
    /// </summary>
    public void AddPositionAndRotationZ(Vector3 position , float rotationZ){
      var p1 = new Vector3(position.x , position.y , rotationZ);
      m_positions.Add(p1);
    }

    public void AddPositionXYValueZValueAB(Vector3 position, float valueZ , float a , float b){
      var p1 = new Vector3(position.x , position.y , valueZ);
      m_positions.Add(p1);
      m_uvs0.Add(new Vector2(a,b));
    }

    /// <summary>
    /// Like AddPositionXYValueZValueAB, except z packs two values with PackFloatAndAlpha.
    /// </summary>
    public void AddPositionXYValuesZValueAB(Vector3 position,float valueZA , float valueZB , float a , float b){
      var valueZ = PackFloatAndAlpha(valueZA , valueZB);
      var p1 = new Vector3(position.x , position.y , valueZ);
      m_positions.Add(p1);
      m_uvs0.Add(new Vector2(a,b));
    }

  

    /// <summary>
    /// Packs two numbers into one float: valueA times 100 rounded to an integer, plus alphaValue
    /// scaled by 0.999 as the fraction. The 0.999 factor keeps an alpha of 1 from carrying into the
    /// integer part. Example: valueA 1.234 and alpha 0.5 give 123 + 0.4995 = 123.4995. A float
    /// holds about seven significant digits, so larger integer parts leave fewer bits for the
    /// alpha.
    /// </summary>
    public static float PackFloatAndAlpha(float valueA , float alphaValue){
      return Mathf.Round(100f * valueA) + alphaValue * 0.999f;
    }

    /// <summary>
    /// Inverse of PackFloatAndAlpha. For 123.4995, Frac gives 0.4995, x = (123.4995 − 0.4995) / 100
    /// = 1.23, and y = 0.4995 / 0.999 = 0.5. Negative values also decode: −122.5005 has Frac
    /// 0.4995, which gives x = −1.23.
    /// </summary>
    public static Vector2 GetCompresedValues(float value){
      var f1 = Frac(value);
      var f2 = ((value-f1) / 100f);
      return new Vector2(f2 , (f1/0.999f));
    }

    /// <summary>
    /// Quantises two values in 0 to 1 to integers 0 to precision−1 and combines them as x·precision
    /// + y. With precision 256, (0.5, 1) becomes 127·256 + 255 = 32767. A y above 1 would reach
    /// precision and spill into x.
    /// </summary>
    public static float PackTwoFloats( Vector2 input , int precision){

        Vector2 temp = input;
        temp.x = Mathf.Floor(temp.x * (precision - 1));
        temp.y = Mathf.Floor(temp.y * (precision - 1));

        return temp.x * precision + temp.y;
    }

    /// <summary>
    /// Reverses PackTwoFloats: the remainder by precision is y, the floored quotient is x, and both
    /// are divided by precision−1. With precision 256, 32767 gives (127, 255) / 255, about (0.498,
    /// 1).
    /// </summary>
    public static Vector2 Unpack(float input , int precision){

        Vector2 output = Vector2.zero;

        // get the last place
        output.y = input % precision;

        // remove the last place
        output.x = Mathf.Floor(input / precision);

        return output/(float)(precision-1);
    }

    /// <summary>
    /// Fractional part that stays in 0 to 1 for negatives too: −0.25 gives 0.75, unlike a
    /// truncating remainder.
    /// </summary>
    public static float Frac(float value){
      return value - Mathf.Floor(value);
    }

    /// <summary>
    /// Per-frame flush. When nothing was added, it returns false without touching the streams,
    /// clearing the mesh if the flag says it held geometry. Otherwise it uploads this type's
    /// streams, pins the bounds, empties the staging lists and returns true.
    /// </summary>
    public bool UploadMeshData(){

      if(m_positions.Count == 0){ 

        if(m_lastFrameHasGeometry == true){ 
          mesh.Clear();
        }
        return false;
      }

      // The count chosen in the constructor picks the upload routine; any other value uploads
      // nothing but still resets the bounds and lists.
      switch (m_numAttributes) {
        case 5:  UploadMeshData5Attributes (); break;
        case 3:  UploadMeshData3Attributes (); break;
        case 2:  UploadMeshData2Attributes (); break;
        case 1:  UploadMeshData1Attributes (); break;
        default: break;
      }
      // Assigned after the streams and SetIndices, whose bounds calculation would otherwise decide
      // the culling box.
      mesh.bounds = m_meshBounds;
      // Clearing keeps each list's capacity, so the next frame reuses the storage; without it,
      // vertices would accumulate across frames.
      ClearList();
      m_lastFrameHasGeometry = true;
      return true;

    }

    /// <summary>
    /// Copies every staging list into pooled arrays and fills an identity index buffer 0 to n−1, so
    /// vertex i is drawn as element i.
    /// </summary>
    private void UploadMeshData5Attributes(){
      var length = m_positions.Count;

      var tempV3Array        = m_vector3ArrayPool.GetArray(length);
      var tempIntArray       = m_intArrayPool.GetArray(length);
      var tempV2Uv0Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv1Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv2Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv3Array     = m_vector2ArrayPool.GetArray(length);

      for (var i = 0; i < length; i++) {

        tempV3Array[i] = m_positions[i];

        tempV2Uv0Array[i] = m_uvs0[i];
        tempV2Uv1Array[i] = m_uvs1[i];
        tempV2Uv2Array[i] = m_uvs2[i];
        tempV2Uv3Array[i] = m_uvs3[i];

        tempIntArray[i] = i;
      }

      // Clear drops the previous frame's indices and streams first, so a smaller vertex array can
      // be assigned without old indices pointing past its end.
      mesh.Clear();

      mesh.vertices        = tempV3Array;
      // uv receives m_uvs0, uv2 receives m_uvs1, uv3 receives m_uvs2 and uv4 receives m_uvs3.
      mesh.uv              = tempV2Uv0Array;
      mesh.uv2             = tempV2Uv1Array; 
      mesh.uv3             = tempV2Uv2Array;
      mesh.uv4             = tempV2Uv3Array;

      // Submesh 0 with calculateBounds true; UploadMeshData then overrides the result with
      // m_meshBounds.
      mesh.SetIndices(tempIntArray, m_meshTopology , 0 , true );

      // Each borrowed array goes back to its pool before the method ends.
      m_vector3ArrayPool.ReturnArray(tempV3Array);
      m_intArrayPool.ReturnArray(tempIntArray);
      m_vector2ArrayPool.ReturnArray(tempV2Uv0Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv1Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv2Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv3Array);
    }

    private void UploadMeshData4Attributes(){
      var length = m_positions.Count;

      var tempV3Array        = m_vector3ArrayPool.GetArray(length);
      var tempIntArray       = m_intArrayPool.GetArray(length);
      var tempV2Uv0Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv1Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv2Array     = m_vector2ArrayPool.GetArray(length);

      for (var i = 0; i < length; i++) {

        tempV3Array[i] = m_positions[i];

        tempV2Uv0Array[i] = m_uvs0[i];
        tempV2Uv1Array[i] = m_uvs1[i];
        tempV2Uv2Array[i] = m_uvs2[i];

        tempIntArray[i] = i;
      }

      mesh.Clear();

      mesh.vertices        = tempV3Array;
      mesh.uv              = tempV2Uv0Array;
      mesh.uv2             = tempV2Uv1Array; 
      mesh.uv3             = tempV2Uv2Array;

      mesh.SetIndices(tempIntArray, m_meshTopology , 0 , true );

      m_vector3ArrayPool.ReturnArray(tempV3Array);
      m_intArrayPool.ReturnArray(tempIntArray);
      m_vector2ArrayPool.ReturnArray(tempV2Uv0Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv1Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv2Array);
    }

    /// <summary>
    /// Three-stream version: position, uv and uv2, with the same clear-then-assign order.
    /// </summary>
    private void UploadMeshData3Attributes(){
      var length = m_positions.Count;

      var tempV3Array        = m_vector3ArrayPool.GetArray(length);
      var tempIntArray       = m_intArrayPool.GetArray(length);
      var tempV2Uv0Array     = m_vector2ArrayPool.GetArray(length);
      var tempV2Uv1Array     = m_vector2ArrayPool.GetArray(length);
      for (var i = 0; i < length; i++) {

        tempV3Array[i] = m_positions[i];
        tempV2Uv0Array[i] = m_uvs0[i];
        tempV2Uv1Array[i] = m_uvs1[i];
        tempIntArray[i] = i;
      }

      mesh.Clear();

      mesh.vertices        = tempV3Array;
      mesh.uv              = tempV2Uv0Array;
      mesh.uv2             = tempV2Uv1Array;

      mesh.SetIndices(tempIntArray, m_meshTopology , 0 , true );

      m_vector3ArrayPool.ReturnArray(tempV3Array);
      m_intArrayPool.ReturnArray(tempIntArray);
      m_vector2ArrayPool.ReturnArray(tempV2Uv0Array);
      m_vector2ArrayPool.ReturnArray(tempV2Uv1Array);
    }

    /// <summary>
    /// Two-stream version: position and uv.
    /// </summary>
    public void UploadMeshData2Attributes(){
      var length = m_positions.Count;

      var tempV3Array        = m_vector3ArrayPool.GetArray(length);
      var tempIntArray       = m_intArrayPool.GetArray(length);
      var tempV2Uv0Array     = m_vector2ArrayPool.GetArray(length);

      for (var i = 0; i < length; i++) {

        tempV3Array[i] = m_positions[i];

        tempV2Uv0Array[i] = m_uvs0[i];

        tempIntArray[i] = i;
      }

      mesh.Clear();

      mesh.vertices        = tempV3Array;
      mesh.uv              = tempV2Uv0Array;

      mesh.SetIndices(tempIntArray, m_meshTopology , 0 , true );

      m_vector3ArrayPool.ReturnArray(tempV3Array);
      m_intArrayPool.ReturnArray(tempIntArray);
      m_vector2ArrayPool.ReturnArray(tempV2Uv0Array);
    }

    /// <summary>
    /// Position-only version; only the vertices and the identity indices are written.
    /// </summary>
    public void UploadMeshData1Attributes(){
      var length = m_positions.Count;

      var tempV3Array        = m_vector3ArrayPool.GetArray(length);
      var tempIntArray       = m_intArrayPool.GetArray(length);

      for (var i = 0; i < length; i++) {

        tempV3Array[i] = m_positions[i];
        tempIntArray[i] = i;
      }

      mesh.Clear();

      mesh.vertices        = tempV3Array;

      mesh.SetIndices(tempIntArray, m_meshTopology , 0 , true );

      m_vector3ArrayPool.ReturnArray(tempV3Array);
      m_intArrayPool.ReturnArray(tempIntArray);
    }

    /// <summary>
    /// Clears whichever lists the constructor allocated; the null checks skip the streams this type
    /// does not use.
    /// </summary>
    private void ClearList(){
      m_positions.Clear();
      if(m_uvs0 != null) m_uvs0.Clear();
      if(m_uvs1 != null) m_uvs1.Clear();
      if(m_uvs2 != null) m_uvs2.Clear();
      if(m_uvs3 != null) m_uvs3.Clear();
    }
  }
}
