/*
 * Builds and serves the outline shapes drawn for each boss's skull icon, plus optional show and
 * hide animations for an extra circle that some icons use. GenerateInfo fills a static table with
 * one IconInfo per boss the first time it runs; GetBossInfo and GetCurrentBossInfo only read that
 * table, so GenerateInfo must run before them. GetCurrentLevelBoss works out the boss by matching
 * substrings in the current level name. The extra-action arrays are indexed by the same boss index
 * as the icon table.
 */
using UnityEngine;

using lemon;
using lemon.flat;

namespace flatHeroes
{
    /// <summary>
    /// Static-only holder; every member is static, so the icon table is shared by all callers.
    /// </summary>
    public class BossIconsInfo
    {
        /// <summary>
        /// The declaration order sets each boss's index into the icon and action arrays, so
        /// reordering entries changes which data each boss gets.
        /// </summary>
        public enum BossName
        {
            Dasher,
            Snake,
            Hanger,
            Swapper,
            ShadowSnake,
            Tornado,
            Bomberman,
            Sun,
            Sudden,
            Shooter,

            /// <summary>
            /// Sentinel: its value equals the number of real bosses and sizes every per-boss array.
            /// GetCurrentLevelBoss also returns it when no level is known.
            /// </summary>
            Count,
        }

        /// <summary>
        /// Shape data for one boss icon. Callers share these instances, so changing a field changes
        /// that boss's icon for every reader.
        /// </summary>
        public class IconInfo
        {
            public Contour outContour;
            /// <summary>
            /// Left null for bosses whose icon has only an outer shape (Snake, Swapper,
            /// ShadowSnake, Bomberman, Sun, Sudden).
            /// </summary>
            public Contour inContour;

            public Vector3 headOffset = Vector3.zero;
            /// <summary>
            /// Defaults to 0.331 below the origin; the Sun entry is the only one that sets a
            /// different value.
            /// </summary>
            public Vector3 bonesOffset = Vector3.down * 0.331f;
        }

        /// <summary>
        /// Base outer radius shared by the circular icons; inner circles are scaled from it, e.g.
        /// 0.32 * 0.5 = 0.16 for Shooter.
        /// </summary>
        public static float defaultSkullRadius = 0.32f;

        private static IconInfo[] m_bossesIconInfo;
        /// <summary>
        /// Set only at the end of GenerateInfo, so repeated calls return early and the contours are
        /// built once.
        /// </summary>
        private static bool m_generatedInfo = false;

        /// <summary>
        /// Derived from the enum so the array sizes follow the enum when entries are added before
        /// Count.
        /// </summary>
        public static int numBosses
        {
            get
            {
                return ((int)BossName.Count);
            }
        }

        public static int defaultNumVertices
        {
            get
            {
                return 48;
            }
        }

        /// <summary>
        /// Plain cast, so Count maps to numBosses, one past the last valid index.
        /// </summary>
        public static int GetBossIndex(BossName bossName)
        {
            return ((int)bossName);
        }

        /// <summary>
        /// With no level loaded this yields Count's value, numBosses, not a valid index into the
        /// icon table.
        /// </summary>
        public static int GetCurrentBossIndex()
        {
            return GetBossIndex(GetCurrentLevelBoss());
        }

        public static void GenerateInfo()
        {
            // Guard so later calls keep the existing contour objects instead of replacing the ones
            // callers already hold.
            if (m_generatedInfo)
                return;

            m_bossesIconInfo = new IconInfo[numBosses];

            int bossIndex = 0;
            // Dasher: an outer circle and a smaller inner circle of radius 0.12, both rotated 60
            // degrees and raised 0.2 so they line up.
            m_bossesIconInfo[bossIndex] = new IconInfo(); //Dasher
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                c0.numSegments = defaultNumVertices;
                c0.transform.Rotate(Vector3.forward * 60.0f);
                c0.transform.localPosition = Vector3.up * 0.2f;

                CircleContour c1 = new CircleContour();
                c1.radious = 0.12f;
                // Copies the outer segment count so both rings have matching vertex counts.
                c1.numSegments = c0.numSegments;
                c1.transform.Rotate(Vector3.forward * 60.0f);
                c1.transform.localPosition = Vector3.up * 0.2f;

                m_bossesIconInfo[bossIndex].outContour = c0;
                m_bossesIconInfo[bossIndex].inContour = c1;
            }

