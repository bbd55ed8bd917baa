/*
 * Builds randomized schedules of enemy waves for a stage. The constructor fills tables of
 * SpawningOptions, each pairing an enemy type and a difficulty rating with weighted layout
 * options, which produce spawn splines, and weighted spawn-rate options, which produce counts and
 * timings. GenerateRandomEnemies and GenerateRandomSurvivalEnemies pick an option, ask its layout
 * for splines and its rate option for numbers, and turn each spline into an EnemyWave through
 * GenerateEnemyWave while advancing a running start time. Both read platforms from the scenario
 * area's platform component or, failing that, from DrawablePlatform objects in the scene. Survival
 * generation seeds Unity's global random generator so that a seed reproduces the same waves, then
 * reseeds it from the clock before returning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes {
    public class EnemySpawnerGenerator {
        /// <summary>
        /// Per-option setting read only by survival generation: the seconds added to the running
        /// start time after each ordinary layout of this enemy. The constructor overrides the 0.05
        /// default for every main option.
        /// </summary>
        public class SurvivalInfo{
            public float waitTimeForNextEnemy = 0.05f;

            public SurvivalInfo(){}
        }
        
        /// <summary>
        /// One spawnable configuration: an enemy type, a difficulty rating, and two weight tables
        /// from which a layout and a spawn-rate rule are drawn for each wave.
        /// </summary>
        public class SpawningOptions {
            public Enemy.Type enemyType;
            /// <summary>
            /// Filtered against an inclusive range in GetRandomSpawningOptionByDifficulty; the
            /// constructor stores its enemyDifficulty argument here.
            /// </summary>
            public float waveDifficulty;
            /// <summary>
            /// Keys are option instances, so Dictionary.Add throws if the same instance is added
            /// twice; values are the integer weights handed to the randomizer.
            /// </summary>
            Dictionary<LayoutOption, int> layoutOptions;
            Dictionary<SpawnRateOption, int> spawnRateOptions;

            public SurvivalInfo survivalInfo = new SurvivalInfo();
            
            public SpawningOptions(Enemy.Type enemyType, float enemyDifficulty) {
                layoutOptions = new Dictionary<LayoutOption, int>();
                spawnRateOptions = new Dictionary<SpawnRateOption, int>();
                this.enemyType = enemyType;
                this.waveDifficulty = enemyDifficulty;
            }
            
            public void AddLayoutOption(LayoutOption layoutOpition, int weight) {
                layoutOptions.Add(layoutOpition, weight);
            }
            
            public LayoutOption GetRandomLayoutOption() {
                // Builds a lemon.WeightedRandomizer from the weight table on every call and
                // returns the single option it takes, so weight changes made later with
                // AddLayoutOption are seen immediately.
                return lemon.WeightedRandomizer.From<LayoutOption>(layoutOptions).TakeOne();
            }

            public void AddSpawnRateOption(SpawnRateOption spawnRateOption, int weight) {
                spawnRateOptions.Add(spawnRateOption, weight);
            }
            
            public SpawnRateOption GetRandomSpawnRateOption() {
                // Same weighted draw as GetRandomLayoutOption, over the spawn-rate table.
                return lemon.WeightedRandomizer.From<SpawnRateOption>(spawnRateOptions).TakeOne();
            }
        }
        
        /// <summary>
        /// Empty common base for layout and spawn-rate rules; the protected constructor keeps it
        /// from being created on its own.
        /// </summary>
        public abstract class BaseRule{
            protected BaseRule(){}
        }
        
        /// <summary>
        /// Abstract producer of spawn paths: subclasses build the splines in
        /// GenerateSplinesInternal, and GenerateSplines may then cut each one in half.
        /// </summary>
        public abstract class LayoutOption : BaseRule{
            /// <summary>
            /// A spline for enemies to follow plus the spawnUp vector that GenerateEnemyWave copies
            /// into EnemySpawner.spawnUp.
            /// </summary>
            public class Layout {
                public lemon.BezierSpline spline;
                public Vector3 spawnUp;

                public Layout(lemon.BezierSpline spline, Vector3 spawnUp) {
                    this.spline = spline;
                    this.spawnUp = spawnUp;
                }
            }

            /// <summary>
            /// Split chance is this value times difficulty, so 0.2 at difficulty 0.5 splits one
            /// time in ten; a value of 0 never splits.
            /// </summary>
            private float m_splitProbability;
            
            protected LayoutOption(float splitProbability){
                m_splitProbability = splitProbability;
            }

            /// <summary>
            /// Calls the subclass first, then with the split chance replaces every multi-point
            /// spline by two halves that meet near its midpoint.
            /// </summary>
            public List<Layout> GenerateSplines(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                List<Layout> splines = GenerateSplinesInternal(scenarioArea, platformList, difficulty);

                // split paths generation
                if(Random.value < m_splitProbability * difficulty){
                    // When splitting happens the result holds only halves; splines with a single
                    // point hit the continue below and are absent from the returned list.
                    List<Layout> splitSplines = new List<Layout>();
                    // Chooses the direction of both halves at once: when true the first half is
                    // reversed and the second is not, so both run outward from the middle; when
                    // false the second is reversed, so both run inward toward it.
                    bool splitEnd = Random.value < 0.5f;
                    for(int i = 0; i < splines.Count; i++){
                        Layout layout = splines[i];
                        int numPoints = layout.spline.m_points.Count;
                        if(numPoints == 1)
                            continue;

                        // With 4 points halfPoints is 2: the first half takes points 0 and 1 plus
                        // a new point, and the second takes points 2 and 3 after another new
                        // point. With 5 points the halves are 0..2 and 2..4 and share point 2.
                        int halfPoints = numPoints / 2;

                        List<lemon.BezierSpline.BezierPoint> list = null;
                        
                        if(numPoints % 2 == 0){
                            // GetRange builds a new list, so the Add and Reverse below leave the
                            // source spline's list untouched; the second half reads that list
                            // again.
                            list = layout.spline.m_points.GetRange(0, halfPoints);
                            Vector3 middle = (layout.spline.m_points[halfPoints - 1].position 
                                              + layout.spline.m_points[halfPoints].position) * 0.5f;
                            Vector3 dir = layout.spline.m_points[halfPoints - 1].position 
                                          - layout.spline.m_points[halfPoints].position;
                            // For an even count there is no middle point, so one is made 0.2 units
                            // from the midpoint of the two central points toward the first-half
                            // side; the second half gets the mirror point, leaving a 0.4 gap
                            // between the halves when those points differ.
                            Vector3 newMiddle = middle + dir.normalized * 0.2f;
                            list.Add(new lemon.BezierSpline.BezierPoint(newMiddle));
                        } else{
                            list = layout.spline.m_points.GetRange(0, halfPoints + 1);
                        }

                        if(splitEnd)
                            list.Reverse();

                        // Each half becomes its own spline and keeps the source layout's spawnUp.
                        lemon.BezierSpline bezierSpline1 = new lemon.BezierSpline();
                        bezierSpline1.m_points = list;
                        splitSplines.Add(new Layout(bezierSpline1, layout.spawnUp));

                        List<lemon.BezierSpline.BezierPoint> list2 = null;
                        // Takes points from halfPoints to the end, e.g. 2..4 for 5 points, so with
                        // an odd count the central point appears in both halves.
                        list2 = layout.spline.m_points.GetRange(halfPoints, numPoints - halfPoints);

                        if(numPoints % 2 == 0){
                            Vector3 middle = (layout.spline.m_points[halfPoints - 1].position 
                                              + layout.spline.m_points[halfPoints].position) * 0.5f;
                            Vector3 dir = layout.spline.m_points[halfPoints - 1].position 
                                          - layout.spline.m_points[halfPoints].position;
                            // Offset opposite to the first half's new point, toward the second
                            // half's side of the midpoint.
                            Vector3 newMiddle = middle - dir.normalized * 0.2f;
                            list2.Insert(0, new lemon.BezierSpline.BezierPoint(newMiddle));
                        }

                        if(!splitEnd)
                            list2.Reverse();

                        lemon.BezierSpline bezierSpline2 = new lemon.BezierSpline();
                        bezierSpline2.m_points = list2;
                        splitSplines.Add(new Layout(bezierSpline2, layout.spawnUp));
                    }

                    // The halves replace the subclass result entirely.
                    splines = splitSplines;
                } else{
                    float loopsProbability = Random.value;
                }
                
                return splines;
            }

            /// <summary>
            /// Mirrors a layout with Vector3.Reflect, which flips the component along axis; with
            /// Vector3.right a point (3, 2, 0) becomes (-3, 2, 0) and a spawnUp of -right becomes
            /// right.
            /// </summary>
            protected Layout GenerateSymmetricalLayout(Layout layout, Vector3 axis) {
                int numPoints = layout.spline.m_points.Count;
                lemon.BezierSpline symmetricalSpline = new lemon.BezierSpline();
                for(int i = 0; i < numPoints; i++){
                    lemon.BezierSpline.BezierPoint point = layout.spline.m_points[i];
                    // AddPoint is followed by indexing m_points[i], which assumes AddPoint
                    // appends, so the copied noTangent flag lands on the matching point.
                    symmetricalSpline.AddPoint(Vector3.Reflect(point.position, axis));
                    symmetricalSpline.m_points[i].noTangent = point.noTangent;
                }

                return new Layout(symmetricalSpline, Vector3.Reflect(layout.spawnUp, axis));
            }

            protected abstract List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty);
        }

        /// <summary>
        /// Layout with one spline through a random count of random points inside the square area,
        /// spawning with up as the spawn direction.
        /// </summary>
        private class RandomPositionLayout : LayoutOption {
            float m_margins;
            int m_minPoints, m_maxPoints;
            
            public RandomPositionLayout(int minPoints, int maxPoints, float splitProbability, float margins) : base(splitProbability) {
                m_margins = margins;
                m_minPoints = minPoints;
                m_maxPoints = maxPoints;
            }
            
            protected override List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                // The integer Random.Range excludes its maximum, so minPoints 3 and maxPoints 6
                // yield 3, 4 or 5 points.
                int numRandomPoints = Random.Range(m_minPoints, m_maxPoints);
                lemon.BezierSpline randomSpline = new lemon.BezierSpline();
                for(int i = 0; i < numRandomPoints; i++){
                    randomSpline.AddPoint(FindValidPoint(scenarioArea));
                }
                
                List<Layout> layouts = new List<Layout>();
                layouts.Add(new Layout(randomSpline, Vector3.up));

                return layouts;
            }

            Vector3 FindValidPoint(ScenarioArea scenarioArea){
                // Half-size of the square the points come from: width 20 and margins 1 give
                // coordinates between -9 and 9 on both axes.
                float size = scenarioArea.GetWidth() * 0.5f - m_margins;
                Vector3 rndPos = new Vector3(Random.Range(-size, size), Random.Range(-size, size), 0f);
                return rndPos;
            }
        }
        
        /// <summary>
        /// Vertical two-point line along the left or right wall, with an optional mirrored copy on
        /// the opposite wall.
        /// </summary>
        private class SidesLineLayout : LayoutOption {
            float m_margins;
            float m_symmetryProbability;
            float m_maxLength;
            float m_minLength;
            
            public SidesLineLayout(float splitProbability, float margins, float symmetryProbability, float minLength, float maxLength) : base(splitProbability) {
                m_margins = margins;
                m_symmetryProbability = symmetryProbability;
                m_maxLength = maxLength;
                m_minLength = minLength;
            }

            protected override List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                float width = scenarioArea.GetWidth();
                
                // Wall position is half the width minus the margin; a coin flip picks the left or
                // right wall and another flips the line's direction.
                float xPosition = width * 0.5f - m_margins;
                Vector3 upDir = Vector3.up;
                if(Random.value < 0.5f){
                    xPosition = -xPosition;
                }
                if(Random.value < 0.5f){
                    upDir = -upDir;
                }

                // Mathf.Lerp clamps its t to 0..1, so at difficulty 0.5 t lies in 0.25..0.6 and
                // lengths of 4..10 give 5.5..7.6; the result never exceeds the width between the
                // margins.
                float length = Mathf.Min(Mathf.Lerp(m_minLength, m_maxLength, Random.Range(difficulty * 0.5f, difficulty * 1.2f)), width - m_margins * 2f);
                
                // The start Y range leaves room for the whole line: with width 20, margins 0.2 and
                // length 6, an upward line starts between -9.8 and 3.8 and a downward one between
                // -3.8 and 9.8.
                float minY = -width * 0.5f + m_margins;
                if(upDir.y < 0f){
                    minY += length;
                }
                
                float maxY =  width * 0.5f - m_margins;
                if(upDir.y > 0f){
                    maxY -= length;
                }
                Vector3 initialPos = new Vector3(xPosition, Random.Range(minY, maxY), 0f);
                
                List<Layout> layouts = new List<Layout>();
                // spawnUp points away from the chosen wall: a line at positive x spawns toward -x,
                // one at negative x toward +x.
                Layout mainLayout = new Layout(GenerateSideSpline(initialPos, upDir, length), Vector3.right * -Mathf.Sign(xPosition));
                layouts.Add(mainLayout);

                if(Random.value < m_symmetryProbability){
                    // Reflecting across the x axis places the copy on the other wall with the same
                    // vertical direction and a mirrored spawnUp.
                    layouts.Add(GenerateSymmetricalLayout(mainLayout, Vector3.right));
                }

                return layouts;
            }

            /// <summary>
            /// Two-point spline from the start position, length units along direction.
            /// </summary>
            lemon.BezierSpline GenerateSideSpline(Vector3 initialPosition, Vector3 direction, float length){
                lemon.BezierSpline newSpline = new lemon.BezierSpline();
                newSpline.AddPoint(initialPosition);
                newSpline.AddPoint(initialPosition + direction * length);
                return newSpline;
            }
        }
        
        /// <summary>
        /// Horizontal line just below the ceiling, spawning downward, either centered or as a pair
        /// mirrored about x = 0.
        /// </summary>
        private class CeilingLineLayout : LayoutOption {
            float m_margins;
            float m_maxLength;
            float m_minLength;

            public CeilingLineLayout(float splitProbability, float margins, float minLength, float maxLength) : base(splitProbability) {
                m_margins = margins;
                m_maxLength = maxLength;
                m_minLength = minLength;
            }
            
            protected override List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                float width = scenarioArea.GetWidth();

                float height = width * 0.5f - m_margins;
                Vector3 upDir = Vector3.right;
                if (Random.value < 0.5f) {
                    upDir = -upDir;
                }
                
                // Centered branch, also forced when m_maxLength is near zero: a line of length L
                // starts at -L/2 when moving right or +L/2 when moving left, so a length of 6 runs
                // from -3 to 3 or back.
                if(Random.value < 0.5f || m_maxLength < 0.01f){
                    float length = Mathf.Min(Mathf.Lerp(m_minLength, m_maxLength, 
                           Random.Range(difficulty * 0.5f, difficulty * 1.2f)), 
                            width - m_margins * 2f);

                    float rndSide = Random.value;

                    float xPos = 0f;
                    xPos = -length * 0.5f;
                    if(upDir.x < 0f)
                        xPos = -xPos;
                    
                    Vector3 initialPos = new Vector3(xPos, height, 0f);

                    List<Layout> layouts = new List<Layout>();
                    Layout mainLayout = new Layout(GenerateSideSpline(initialPos, upDir, length), 
                        -Vector3.up);
                    layouts.Add(mainLayout);

                    return layouts;
                } else{
                    // Paired branch: the length is capped at half the width minus both margins so
                    // each line fits in one half of the area.
                    float length = Mathf.Min(Mathf.Lerp(m_minLength, m_maxLength, 
                           Random.Range(difficulty * 0.5f, difficulty * 1.2f)), 
                            width * 0.5f - m_margins * 2f);
                    
                    // Start x lies between the left margin and -length, so a line moving right
                    // ends at or left of 0; width 20, margins 0.2 and length 5 give starts from
                    // -9.8 to -5 and ends from -4.8 to 0.
                    float minX = -(width * 0.5f - m_margins);
                    float maxX = -length;
                    float xPos = Random.Range(minX, maxX);

                    // For a leftward line the start is negated, which keeps it in the right half
                    // and ending at or right of 0.
                    if(upDir.x < 0f)
                        xPos = -xPos;
                    Vector3 initialPos = new Vector3(xPos, height, 0f);
                    
                    List<Layout> layouts = new List<Layout>();
                    Layout mainLayout = new Layout(GenerateSideSpline(initialPos, upDir, length), 
                        -Vector3.up);
                    layouts.Add(mainLayout);
                    // The mirrored copy fills the other half and runs the opposite way.
                    layouts.Add(GenerateSymmetricalLayout(mainLayout, Vector3.right));

                    return layouts;
                }
            }
            
            lemon.BezierSpline GenerateSideSpline(Vector3 initialPosition, Vector3 direction, float length){
                lemon.BezierSpline newSpline = new lemon.BezierSpline();
                newSpline.AddPoint(initialPosition);
                newSpline.AddPoint(initialPosition + direction * length);
                return newSpline;
            }
        }
        
        /// <summary>
        /// Floor counterpart of CeilingLineLayout: lines at the bottom margin spawning upward, and
        /// able to produce single-point splines for zero lengths.
        /// </summary>
        private class FloorLineLayout : LayoutOption {
            float m_margins;
            float m_maxLength;
            float m_minLength;

            public FloorLineLayout(float splitProbability, float margins, float minLength, float maxLength) : base(splitProbability) {
                m_margins = margins;
                m_maxLength = maxLength;
                m_minLength = minLength;
            }
            
            protected override List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                float width = scenarioArea.GetWidth();

                float height = -(width * 0.5f - m_margins);
                Vector3 upDir = Vector3.right;
                if (Random.value < 0.5f) {
                    upDir = -upDir;
                }
                
                // Centered branch; with zero lengths, as in the BounceJumper option built with all
                // zeros, xPos is 0 and the local GenerateSideSpline returns one point at the
                // floor's center.
                if(Random.value < 0.5f){
                    float length = Mathf.Min(Mathf.Lerp(m_minLength, m_maxLength, 
                           Random.Range(difficulty * 0.5f, difficulty * 1.2f)), 
                            width - m_margins * 2f);

                    float rndSide = Random.value;

                    float xPos = 0f;
                    xPos = -length * 0.5f;
                    if(upDir.x < 0f)
                        xPos = -xPos;
                    
                    Vector3 initialPos = new Vector3(xPos, height, 0f);

                    List<Layout> layouts = new List<Layout>();
                    Layout mainLayout = new Layout(GenerateSideSpline(initialPos, upDir, length), 
                        Vector3.up);
                    layouts.Add(mainLayout);

                    return layouts;
                } else{
                    float length = Mathf.Min(Mathf.Lerp(m_minLength, m_maxLength, 
                           Random.Range(difficulty * 0.5f, difficulty * 1.2f)), 
                            width * 0.5f - m_margins * 2f);
                    
                    // Start x ranges over the left half; with zero length maxX is 0, so for
                    // BounceJumper the start is anywhere from the left margin to the center.
                    float minX = -(width * 0.5f - m_margins);
                    float maxX = -length;
                    float xPos = Random.Range(minX, maxX);

                    if(upDir.x < 0f)
                        xPos = -xPos;
                    Vector3 initialPos = new Vector3(xPos, height, 0f);
                    
                    List<Layout> layouts = new List<Layout>();
                    Layout mainLayout;
                    
                    // When the maximum length is near zero the line becomes a single point, which
                    // the mirror below turns into two points placed symmetrically on the floor.
                    if(m_maxLength < 0.01f){
                        lemon.BezierSpline newSpline = new lemon.BezierSpline();
                        newSpline.AddPoint(initialPos);
                        mainLayout = new Layout(newSpline, Vector3.up);
                    } else{
                        mainLayout = new Layout(GenerateSideSpline(initialPos, upDir, length), 
                            Vector3.up);
                    }
                    
                    layouts.Add(mainLayout);
                    layouts.Add(GenerateSymmetricalLayout(mainLayout, Vector3.right));

                    return layouts;
                }
            }
            
            lemon.BezierSpline GenerateSideSpline(Vector3 initialPosition, Vector3 direction, float length){
                lemon.BezierSpline newSpline = new lemon.BezierSpline();
                newSpline.AddPoint(initialPosition);
                // Unlike the other layouts' versions, this one omits the end point for lengths of
                // 0.01 or less, giving a single-point spline.
                if(length > 0.01f){
                    newSpline.AddPoint(initialPosition + direction * length);
                }
                
                return newSpline;
            }
        }

        /// <summary>
        /// Places single-point layouts, preferably on a face or end of the platform nearest a
        /// random point. It passes 0 to the base, so its layouts are never split.
        /// </summary>
        private class CenteredPositionLayout : LayoutOption {
            float m_margins;
            float m_symmetryProbability;
            float m_oppositeProbability;
            bool m_allowOppositesAgainstPlatforms;

            public CenteredPositionLayout(float margins, float symmetryProbability, float oppositeProbability, bool allowOppositesAgainstPlatforms) : base(0f) {
                m_margins = margins;
                m_symmetryProbability = symmetryProbability;
                m_oppositeProbability = oppositeProbability;
                m_allowOppositesAgainstPlatforms = allowOppositesAgainstPlatforms;
            }
            
            protected override List<Layout> GenerateSplinesInternal(ScenarioArea scenarioArea, PlatformSave[] platformList, float difficulty) {
                // Candidate area is 45 percent of the width minus margins, scaled by 0.7: width 20
                // and margins 1 give 8, and coordinates within ±5.6. Half the time the candidate
                // is the origin instead.
                float widthHelf = scenarioArea.m_width * 0.45f - m_margins;
                Vector3 rndPos = new Vector3(Random.Range(-widthHelf, widthHelf), Random.Range(-widthHelf, widthHelf), 0f) * 0.7f;
                
                if(Random.value < 0.5f)
                    rndPos = Vector3.zero;

                Vector3 normal = Vector3.up;
                if(Random.value < 0.5f){
                    normal = -normal;
                }

                PlatformSave nearPlatform = null; 
                // Only platforms whose middle-half segment is closer than widthHelf qualify; the
                // loop keeps the closest one.
                float closestDistance = widthHelf;
                for(int i = 0; i < platformList.Length; i++){
                    PlatformSave platform = platformList[i];
                    // Crossing forward with the platform's up vector gives the direction along the
                    // platform; ±length×0.25 around the center marks the middle half of its
                    // length.
                    Vector3 perp = Vector3.Cross(Vector3.forward, platform.upVector);
                    Vector3 p1 = platform.position + perp * platform.length * 0.25f;
                    Vector3 p2 = platform.position - perp * platform.length * 0.25f;
                    // Platforms are compared by the value lemon.MathUtils.DistanceSegmentPoint
                    // returns for the segment p1–p2 and the candidate.
                    float dist = lemon.MathUtils.DistanceSegmentPoint(p1, p2, rndPos);
                    if(dist < closestDistance){
                        closestDistance = dist;
                        nearPlatform = platform;
                    }
                }

                if(nearPlatform != null){
                    bool sideA = Random.value < 0.5f;
                    if(sideA){
                        // Spawns margins units off one face of the platform, facing out from that
                        // face.
                        rndPos = nearPlatform.position + nearPlatform.upVector * m_margins;
                        normal = nearPlatform.upVector;
                    } else{
                        rndPos = nearPlatform.position - nearPlatform.upVector * m_margins;
                        normal = -nearPlatform.upVector;
                    }

                    bool sideBlocked = false;

                    // The face spot counts as blocked when it is within 1 unit of the area's
                    // square edge or closer than 0.5 to another platform's middle-half segment.
                    if(Mathf.Abs(rndPos.x) > scenarioArea.m_width * 0.5f - 1f
                       || Mathf.Abs(rndPos.y) > scenarioArea.m_width * 0.5f - 1f){
                        sideBlocked = true;
                    } else{
                        for(int i = 0; i < platformList.Length; i++){
                            PlatformSave platform = platformList[i];
                            if(platform == nearPlatform)
                                continue;

                            Vector3 perp = Vector3.Cross(Vector3.forward, platform.upVector);
                            Vector3 p1 = platform.position + perp * platform.length * 0.25f;
                            Vector3 p2 = platform.position - perp * platform.length * 0.25f;
                            float dist = lemon.MathUtils.DistanceSegmentPoint(p1, p2, rndPos);
                            if(dist < 0.5f){
                                sideBlocked = true;
                                break;
                            }
                        }
                    }

                    if(sideBlocked){
                        // Blocked spots move to an end of the platform instead, along its length,
                        // facing outward along it; the offset is length×0.5×margins, so length 4
                        // and margins 1.5 give 3 units.
                        Vector3 platformRight = Vector3.Cross(nearPlatform.upVector, Vector3.forward);
                        if(sideA){
                            rndPos = nearPlatform.position + platformRight * nearPlatform.length * 0.5f * m_margins;
                            normal = platformRight;
                        } else{
                            rndPos = nearPlatform.position - platformRight * nearPlatform.length * 0.5f * m_margins;
                            normal = -platformRight;
                        }
                    }
                } else{
                    float rndRight = Random.value;
                    // With no qualifying platform the spawn point is the origin and the random up
                    // or down normal is kept.
                    rndPos = Vector3.zero;
                }
                
                List<Layout> layouts = new List<Layout>();
                
                // A coin flip that, together with a mostly horizontal normal, selects the first
                // branch below.
                bool hasOpposites = Random.value < 0.5f;
                
                if(nearPlatform != null){
                    // Taken when the spawn faces sideways (|normal.x| above 0.5) or on the coin
                    // flip. Opposite spawns here also require m_allowOppositesAgainstPlatforms,
                    // which among the shown options only the Beamer option sets.
                    if(Mathf.Abs(normal.x) > 0.5f || hasOpposites){
                        lemon.BezierSpline layoutForwardSpline = new lemon.BezierSpline();
                        layoutForwardSpline.AddPoint(rndPos);
                        layouts.Add(new Layout(layoutForwardSpline, normal));

                        bool hasMirrorOpposite = Random.value < m_oppositeProbability && m_allowOppositesAgainstPlatforms;
                        if(hasMirrorOpposite){
                            layoutForwardSpline = new lemon.BezierSpline();
                            // Moves back twice the margin against the normal; for a face spawn
                            // this is the same margin on the platform's other face, e.g. platform
                            // at y 1 with margin 0.8: primary at y 1.8, opposite at y 0.2.
                            Vector3 pos = rndPos - normal * m_margins * 2f;
                            layoutForwardSpline.AddPoint(pos);
                            layouts.Add(new Layout(layoutForwardSpline, -normal));
                        }

                        // The symmetric spawn shifts rndPos itself to the opposite side and faces
                        // -normal.
                        if(Random.value < m_symmetryProbability){
                            rndPos -= normal * m_margins * 2f;
                            layoutForwardSpline = new lemon.BezierSpline();
                            layoutForwardSpline.AddPoint(rndPos);
                            layouts.Add(new Layout(layoutForwardSpline, -normal));
                            
                            if(hasMirrorOpposite){
                                layoutForwardSpline = new lemon.BezierSpline();
                                layoutForwardSpline.AddPoint(rndPos);
                                layouts.Add(new Layout(layoutForwardSpline, -normal));
                            }
                        }
                    } else{
                        // Vertical-facing spawn without the coin flip: one spawn plus, with
                        // m_oppositeProbability, an opposite one, here without checking
                        // m_allowOppositesAgainstPlatforms.
                        lemon.BezierSpline layoutForwardSpline = new lemon.BezierSpline();
                        layoutForwardSpline.AddPoint(rndPos);
                        layouts.Add(new Layout(layoutForwardSpline, normal));
                        if(Random.value < m_oppositeProbability){
                            layoutForwardSpline = new lemon.BezierSpline();
                            Vector3 pos = rndPos - normal * m_margins * 2f;
                            layoutForwardSpline.AddPoint(pos);
                            layouts.Add(new Layout(layoutForwardSpline, -normal));
                        }
                        float discardedRandom = Random.value;
                    }

                } else{
                    // No nearby platform: a spawn at the origin plus, with m_oppositeProbability,
                    // one 2×margins behind it facing the other way.
                    lemon.BezierSpline layoutForwardSpline = new lemon.BezierSpline();
                    layoutForwardSpline.AddPoint(rndPos);
                    layouts.Add(new Layout(layoutForwardSpline, normal));

                    if(Random.value < m_oppositeProbability){
                        layoutForwardSpline = new lemon.BezierSpline();
                        Vector3 pos = rndPos - normal * m_margins * 2f;
                        layoutForwardSpline.AddPoint(pos);
                        layouts.Add(new Layout(layoutForwardSpline, -normal));
                    }
                    float rnd = Random.value;
                }
                
                return layouts;
            }
        }

        /// <summary>
        /// Ranges for spawn density, repetition and timing; GenerateSpawnRates picks values inside
        /// them according to difficulty.
        /// </summary>
        public class SpawnRateOption : BaseRule{
            public class SpawnRate{
                /// <summary>
                /// Enemies per unit of spline length; callers multiply it by the spline's total
                /// distance to get the per-pass count.
                /// </summary>
                public float pointsAlongSplinePerUnit;
                /// <summary>
                /// Passes along the same spline; GenerateEnemyWave multiplies it into
                /// enemiesToSpawn.
                /// </summary>
                public int numSubWaves;
                public float interval;
                public float delayBetweenSubWaves;

                public SpawnRate(float pointsAlongSplinePerUnit, int numSubWaves, float interval, float delayBetweenSubWaves){
                    this.pointsAlongSplinePerUnit = pointsAlongSplinePerUnit;
                    this.numSubWaves = numSubWaves;
                    this.interval = interval;
                    this.delayBetweenSubWaves = delayBetweenSubWaves;
                }
            }

            float m_minPointsAlongSplinePerUnit;
            float m_maxPointsAlongSplinePerUnit;
            int m_minNumSubWaves;
            int m_maxNumSubWaves;
            float m_minInterval;
            float m_maxInterval;
            float m_minDelayBetweenSubWaves;
            float m_maxDelayBetweenSubWaves;

            public SpawnRateOption(float minPointsAlongSplinePerUnit, float maxPointsAlongSplinePerUnit, 
                int minNumSubWaves, int maxNumSubWaves, float minInterval, float maxInterval, 
                float minDelayBetweenSubWaves, float maxDelayBetweenSubWaves){
                m_minPointsAlongSplinePerUnit = minPointsAlongSplinePerUnit;
                m_maxPointsAlongSplinePerUnit = maxPointsAlongSplinePerUnit;
                m_minNumSubWaves = minNumSubWaves;
                m_maxNumSubWaves = maxNumSubWaves;
                m_minInterval = minInterval;
                m_maxInterval = maxInterval;
                m_minDelayBetweenSubWaves = minDelayBetweenSubWaves;
                m_maxDelayBetweenSubWaves = maxDelayBetweenSubWaves;
            }

            public SpawnRate GenerateSpawnRates(float difficulty){
                // Density and sub-wave count rise with difficulty, while interval and delay use
                // the inverse and shrink toward their minimum as difficulty grows.
                float difficultyInv = 1f - difficulty;

                // The t value wanders ±20 percent around difficulty and Mathf.Lerp clamps it, so
                // at difficulty 1 t falls in 0.8..1.2 and often yields exactly the maximum.
                float pointsAlongSplinePerUnit = Mathf.Lerp(m_minPointsAlongSplinePerUnit, m_maxPointsAlongSplinePerUnit, 
                    Random.Range(difficulty * 0.8f, difficulty * 1.2f));
                // Rounded to an integer: a 1..3 range at difficulty 0.5 gives 1.8..2.2, which
                // rounds to 2.
                int numSubWaves = Mathf.RoundToInt(Mathf.Lerp((float)m_minNumSubWaves, (float)m_maxNumSubWaves, 
                    Random.Range(difficulty * 0.8f, difficulty * 1.2f)));
                // At difficulty 0.75 the inverse is 0.25, so t is 0.2..0.3 and an interval range
                // of 0.05..0.3 yields 0.1..0.125.
                float interval = Mathf.Lerp(m_minInterval, m_maxInterval, 
                    Random.Range(difficultyInv * 0.8f, difficultyInv * 1.2f));
                float delayBetweenSubWaves = Mathf.Lerp(m_minDelayBetweenSubWaves, m_maxDelayBetweenSubWaves, 
                    Random.Range(difficultyInv * 0.8f, difficultyInv * 1.2f));

                return new SpawnRate(pointsAlongSplinePerUnit, numSubWaves, interval, delayBetweenSubWaves);
            }
        }

        private abstract class OtherEnemiesConstraint : BaseRule{
            public enum Flexibility{
                Never,
                Rarely,
                Maybe,
                SounsGood,
                Count
            }
        }

        /// <summary>
        /// Main table, searched by GetRandomSpawningOption, GetRandomSpawningOptionByDifficulty and
        /// GetRandomSpawningOptionForEnemy.
        /// </summary>
        private List<SpawningOptions> m_spawningOptions;
        /// <summary>
        /// Extra enemies placed at most once per random pick in survival runs, and the BounceJumper
        /// entry forced by LevelNeedsBouncers.
        /// </summary>
        private List<SpawningOptions> m_spawningExtrasOptions;
        /// <summary>
        /// Boss entries, filled in the constructor.
        /// </summary>
        private List<SpawningOptions> m_spawningBossesOptions;
        /// <summary>
        /// Maps a base type to its mega type; survival generation swaps only types found here.
        /// </summary>
        private Dictionary<Enemy.Type, Enemy.Type> m_megaVersionOfEnemies;
        /// <summary>
        /// Groups of enemy types; a themed survival run draws every wave's enemy from one group.
        /// </summary>
        private List<Enemy.Type[]> m_viableThemeEnemies;

        /// <summary>
        /// Builds all tables. Argument order is CenteredPositionLayout(margins, symmetry, opposite,
        /// allowOpposites), SidesLineLayout(split, margins, symmetry, minLength, maxLength),
        /// CeilingLineLayout and FloorLineLayout(split, margins, minLength, maxLength), and
        /// SpawnRateOption(min and max per unit, sub-waves, interval, delay).
        /// </summary>
        public EnemySpawnerGenerator(){
            m_spawningOptions = new List<SpawningOptions>();

            SpawningOptions option1 = new SpawningOptions(Enemy.Type.SeekingMine, 0f);
            option1.AddLayoutOption(new CenteredPositionLayout(0.2f, 0.8f, 0.3f, false), 10);
            option1.AddLayoutOption(new SidesLineLayout(0.2f, 0.2f, 0.7f, 4f, 10f), 50);
            option1.AddLayoutOption(new CeilingLineLayout(0.2f, 0.2f, 4f, 10f), 60);
            // Two to five enemies per unit, one to three passes, 0.05 to 0.3 seconds apart, 0.5 to
            // 3 seconds between passes.
            option1.AddSpawnRateOption(new SpawnRateOption(2f, 5f, 1, 3, 0.05f, 0.3f, 0.5f, 3f), 10);
            m_spawningOptions.Add(option1);
            // Setting survivalInfo after Add still affects the entry, because the list holds a
            // reference to the same SpawningOptions object.
            option1.survivalInfo.waitTimeForNextEnemy = 0.1f;

            SpawningOptions option2 = new SpawningOptions(Enemy.Type.Ninja, 0.3f);
            option2.AddLayoutOption(new SidesLineLayout(0f, 0.1f, 0.5f, 0.5f, 2.5f), 50);
            option2.AddLayoutOption(new CeilingLineLayout(0f, 0.1f, 0.5f, 2.5f), 60);
            option2.AddSpawnRateOption(new SpawnRateOption(1f, 4f, 1, 2, 0f, 0f, 8f, 10f), 10);
            m_spawningOptions.Add(option2);
            option2.survivalInfo.waitTimeForNextEnemy = 0.3f;

            SpawningOptions option3 = new SpawningOptions(Enemy.Type.BubbleCell, 0.4f);
            option3.AddLayoutOption(new CenteredPositionLayout(1f, 0.7f, 0f, false), 10);
            option3.AddLayoutOption(new SidesLineLayout(0.2f, 0.8f, 0.15f, 1f, 5f), 50);
            option3.AddLayoutOption(new CeilingLineLayout(0.2f, 0.8f, 1f, 5f), 60);
            option3.AddSpawnRateOption(new SpawnRateOption(0.2f, 0.7f, 1, 3, 0.05f, 1f, 2f, 5f), 10);
            m_spawningOptions.Add(option3);
            option3.survivalInfo.waitTimeForNextEnemy = 0.8f;

            SpawningOptions option4 = new SpawningOptions(Enemy.Type.CeilingBall, 0.45f);
            option4.AddLayoutOption(new CenteredPositionLayout(1.1f, 0.8f, 0f, false), 10);
            // Zero density leaves the per-pass count at its minimum, which is 1 for the
            // single-point splines this layout makes, so each spawn point gets one ball per pass.
            option4.AddSpawnRateOption(new SpawnRateOption(0f, 0f, 1, 1, 0f, 0f, 0f, 0f), 10);
            m_spawningOptions.Add(option4);
            option4.survivalInfo.waitTimeForNextEnemy = 0.2f;

            // A second CeilingBall entry, so GetRandomSpawningOption picks that type through two
            // of the twelve main entries, and GetRandomSpawningOptionForEnemy chooses between
            // both.
            SpawningOptions option5 = new SpawningOptions(Enemy.Type.CeilingBall, 0.5f);
            option5.AddLayoutOption(new CeilingLineLayout(0.1f, 1.2f, 2f, 5f), 60);
            option5.AddSpawnRateOption(new SpawnRateOption(0.5f, 1f, 1, 1, 0.05f, 0.3f, 3.5f, 5f), 10);
            m_spawningOptions.Add(option5);
            option5.survivalInfo.waitTimeForNextEnemy = 0.2f;

            SpawningOptions option6 = new SpawningOptions(Enemy.Type.Ghost, 0.5f);
            option6.AddLayoutOption(new CenteredPositionLayout(0.5f, 0.4f, 0f, false), 10);
            option6.AddLayoutOption(new SidesLineLayout(0.2f, 0.5f, 0.9f, 5f, 10f), 50);
            option6.AddLayoutOption(new CeilingLineLayout(0.2f, 0.5f, 5f, 10f), 60);
            option6.AddSpawnRateOption(new SpawnRateOption(3f, 5f, 1, 3, 0.05f, 0.3f, 0.5f, 5f), 10);
            m_spawningOptions.Add(option6);
            option6.survivalInfo.waitTimeForNextEnemy = 0.6f;

            SpawningOptions option7 = new SpawningOptions(Enemy.Type.Targeter, 0.6f);
            option7.AddLayoutOption(new CenteredPositionLayout(1f, 0.8f, 0.2f, false), 40);
            option7.AddLayoutOption(new SidesLineLayout(0.2f, 0.2f, 0.3f, 2f, 10f), 20);
            option7.AddLayoutOption(new CeilingLineLayout(0.2f, 0.2f, 2f, 10f), 60);
            option7.AddSpawnRateOption(new SpawnRateOption(0.5f, 5f, 1, 3, 0.05f, 1.5f, 0.5f, 5f), 10);
            m_spawningOptions.Add(option7);
            option7.survivalInfo.waitTimeForNextEnemy = 0.3f;

            SpawningOptions option8 = new SpawningOptions(Enemy.Type.PiercingArrows, 0.8f);
            
            option8.AddLayoutOption(new CenteredPositionLayout(0.2f, 0.8f, 0.1f, false), 10);
            option8.AddLayoutOption(new SidesLineLayout(0.2f, 0.2f, 0.7f, 2f, 4f), 50);
            option8.AddLayoutOption(new CeilingLineLayout(0.2f, 0.2f, 2f, 5f), 60);
            option8.AddSpawnRateOption(new SpawnRateOption(1.5f, 3f, 1, 3, 0.05f, 0.3f, 1.5f, 5f), 10);
            m_spawningOptions.Add(option8);
            option8.survivalInfo.waitTimeForNextEnemy = 0.6f;

            SpawningOptions option9 = new SpawningOptions(Enemy.Type.Missle, 0.8f);
            option9.AddLayoutOption(new CenteredPositionLayout(0.2f, 0.7f, 0.1f, false), 10);
            option9.AddLayoutOption(new SidesLineLayout(0.2f, 0.2f, 0.7f, 1.5f, 4f), 50);
            option9.AddLayoutOption(new CeilingLineLayout(0.2f, 0.2f, 2f, 10f), 60);
            option9.AddSpawnRateOption(new SpawnRateOption(1.5f, 5f, 1, 3, 0.05f, 0.3f, 0.5f, 3f), 10);
            m_spawningOptions.Add(option9);
            option9.survivalInfo.waitTimeForNextEnemy = 0.6f;

            SpawningOptions option10 = new SpawningOptions(Enemy.Type.MinigunSquared, 0.9f);
            option10.AddLayoutOption(new CenteredPositionLayout(1f, 0.7f, 0f, false), 10);
            option10.AddLayoutOption(new SidesLineLayout(0.2f, 1f, 0.5f, 1f, 4f), 50);
            option10.AddLayoutOption(new CeilingLineLayout(0.2f, 1f, 1f, 4f), 60);
            option10.AddSpawnRateOption(new SpawnRateOption(0.2f, 1.2f, 1, 3, 0.5f, 2f, 0.5f, 4f), 10);
            m_spawningOptions.Add(option10);
            option10.survivalInfo.waitTimeForNextEnemy = 0.9f;

            SpawningOptions option11 = new SpawningOptions(Enemy.Type.Beamer, 0.9f);
            option11.AddLayoutOption(new CenteredPositionLayout(0.8f, 0.2f, 0.4f, true), 10);
            // The only shown option passing true for allowOppositesAgainstPlatforms, permitting
            // spawns on both faces of a platform.
            option11.AddSpawnRateOption(new SpawnRateOption(0.01f, 0.01f, 1, 1, 0f, 0f, 0.5f, 3f), 10);
            m_spawningOptions.Add(option11);
            option11.survivalInfo.waitTimeForNextEnemy = 0.1f;
            
            SpawningOptions option12 = new SpawningOptions(Enemy.Type.Flocker, 0.95f);
            option12.AddLayoutOption(new CenteredPositionLayout(0.2f, 0.7f, 0.1f, false), 10);
            option12.AddLayoutOption(new SidesLineLayout(0.2f, 0.2f, 0.7f, 2.5f, 5f), 50);
            option12.AddLayoutOption(new CeilingLineLayout(0.2f, 0.2f, 3f, 10f), 60);
            option12.AddSpawnRateOption(new SpawnRateOption(2f, 10f, 1, 3, 0.05f, 0.3f, 0.5f, 3f), 10);
            m_spawningOptions.Add(option12);
            option12.survivalInfo.waitTimeForNextEnemy = 0.5f;
            
            m_spawningExtrasOptions = new List<SpawningOptions>();
            
            SpawningOptions extraOption1 = new SpawningOptions(Enemy.Type.SuperBomb, 0.5f);
            // The integer 2 converts to the float margins parameter.
            extraOption1.AddLayoutOption(new CenteredPositionLayout(2, 0.1f, 0f, false), 10);
            extraOption1.AddSpawnRateOption(new SpawnRateOption(0.1f, 0.1f, 1, 1, 0.010f, 0.010f, 10f, 20f), 10);
            m_spawningExtrasOptions.Add(extraOption1);
            
            SpawningOptions extraOption2 = new SpawningOptions(Enemy.Type.BounceJumper, 0.5f);
            // All-zero floor layout: as traced in FloorLineLayout, this yields one point at the
            // floor's center or two mirrored floor points.
            extraOption2.AddLayoutOption(new FloorLineLayout(0f, 0f, 0f, 0f), 10);
            // The huge delay range makes the survival waveGap (2 + delay) × 8..35 enormous, so the
            // budget formula there rounds the sub-wave count down to its minimum of 1.
            extraOption2.AddSpawnRateOption(new SpawnRateOption(0.2f, 0.5f, 1, 1, 0.010f, 0.010f, 10000f, 200000f), 10);
            m_spawningExtrasOptions.Add(extraOption2);
             
            
            m_spawningBossesOptions = new List<SpawningOptions>();
            SpawningOptions boss1 = new SpawningOptions(Enemy.Type.DasherBoss, 1f);
            boss1.AddLayoutOption(new CenteredPositionLayout(1.5f, 0.1f, 0f, false), 10);
            boss1.AddSpawnRateOption(new SpawnRateOption(0f, 0f, 1, 1, 0f, 0f, 0f, 0f), 10);
            m_spawningBossesOptions.Add(boss1);
            
            SpawningOptions boss2 = new SpawningOptions(Enemy.Type.SuddenBombBoss, 0.9f);
            boss2.AddLayoutOption(new CenteredPositionLayout(1.5f, 0.1f, 0f, false), 10);
            boss2.AddSpawnRateOption(new SpawnRateOption(0f, 0f, 1, 1, 0f, 0f, 0f, 0f), 10);
            m_spawningBossesOptions.Add(boss2);
            
            // Every type listed must also have an entry in m_spawningOptions, since
            // GetRandomSpawningOptionForEnemy indexes the list of matches and an empty list makes
            // that index throw.
            m_viableThemeEnemies = new List<Enemy.Type[]>();
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Ninja});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Missle, Enemy.Type.Targeter});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.CeilingBall, Enemy.Type.BubbleCell});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Missle, Enemy.Type.Ninja});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.CeilingBall, Enemy.Type.Ghost, Enemy.Type.Targeter});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Missle, Enemy.Type.MinigunSquared});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Flocker, Enemy.Type.Targeter});
            m_viableThemeEnemies.Add(new[]{Enemy.Type.Flocker, Enemy.Type.Ninja});
            
            // create list of mega versions
            m_megaVersionOfEnemies = new Dictionary<Enemy.Type, Enemy.Type>();
            // Survival generation swaps Ninja and Missle for these types on some even-numbered
            // waves.
            m_megaVersionOfEnemies.Add(Enemy.Type.Ninja, Enemy.Type.MegaNinja);
            m_megaVersionOfEnemies.Add(Enemy.Type.Missle, Enemy.Type.MegaMissile);
        }

        /// <summary>
        /// Adds rounds of waves until the latest end time reaches a random duration, raising
        /// difficulty by 0.1 per round, then may add one closing wave.
        /// </summary>
        public List<EnemyStage.EnemyWave> GenerateRandomEnemies(ScenarioArea scenarioArea, float initDifficulty, 
            float minDuration, float maxDuration){

            PlatformSave[] platformList;
            // Platforms come from the scenario's platform component when present, otherwise from
            // DrawablePlatform objects found in the scene.
            if(scenarioArea.c_scenarioPlatforms != null){
                platformList = scenarioArea.c_scenarioPlatforms.GetPlatformList();
            } else{
                platformList = GeneratePlatformListFromDrawablePlatforms();
            }

            List<EnemyStage.EnemyWave> randomWaves = new List<EnemyStage.EnemyWave>();

            float difficultyRnd = initDifficulty;
            float currentDuration = 0;
            // Target length of the sequence; the loop ends once currentDuration, the latest wave
            // end time, reaches it.
            float duration = UnityEngine.Random.Range(minDuration, maxDuration);

            EnemyStage.EnemyWave oldWave = null;

            float lastSplineStartTime = 0f;
            float splineDuration = 0f;
            float intervalBetweenSpline = 0f;
            
            float lastWaveEndTime = 0f;
            
            while(currentDuration < duration){
                // calc wave start time
                float currentDifficulty = 1f - difficultyRnd;

                // Earliest overlapping start: the previous wave's start plus the length of one of
                // its passes.
                float startSplineRnd = lastSplineStartTime + intervalBetweenSpline;
                // Despite its name this is an absolute start time. Low difficulty pushes it toward
                // currentDuration, after everything scheduled so far; high difficulty pulls it
                // toward startSplineRnd, overlapping the previous wave.
                float gapBetweenWavesRnd = Mathf.Lerp(startSplineRnd, currentDuration, 
                    UnityEngine.Random.Range(currentDifficulty * 0.8f, currentDifficulty * 1.2f));
                // Extra offset from -3 to +10 seconds; at difficulty 0.2 the inverse is 0.8, t is
                // 0.64..0.96, and the offset is 5.3..9.5 seconds, while at difficulty 1 it is
                // exactly -3.
                gapBetweenWavesRnd += Mathf.Lerp(-3f, 10f, 
                    UnityEngine.Random.Range(currentDifficulty * 0.8f, currentDifficulty * 1.2f));
                
                // The first round starts no later than 1.5 seconds.
                if(currentDuration < 0.1f){
                    gapBetweenWavesRnd = Mathf.Min(gapBetweenWavesRnd, 1.5f);
                }

                // calc paths
                SpawningOptions randomSpawningOption = GetRandomSpawningOption();
                // The enemy entry is picked uniformly from the main table, then a layout and a
                // rate rule by weight within that entry.
                LayoutOption randomLayoutOption = randomSpawningOption.GetRandomLayoutOption();
                SpawnRateOption randomSpawnRateOption = randomSpawningOption.GetRandomSpawnRateOption();
                SpawnRateOption.SpawnRate randomSpawnRates = randomSpawnRateOption.GenerateSpawnRates(difficultyRnd);

                // Every spline of this round shares the same start time and rates, so mirrored or
                // split lines spawn together.
                List<LayoutOption.Layout> splines = randomLayoutOption.GenerateSplines(scenarioArea, platformList, difficultyRnd);

                for(int i = 0; i < splines.Count; i++){
                    LayoutOption.Layout layout = splines[i];
                    layout.spline.ComputeSplineDistances();
                    float splineTotalDistance = layout.spline.GetTotalDistance();
                    int minPoints = 2;
                    // Single-point splines have no length, so a pseudo-length of 5×difficulty
                    // stands in: at difficulty 0.6 that is 3, and 2 enemies per unit give 6; the
                    // floor drops from 2 to 1.
                    if(layout.spline.m_points.Count == 1){
                        splineTotalDistance = 5f * difficultyRnd;
                        minPoints = 1;
                    }

                    // A spline of length 8 at 2.5 per unit gives 20 enemies per pass.
                    int pointsAlongSpline = Mathf.Max(minPoints, Mathf.RoundToInt(randomSpawnRates.pointsAlongSplinePerUnit * splineTotalDistance));
                    
                    // create wave
                    oldWave = GenerateEnemyWave(randomSpawningOption.enemyType, pointsAlongSpline, randomSpawnRates.numSubWaves, 
                        layout.spawnUp, gapBetweenWavesRnd, randomSpawnRates.interval, randomSpawnRates.delayBetweenSubWaves, layout.spline);
                    
                    randomWaves.Add(oldWave);
                    
                    lastSplineStartTime = oldWave.startTime;
                    splineDuration = WaveDuration(oldWave);
                    // Length of one pass of this wave, used next round to place the earliest
                    // overlapping start.
                    intervalBetweenSpline = splineDuration / randomSpawnRates.numSubWaves;
                    lastWaveEndTime = lastSplineStartTime + splineDuration;
                    // Only grows, so waves starting early never shorten the schedule.
                    currentDuration = Mathf.Max(currentDuration, lastWaveEndTime);
                }
                
                // ramp up difficulty
                difficultyRnd = Mathf.Min(1f, difficultyRnd + 0.1f);
            }

            // Requires at least one wave from the loop, since oldWave is read here. A closing wave
            // follows when the last wave had more than one pass, which makes enemiesToSpawn exceed
            // pointsAlongSpline, or on a 30 percent chance.
            if(oldWave.enemySpawner.enemiesToSpawn > oldWave.enemySpawner.pointsAlongSpline || UnityEngine.Random.value < 0.3f){
                // The closing wave runs at 0.2 more difficulty, capped at 1.
                difficultyRnd = Mathf.Min(1f, difficultyRnd + 0.2f);
                
                SpawningOptions randomSpawningOption = GetRandomSpawningOption();
                LayoutOption randomLayoutOption = randomSpawningOption.GetRandomLayoutOption();
                SpawnRateOption randomSpawnRateOption = randomSpawningOption.GetRandomSpawnRateOption();
                SpawnRateOption.SpawnRate randomSpawnRates = randomSpawnRateOption.GenerateSpawnRates(difficultyRnd);
            
                List<LayoutOption.Layout> splines = randomLayoutOption.GenerateSplines(scenarioArea, platformList, difficultyRnd);
            
                // Starts before the last wave ends: end 40, density 2 and interval 0.2 give 40 - 1
                // - 1.2 = 37.8.
                float waveFinalStartTime = lastWaveEndTime - 1f - randomSpawnRates.pointsAlongSplinePerUnit * 3f * randomSpawnRates.interval;

                for(int i = 0; i < splines.Count; i++){
                    LayoutOption.Layout layout = splines[i];
                    layout.spline.ComputeSplineDistances();
                    float splineTotalDistance = layout.spline.GetTotalDistance();
                    if(layout.spline.m_points.Count == 1){
                        // Single-point splines get a random pseudo-length of 1 to 5 times
                        // difficulty.
                        splineTotalDistance = UnityEngine.Random.Range(1f, 5f) * difficultyRnd;
                    }
                    // At least one enemy; the closing wave always has a single pass.
                    int pointsAlongSpline = Mathf.RoundToInt(Mathf.Max(1, randomSpawnRates.pointsAlongSplinePerUnit * splineTotalDistance));
            
                    // create wave
                    oldWave = GenerateEnemyWave(randomSpawningOption.enemyType, pointsAlongSpline, 1, layout.spawnUp, 
                        waveFinalStartTime, randomSpawnRates.interval, randomSpawnRates.delayBetweenSubWaves, layout.spline);

                    randomWaves.Add(oldWave);
                    
                    lastSplineStartTime = oldWave.startTime;
                    splineDuration = WaveDuration(oldWave);
                    lastWaveEndTime = lastSplineStartTime + splineDuration;
                    currentDuration = Mathf.Max(currentDuration, lastWaveEndTime);
                }
            }
            
            return randomWaves;
        }

        /// <summary>
        /// Builds 25 waves from a seed, spacing them with fixed increments instead of measured
        /// durations.
        /// </summary>
        public List<EnemyStage.EnemyWave> GenerateRandomSurvivalEnemies(ScenarioArea scenarioArea, int seed){
            // Every later draw in this method, including those inside the layout and rate options,
            // comes from this seeded sequence, so adding, removing or reordering any draw changes
            // what a given seed produces.
            UnityEngine.Random.InitState(seed);

            PlatformSave[] platformList;
            if(scenarioArea.c_scenarioPlatforms != null){
                platformList = scenarioArea.c_scenarioPlatforms.GetPlatformList();
            } else{
                platformList = GeneratePlatformListFromDrawablePlatforms();
            }

            List<EnemyStage.EnemyWave> randomWaves = new List<EnemyStage.EnemyWave>();

            // Difficulty selects which enemy entries qualify; complexity drives rates and layouts.
            // Both start low and ramp up per wave.
            float difficultyRnd = UnityEngine.Random.Range(0.5f, 0.8f);
            float complexityRnd = UnityEngine.Random.Range(0.1f, 0.3f);
            
            int themeIndex = -1;
            int themeEnemiesCount = -1;
            // Thirty percent of runs pick a theme group and draw every wave's enemy from it.
            if(UnityEngine.Random.value < 0.3f){
                themeIndex = UnityEngine.Random.Range(0, m_viableThemeEnemies.Count);
                themeEnemiesCount = m_viableThemeEnemies[themeIndex].Length;
            }
            
            
            // Time budget in the sub-wave formula: 10 enemies at 0.2 seconds plus a 40-second gap
            // give 2000/42 ≈ 47.6, rounded to 48 passes.
            float survivalTimesWaveFactor = 2000f;
            int numWaves = 25;
            // Set once a random extra enemy is placed, so at most one is drawn that way per run.
            bool waveWithBombsPlaced = false;
            
            // First wave starts 0.3 to 0.8 seconds in.
            float wavesStartTime = UnityEngine.Random.Range(0.3f, 0.8f);

            bool hasPlacedBouncers = false;

            // Count serves as a "no previous enemy" marker.
            Enemy.Type prevEnemyType = Enemy.Type.Count;
            
            for(int i = 0; i < numWaves; i++){
                
                // Only even-numbered waves, four percent each, and only until one has been placed.
                bool spawnSpecialEnemy = !waveWithBombsPlaced && (i % 2 == 0 && UnityEngine.Random.value < 0.04f);
                if(spawnSpecialEnemy){
                    // Special waves advance the clock slightly; ordinary waves advance by phase:
                    // waves 1–5 add 0.2–0.8, waves 6–15 add 2–8, and later waves add i×0.1–1.5,
                    // e.g. 2–30 seconds at wave 20.
                    wavesStartTime += UnityEngine.Random.Range(0.2f, 2f);
                } else{
                    if(i > 15){
                        wavesStartTime += i * UnityEngine.Random.Range(0.1f, 1.5f);
                    } else if(i > 5){
                        wavesStartTime += UnityEngine.Random.Range(2f, 8f);
                    } else if (i > 0){
                        wavesStartTime += UnityEngine.Random.Range(0.2f, 0.8f);
                    }
                }

                SpawningOptions randomSpawningOption;
                
                if(themeIndex == -1){
                    // Lower bound of the allowed rating range: with difficulty 0.6 the draw is in
                    // -0.6..0.3, so two thirds of the time it clamps to 0 and every entry up to
                    // 0.6 qualifies.
                    float difficultyCeil = Mathf.Max(0f, UnityEngine.Random.Range(-difficultyRnd, difficultyRnd * 0.5f));
                    randomSpawningOption = GetRandomSpawningOptionByDifficulty(difficultyCeil, difficultyRnd);
                } else{
                    Enemy.Type enemyType = m_viableThemeEnemies[themeIndex][UnityEngine.Random.Range(0, themeEnemiesCount)];
                    randomSpawningOption = GetRandomSpawningOptionForEnemy(enemyType);
                }

                // A special wave replaces the regular pick, though the regular pick has already
                // consumed random draws.
                if(spawnSpecialEnemy){
                    waveWithBombsPlaced = true;
                    randomSpawningOption = GetRandomExtraSpawningOption();
                    if(randomSpawningOption.enemyType == Enemy.Type.BounceJumper){
                        hasPlacedBouncers = true;
                    }
                }

                // Checked each wave until a BounceJumper wave exists; when needed, the current
                // wave becomes that wave and is handled as special, so it does not advance the
                // clock.
                if(!hasPlacedBouncers && LevelNeedsBouncers(scenarioArea)){
                    spawnSpecialEnemy = true;
                    randomSpawningOption = GetExtraSpawningOptionForEnemy(Enemy.Type.BounceJumper);
                    hasPlacedBouncers = true;
                }
                
                // The spawned type may become its mega version below, but the option, its rates,
                // survivalInfo and prevEnemyType stay tied to the base type.
                Enemy.Type spawningEnemy = randomSpawningOption.enemyType;

                bool isMega = false;
                // Even-numbered waves, 35 percent, only for types with a mega mapping; Random here
                // is UnityEngine.Random, the same seeded generator.
                if(i % 2 == 0 && Random.value < 0.35f && m_megaVersionOfEnemies.ContainsKey(spawningEnemy)){
                    spawningEnemy = m_megaVersionOfEnemies[spawningEnemy];
                    isMega = true;
                }

                // need to now if previous enemy type in case of same type to increase the gap a an extra of 0.5x gap.
                LayoutOption randomLayoutOption = randomSpawningOption.GetRandomLayoutOption();
                // Rates and layouts use complexity rather than difficulty, so layouts start short
                // and sparse even when tougher enemy types are picked.
                SpawnRateOption randomSpawnRateOption = randomSpawningOption.GetRandomSpawnRateOption();
                SpawnRateOption.SpawnRate randomSpawnRates = randomSpawnRateOption.GenerateSpawnRates(complexityRnd);

                List<LayoutOption.Layout> splines = randomLayoutOption.GenerateSplines(scenarioArea, platformList, complexityRnd);

                // Pause after each pass, passed to GenerateEnemyWave as the after-spline delay: a
                // 2-second sub-wave delay gives 4 × 8..35 = 32..140 seconds.
                float waveGap = (2f + randomSpawnRates.delayBetweenSubWaves) * UnityEngine.Random.Range(8f, 35f);
                
                // Start time shared by this wave's layouts for Beamer and Ninja, which skip the
                // update below and so spawn all layouts together; other types start each layout at
                // the running clock.
                float originalWavesStartTime = wavesStartTime;
                
                for(int i2 = 0; i2 < splines.Count; i2++){
                    LayoutOption.Layout layout = splines[i2];

                    // Repeating the previous enemy type during the first five waves adds half the
                    // sub-wave delay before each layout.
                    if(!spawnSpecialEnemy && prevEnemyType == randomSpawningOption.enemyType && i < 5){
                        wavesStartTime += randomSpawnRates.delayBetweenSubWaves * 0.5f;
                    }
                    
                    if(randomSpawningOption.enemyType != Enemy.Type.Beamer && randomSpawningOption.enemyType != Enemy.Type.Ninja){
                        originalWavesStartTime = wavesStartTime;
                    }

                    layout.spline.ComputeSplineDistances();
                    float splineTotalDistance = layout.spline.GetTotalDistance();
                    int minPoints = 2;
                    if(layout.spline.m_points.Count == 1){
                        splineTotalDistance = 5f * complexityRnd;
                        minPoints = 1;
                    }

                    // Same pseudo-length rule for single points as in GenerateRandomEnemies, using
                    // complexity: 0.2 complexity gives 1 unit.
                    int pointsAlongSpline = Mathf.Max(minPoints, Mathf.RoundToInt(randomSpawnRates.pointsAlongSplinePerUnit * splineTotalDistance));

                    if(isMega){
                        // Mega waves use 70 percent of the count, rounded up: 7 becomes 5.
                        pointsAlongSpline = Mathf.CeilToInt(pointsAlongSpline * 0.7f);
                    }
                    
                    // The integer Random.Range excludes 8, so the rule's pass count is multiplied
                    // by 5, 6 or 7; in 70 percent of cases the time-budget formula replaces it.
                    int numSubWaves = Mathf.Max(1, randomSpawnRates.numSubWaves * UnityEngine.Random.Range(5, 8));
                    if(UnityEngine.Random.value < 0.7f){
                        numSubWaves = Mathf.Max(1, Mathf.RoundToInt(survivalTimesWaveFactor / (pointsAlongSpline * 
                                                                                               randomSpawnRates.interval + waveGap)));
                    }
                    
                    // create wave
                    EnemyStage.EnemyWave wave = GenerateEnemyWave(spawningEnemy, pointsAlongSpline, numSubWaves, 
                        layout.spawnUp, originalWavesStartTime, randomSpawnRates.interval, waveGap, layout.spline);
                    
                    randomWaves.Add(wave);

                    if(!spawnSpecialEnemy){
                        // After each ordinary layout the clock moves by the enemy's wait time plus
                        // 0.2 per enemy, counting at most 10: a Ninja wave of 6 adds 0.3 + 1.2 =
                        // 1.5 seconds.
                        wavesStartTime += randomSpawningOption.survivalInfo.waitTimeForNextEnemy + Mathf.Min(pointsAlongSpline, 10) * 0.2f;
                        if(isMega){
                            // Mega waves add another second plus one and a half intervals.
                            wavesStartTime += 1f + randomSpawnRates.interval *1.5f;
                        }
                    }
                    prevEnemyType = randomSpawningOption.enemyType;
                }
                
                // ramp up difficulty
                complexityRnd = Mathf.Min(1f, complexityRnd + 1f / numWaves * UnityEngine.Random.Range(0.6f, 1.8f));
                // Each wave adds 1/25 × 0.5..1.2 (0.02 to 0.048) to difficulty and, above, 1/25 ×
                // 0.6..1.8 to complexity, both capped at 1.
                difficultyRnd = Mathf.Min(1f, difficultyRnd + 1f / numWaves * UnityEngine.Random.Range(0.5f, 1.2f));
            }

            // Reseeds from elapsed real time in milliseconds so random draws after this method no
            // longer follow the fixed seed.
            Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 1000f));
            
            return randomWaves;
        }

        public SpawningOptions GetRandomSpawningOption(){
            // Uniform over entries, so a type with two entries is twice as likely to be picked.
            int rndEnemy = UnityEngine.Random.Range(0, m_spawningOptions.Count);
            return m_spawningOptions[rndEnemy];
        }
        
        public SpawningOptions GetRandomExtraSpawningOption(){
            int rndEnemy = UnityEngine.Random.Range(0, m_spawningExtrasOptions.Count);
            return m_spawningExtrasOptions[rndEnemy];
        }

        /// <summary>
        /// Requires at least one extra entry of the given type; with none, Random.Range returns 0
        /// and indexing the empty list throws.
        /// </summary>
        public SpawningOptions GetExtraSpawningOptionForEnemy(Enemy.Type enemyType){
            List<SpawningOptions> validOptions = new List<SpawningOptions>(); 
            
            for(int i = 0; i < m_spawningExtrasOptions.Count; i++){
                SpawningOptions spawningOptions = m_spawningExtrasOptions[i];
                if(spawningOptions.enemyType == enemyType){
                    validOptions.Add(spawningOptions);
                }
            }
            
            int rndEnemy = UnityEngine.Random.Range(0, validOptions.Count);
            return validOptions[rndEnemy];
        }

        public SpawningOptions GetRandomSpawningOptionByDifficulty(float minDifficulty, float maxDifficulty){
            List<SpawningOptions> validOptions = new List<SpawningOptions>(); 
            
            for(int i = 0; i < m_spawningOptions.Count; i++){
                SpawningOptions spawningOptions = m_spawningOptions[i];
                // Both bounds are inclusive, so a range of 0.5..0.5 still matches the entries
                // rated 0.5.
                if(spawningOptions.waveDifficulty >= minDifficulty && spawningOptions.waveDifficulty <= maxDifficulty){
                    validOptions.Add(spawningOptions);
                }
            }

            // An empty match list falls back to any main entry instead of failing.
            if(validOptions.Count == 0){
                return GetRandomSpawningOption();
            }
            
            int rndEnemy = UnityEngine.Random.Range(0, validOptions.Count);
            return validOptions[rndEnemy];
        }
        
        /// <summary>
        /// Requires at least one main entry of the given type; themed runs rely on every theme type
        /// having one.
        /// </summary>
        public SpawningOptions GetRandomSpawningOptionForEnemy(Enemy.Type enemyType){
            List<SpawningOptions> validOptions = new List<SpawningOptions>(); 
            
            for(int i = 0; i < m_spawningOptions.Count; i++){
                SpawningOptions spawningOptions = m_spawningOptions[i];
                if(spawningOptions.enemyType == enemyType){
                    validOptions.Add(spawningOptions);
                }
            }
            
            int rndEnemy = UnityEngine.Random.Range(0, validOptions.Count);
            return validOptions[rndEnemy];
        }

        /// <summary>
        /// Fallback platform source: copies the platformSave of each DrawablePlatform that
        /// FindObjectsOfType returns, giving an empty array if there are none.
        /// </summary>
        PlatformSave[] GeneratePlatformListFromDrawablePlatforms(){
            DrawablePlatform[] platforms = GameObject.FindObjectsOfType<DrawablePlatform>();
            
            PlatformSave[] platformList = new PlatformSave[platforms.Length];
            for(int i = 0; i < platforms.Length; i++){
                platformList[i] = platforms[i].platformSave;
            }
            
            return platformList;
        }
        
        /// <summary>
        /// Packs one wave; the total count is points per pass times passes, e.g. 6 × 3 = 18, and
        /// delayAfterSpline becomes the spawner's delayAfterSplineCompleted.
        /// </summary>
        public EnemyStage.EnemyWave GenerateEnemyWave(Enemy.Type enemyType, int pointsAlongSpline, int numSubWaves, Vector3 spawnUp, float startTime, 
            float interval, float delayAfterSpline, lemon.BezierSpline spline){
            EnemyStage.EnemyWave outputWave = new EnemyStage.EnemyWave();
            outputWave.enemySpawner = new EnemySpawner();
            outputWave.enemySpawner.enemyType = enemyType;
            outputWave.enemySpawner.pointsAlongSpline = pointsAlongSpline;

            outputWave.enemySpawner.enemiesToSpawn = pointsAlongSpline * numSubWaves;
            
            outputWave.enemySpawner.spawnUp = spawnUp;
            outputWave.startTime = startTime;
            outputWave.enemySpawner.interval = interval;
            outputWave.enemySpawner.delayAfterSplineCompleted = delayAfterSpline;
            outputWave.enemySpawner.spawnSpline = spline;

            return outputWave;
        }
        
        float WaveDuration(EnemyStage.EnemyWave wave){
            // Spawn time is units to spawn times the interval, plus one delay per pass, computed
            // as units divided by points per pass.
            float duration = wave.enemySpawner.GetEnemyUnitsToSpawn() * wave.enemySpawner.interval;
            // If GetEnemyUnitsToSpawn returns 18 with 6 points per pass, an interval of 0.2 and a
            // delay of 2, the duration is 3.6 + 6 = 9.6 seconds.
            duration += wave.enemySpawner.delayAfterSplineCompleted * (wave.enemySpawner.GetEnemyUnitsToSpawn()) / wave.enemySpawner.pointsAlongSpline;
            return duration;
        }

        /// <summary>
        /// Returns true when the level has no platforms or none that lies below y = 0 with a mostly
        /// vertical up vector; survival generation then forces a BounceJumper wave.
        /// </summary>
        private bool LevelNeedsBouncers(ScenarioArea scenarioArea){
            PlatformSave[] platformList;
            if(scenarioArea.c_scenarioPlatforms != null){
                platformList = scenarioArea.c_scenarioPlatforms.GetPlatformList();
            } else{
                platformList = GeneratePlatformListFromDrawablePlatforms();
            }

            if(platformList.Length == 0){
                return true;
            }

            float platformListWidth = scenarioArea.m_width;
            
            bool hasDownPlatform = false;
            

            for(int i = 0; i < platformList.Length; i++){
                PlatformSave platform = platformList[i];
                // |upVector.y| above 0.5 accepts platforms facing up or down, not only
                // upward-facing floors.
                if(platform.position.y < 0f && Mathf.Abs(platform.upVector.y) > 0.5f){
                    hasDownPlatform = true;
                }
            }

            if(!hasDownPlatform){
                return true;
            }
            
            return false;
        }
    }
}