            // Snake: a single square outline 0.55 wide, with its sides shaped by the side radii
            // and set 0.25 up instead of 0.2.
            bossIndex = 1; //Snake
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                QuadCircledContour qc = new QuadCircledContour();
                qc.width = 0.55f;
                qc.height = qc.width;
                qc.sideRadius = 1.2f;
                qc.topSideRadius = 2.2f;
                qc.downSideRadius = -2.2f;
                qc.numSegmentsPerSide = 24;
                qc.transform.localPosition = Vector3.up * 0.25f;

                m_bossesIconInfo[bossIndex].outContour = qc;
            }

            // Hanger: same layout as Dasher, but the inner radius is two thirds of the skull, 0.32
            // * 0.66666 ≈ 0.213.
            bossIndex = 2; //Hanger
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                c0.numSegments = defaultNumVertices;
                c0.transform.Rotate(Vector3.forward * 60.0f);
                c0.transform.localPosition = Vector3.up * 0.2f;

                CircleContour c1 = new CircleContour();
                c1.radious = defaultSkullRadius * 0.66666f;
                c1.numSegments = c0.numSegments;
                c1.transform.Rotate(Vector3.forward * 60.0f);
                c1.transform.localPosition = Vector3.up * 0.2f;

                m_bossesIconInfo[bossIndex].outContour = c0;
                m_bossesIconInfo[bossIndex].inContour = c1;
                m_bossesIconInfo[bossIndex].bonesOffset = Vector3.down * 0.331f;
            }

            // Swapper: outer circle only, so no ring is drawn inside.
            bossIndex = 3; //Swapper
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                c0.numSegments = 48;
                c0.transform.Rotate(Vector3.forward * 60.0f);
                c0.transform.localPosition = Vector3.up * 0.2f;

                m_bossesIconInfo[bossIndex].outContour = c0;
            }

            // ShadowSnake: a 0.6 square with small 0.04 corners, scaled to 0.8 and turned 45
            // degrees so it stands on a corner.
            bossIndex = 4; //ShadowSnake
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                QuadRoundedCornersContour qrc = new QuadRoundedCornersContour();
                qrc.cornerRadius = 0.04f;
                qrc.width = 0.6f;
                qrc.height = qrc.width;
                qrc.transform.localPosition = Vector3.up * 0.2f;
                qrc.transform.localScale = Vector3.one * 0.8f;
                qrc.transform.Rotate(Vector3.back * 45.0f);

                m_bossesIconInfo[bossIndex].outContour = qrc;
            }

            // Tornado uses partial circles, so its setup lives in CreateTornadoBossIcon.
            bossIndex = 5; //Tornado
            m_bossesIconInfo[bossIndex] = CreateTornadoBossIcon();

            // Index 6 is Bomberman, the entry matched by "sbboss" level names.
            bossIndex = 6; //sbBoss
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                // Five segments instead of 48, so the circle contour is drawn with only five
                // segments.
                c0.numSegments = 5;
                c0.transform.localPosition = Vector3.up * 0.2f;
                c0.transform.Rotate(Vector3.forward * 72.5f);

                m_bossesIconInfo[bossIndex].outContour = c0;
            }

            // Index 7 is Sun, the entry matched by "bomber" level names.
            bossIndex = 7; //Bomber
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                QuadRoundedCornersContour qrc = new QuadRoundedCornersContour();
                qrc.cornerRadius = 0.1f;
                qrc.width = 0.82f;
                qrc.height = 0.6f;
                // Bottom corner radius is half the width, 0.82 * 0.5 = 0.41, so the two lower
                // corners together round off the whole bottom edge.
                qrc.cornerDownLeftRadius = qrc.width * 0.5f;
                qrc.cornerDownRightRadius = qrc.cornerDownLeftRadius;
                qrc.transform.localPosition = Vector3.up * 0.2f;
                qrc.transform.localScale = Vector3.one * 0.8f;

                m_bossesIconInfo[bossIndex].outContour = qrc;
                // Only entry that moves the head, by 0.03 down, and it raises the bones slightly
                // to 0.32.
                m_bossesIconInfo[bossIndex].headOffset = Vector3.down * 0.03f;
                m_bossesIconInfo[bossIndex].bonesOffset = Vector3.down * 0.32f;
            }

            // Sudden: outer circle only; its extra ring comes from the auxiliary circle in
            // GenerateExtraShowActions.
            bossIndex = 8; //Sudden
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                c0.numSegments = defaultNumVertices;
                c0.transform.Rotate(Vector3.forward * 60.0f);
                c0.transform.localPosition = Vector3.up * 0.2f;

                m_bossesIconInfo[bossIndex].outContour = c0;
            }

            // Shooter: same layout as Dasher with an inner circle at half the skull radius, 0.16.
            bossIndex = 9; //Shooter
            m_bossesIconInfo[bossIndex] = new IconInfo();
            {
                CircleContour c0 = new CircleContour();
                c0.radious = defaultSkullRadius;
                c0.numSegments = defaultNumVertices;
                c0.transform.Rotate(Vector3.forward * 60.0f);
                c0.transform.localPosition = Vector3.up * 0.2f;

                CircleContour c1 = new CircleContour();
                c1.radious = defaultSkullRadius * 0.5f;
                c1.numSegments = c0.numSegments;
                c1.transform.Rotate(Vector3.forward * 60.0f);
                c1.transform.localPosition = Vector3.up * 0.2f;

                m_bossesIconInfo[bossIndex].outContour = c0;
                m_bossesIconInfo[bossIndex].inContour = c1;
                m_bossesIconInfo[bossIndex].bonesOffset = Vector3.down * 0.331f;
            }

            // Set last so the guard above only passes once every slot is filled.
            m_generatedInfo = true;
        }

        /// <summary>
        /// Returns one action per boss index. Bosses without an extra element get Action.dummy, and
        /// Hanger, Tornado, Sudden and Shooter get a sequence that configures and pops in the
        /// shared auxCircle. All four sequences drive the same Circle, so only one should run at a
        /// time.
        /// </summary>
        public static Action[] GenerateExtraShowActions(Circle auxCircle)
        {
            // Local base radius, equal to defaultSkullRadius, used to size the filled dots.
            float radious = 0.32f;

            // Filled with Action.dummy first so callers can index any boss without a null check.
            Action[] actions = new Action[numBosses];
            for (int i = 0; i < numBosses; i++)
                actions[i] = Action.dummy;

            {
                // All of these run together: reset rotation and shape, show the object, then scale
                // it from 0 to 1 over 0.2 with OutQuad.
                ActionParallelList ap0 = new ActionParallelList();
                ap0.Add(new SetRotationAction(auxCircle.transform, Vector3.zero, true));
                ap0.Add(new Circle.SetSpace(auxCircle, 0.0f));
                // Zero inner radius makes a filled dot, 0.32 * 0.3333 ≈ 0.107 across its radius.
                ap0.Add(new Circle.SetOutRadious(auxCircle, radious * 0.3333f));
                ap0.Add(new Circle.SetInRadious(auxCircle, 0.0f));
                ap0.Add(new ActivateGameObject(auxCircle.gameObject, true));
                ap0.Add(new ScaleInterpolation(auxCircle.transform, 0.0f, 1.0f, 0.2f, Ease.OutQuad));

                // The 0.3 wait runs before the parallel block, so the circle appears after that
                // delay.
                ActionList ease0 = new ActionList();

                ease0.Add(new WaitAction(0.3f));
                ease0.Add(ap0);

                actions[GetBossIndex(BossName.Hanger)] = ease0;
            }

            {
                // Tornado: a ring between radii 0.1114555 and 0.2159555 with space set to
                // Mathf.PI, turned by -174.99 degrees.
                ActionParallelList ap0 = new ActionParallelList();
                ap0.Add(new SetRotationAction(auxCircle.transform, Vector3.forward * -174.99f, true));
                ap0.Add(new Circle.SetSpace(auxCircle, Mathf.PI));
                ap0.Add(new Circle.SetOutRadious(auxCircle, 0.2159555f));
                ap0.Add(new Circle.SetInRadious(auxCircle, 0.1114555f));
                ap0.Add(new ActivateGameObject(auxCircle.gameObject, true));
                ap0.Add(new ScaleInterpolation(auxCircle.transform, 0.0f, 1.0f, 0.2f, Ease.OutQuad));

                ActionList ease0 = new ActionList();

                ease0.Add(new WaitAction(0.3f));
                ease0.Add(ap0);

                actions[GetBossIndex(BossName.Tornado)] = ease0;
            }

            {
                ActionParallelList ap0 = new ActionParallelList();
                ap0.Add(new SetRotationAction(auxCircle.transform, Vector3.zero, true));
                // Sudden: a thin ring (0.335 to 0.355) whose space is interpolated down to 0 over
                // 0.4 with OutQuad while it scales in.
                ap0.Add(new Circle.SpaceInterpolation(auxCircle, 6.2831855f, 0.0f, 0.4f, Ease.OutQuad));
                ap0.Add(new Circle.SetOutRadious(auxCircle, 0.355f));
                ap0.Add(new Circle.SetInRadious(auxCircle, 0.335f));
                ap0.Add(new ActivateGameObject(auxCircle.gameObject, true));
                ap0.Add(new ScaleInterpolation(auxCircle.transform, 0.0f, 1.0f, 0.2f, Ease.OutQuad));

                ActionList ease0 = new ActionList();

                ease0.Add(new WaitAction(0.3f));
                ease0.Add(ap0);

                actions[GetBossIndex(BossName.Sudden)] = ease0;
            }

            {
                ActionParallelList ap0 = new ActionParallelList();
                ap0.Add(new SetRotationAction(auxCircle.transform, Vector3.zero, true));
                ap0.Add(new Circle.SetSpace(auxCircle, 0.0f));
                // Shooter's dot is larger than Hanger's: 0.32 * 0.42 ≈ 0.134.
                ap0.Add(new Circle.SetOutRadious(auxCircle, radious * 0.42f));
                ap0.Add(new Circle.SetInRadious(auxCircle, 0.0f));
                ap0.Add(new ActivateGameObject(auxCircle.gameObject, true));
                ap0.Add(new ScaleInterpolation(auxCircle.transform, 0.0f, 1.0f, 0.2f, Ease.OutQuad));

                ActionList ease0 = new ActionList();

                ease0.Add(new WaitAction(0.3f));
                ease0.Add(ap0);

                actions[GetBossIndex(BossName.Shooter)] = ease0;
            }

            return actions;
        }

        /// <summary>
        /// Counterpart of GenerateExtraShowActions with the same index layout: the same four bosses
        /// get a 0.2 OutQuad alpha fade of auxCircle toward 0, and the rest get Action.dummy.
        /// </summary>
        public static Action[] GenerateExtraHideActions(Circle auxCircle)
        {
            Action[] actions = new Action[numBosses];
            for (int i = 0; i < numBosses; i++)
                actions[i] = Action.dummy;

            actions[GetBossIndex(BossName.Hanger)] = new LemonObject.ColorAlphaObjectInterpolation(auxCircle, 0.0f, 0.2f, Ease.OutQuad);
            actions[GetBossIndex(BossName.Tornado)] = new LemonObject.ColorAlphaObjectInterpolation(auxCircle, 0.0f, 0.2f, Ease.OutQuad);
            actions[GetBossIndex(BossName.Sudden)] = new LemonObject.ColorAlphaObjectInterpolation(auxCircle, 0.0f, 0.2f, Ease.OutQuad);
            actions[GetBossIndex(BossName.Shooter)] = new LemonObject.ColorAlphaObjectInterpolation(auxCircle, 0.0f, 0.2f, Ease.OutQuad);

            return actions;
        }

        /// <summary>
        /// Tornado icon: two partial circles, outer at the skull radius and inner at two thirds of
        /// it, sharing the same space, angle offset, rotation and position so both arcs line up.
        /// </summary>
        private static IconInfo CreateTornadoBossIcon()
        {
            IconInfo iconInfo = new IconInfo();

            float space = 3.0787609f;
            // 60 - 4.31 = 55.69 degrees, applied to both contours.
            float rotation = 60.0f - 4.31f;

            CircleContour c0 = new CircleContour();
            c0.radious = defaultSkullRadius;
            c0.numSegments = defaultNumVertices;
            c0.transform.Rotate(Vector3.forward * rotation);
            c0.transform.localPosition = new Vector3(0.0f, 0.2f, 0.0f);

            c0.space = space;
            c0.angleOffset = 1.0367256f;

            CircleContour c1 = new CircleContour();
            c1.radious = defaultSkullRadius * 0.66666f;
            c1.numSegments = c0.numSegments;
            c1.transform.Rotate(Vector3.forward * rotation);
            // Copies the outer contour's position so the two arcs stay concentric.
            c1.transform.localPosition = c0.transform.localPosition;

            c1.space = space;
            c1.angleOffset = 1.0367256f;

            iconInfo.outContour = c0;
            iconInfo.inContour = c1;
            iconInfo.bonesOffset = Vector3.down * 0.331f;

            return iconInfo;
        }

        /// <summary>
        /// Count falls back to slot 0, the Dasher icon, so a missing level still gets an icon. Any
        /// other value indexes the table directly.
        /// </summary>
        public static IconInfo GetBossInfo(BossName bossName)
        {
            return bossName == BossName.Count ? m_bossesIconInfo[0] : m_bossesIconInfo[GetBossIndex(bossName)];
        }

        public static IconInfo GetCurrentBossInfo()
        {
            return GetBossInfo(GetCurrentLevelBoss());
        }

        /// <summary>
        /// Picks the boss from the current level's name. It returns Count when the game mode, its
        /// scheduler or the level name is null, and Dasher when no pattern matches.
        /// </summary>
        public static BossName GetCurrentLevelBoss()
        {
            if (GameMode.current == null || GameMode.current.levelScheduler == null || GameMode.current.levelScheduler.currentlevelName == null)
            {
                return BossName.Count;
            }

            // Lowercased so the matching ignores case. The checks run in order and the first hit
            // wins, so a name containing two patterns maps to the earlier one.
            string name = GameMode.current.levelScheduler.currentlevelName.ToLower();

            // Each substring maps to the enum entry returned below it, and some patterns differ
            // from the entry names, e.g. "dashknot" to Snake and "follower" to ShadowSnake.
            if (name.Contains("dasher"))
            {
                return BossName.Dasher;
            }
            else if (name.Contains("dashknot"))
            {
                return BossName.Snake;
            }
            else if (name.Contains("sudden"))
            {
                return BossName.Sudden;
            }
            else if (name.Contains("hanging"))
            {
                return BossName.Hanger;
            }
            else if (name.Contains("swaper"))
            {
                return BossName.Swapper;
            }
            else if (name.Contains("follower"))
            {
                return BossName.ShadowSnake;
            }
            else if (name.Contains("sbboss"))
            {
                return BossName.Bomberman;
            }
            else if (name.Contains("tornado"))
            {
                return BossName.Tornado;
            }
            else if (name.Contains("bomber"))
            {
                return BossName.Sun;
            }
            else if (name.Contains("shooter"))
                return BossName.Shooter;

            // Unmatched level names fall back to Dasher, unlike the null case above, which returns
            // Count.
            return BossName.Dasher;
        }
    }
}
