/*
 * Simulates a liquid surface as a row of 128 spring columns and exposes the height as a line
 * shape. Hit gives a speed to one column or a span of columns. Update moves each column toward its
 * target height, then passes height differences to neighbours spreadCount times. EvaluateValue
 * maps a column's height to the line value. The nested actions set or tween dampening and spread,
 * either from given starts or from the line's current values.
 */
using UnityEngine;
using System;
 
namespace lemon.flat
{
    [CreateAssetMenu(fileName = "Liquid", menuName = "Line/Liquid", order = 1)]
    public class LiquidLine : LineShape
    {
        /// <summary>
        /// When true, the first and last columns count as neighbours, both in Hit's wrapping span
        /// and in the spread passes.
        /// </summary>
        public bool loop = false;
        public float tension = 0.025f;
        public float dampening = 0.025f;
        /// <summary>
        /// The fraction of a height difference passed to each neighbour per pass.
        /// </summary>
        public float spread = 0.25f;
        public int spreadCount = 8;

        /// <summary>
        /// LiquidColumn is a struct, so elements are changed in place through their index.
        /// </summary>
        private LiquidColumn[] columns = new LiquidColumn[128];

        /// <summary>
        /// Per-column deltas toward the right and left neighbours, recomputed in each pass.
        /// </summary>
        private float[] m_rightDeltas = new float[128];
        private float[] m_letfDeltas = new float[128];

        public LiquidLine() : base()
        {
            for (int i = 0 ; i < columns.Length ; i++)
            {
                // Every column starts at rest on its target, so an unhit line evaluates flat at 0.
                columns[i].height = 240;
                columns[i].targetHeight = 240;
                columns[i].speed = 0;
            }

            changedThisFrame = true;
        }

        /// <summary>
        /// Copies only the tuning values, not the column heights or speeds.
        /// </summary>
        public void CopyFrom(LiquidLine other)
        {
            tension = other.tension;
            dampening = other.dampening;
            spread = other.spread;
            spreadCount = other.spreadCount;
            loop = other.loop;
        }

        public override float EvaluateValue(float alpha)
        {
            // Truncates to a column: alpha 0.5 gives 63 and alpha 1 gives 127. Alpha outside [0,
            // 1] falls outside the array.
            int indexOfColumn = (int)((columns.Length - 1) * alpha);
            // Height 240 maps to 0, height 0 to −0.5, and height 480 to 0.5.
            float result = (columns[indexOfColumn].height / 240)*0.5f-0.5f;

            return result;
        }

        public void Hit(Vector3 direction, Vector3 up, float speed, float hitSize)
        {
            direction.Normalize();
            
            // Turns a direction into a fraction of a turn measured from up, with the sign of x
            // choosing the half. Right gives 0.25 and left gives 0.75.
            float cosAngle = Vector3.Dot(direction, up);
            float angle = Mathf.Acos(cosAngle);
            if (direction.x < 0.0f)
            {
                angle = Mathf.PI*2 - angle;
            }
            
            float alpha = angle / (2*Mathf.PI);
            
            Hit(alpha, speed, hitSize);
        }
        
        public void Hit(float alpha, float speed, float hitSize)
        {
            int numColumns = columns.Length;
            // Alpha 0.5 gives index 64.
            int index = (int)((float)numColumns * alpha);

            if (index < 0 || index >= columns.Length || hitSize == 0)
            {
                return;
            }

            // hitSize is a fraction of the column count. For example, 0.1 × 128 rounds to 13, or 6
            // on each side. Spans under 2 set only the hit column.
            int hitColumns = Mathf.RoundToInt(hitSize * numColumns);

            if (hitColumns < 2)
            {
                columns[index].speed = speed;
            }
            else
            {
                int halfHitSize = hitColumns / 2;
                int leftCol = index - halfHitSize;
                int rightCol = index + halfHitSize;
                
                if (loop)
                {
                    if (leftCol < 0)
                    {
                        // For index 2 and half-span 6, leftCol −4 becomes 123, so columns 0–7 and
                        // 123–127 get the speed.
                        leftCol = numColumns - 1 + leftCol;
                        for (int i = 0; i < rightCol; i++)
                        {
                            columns[i].speed = speed;
                        }

                        for (int i = leftCol; i < numColumns; i++)
                        {
                            columns[i].speed = speed;
                        }
                    }
                    else
                    if (rightCol > numColumns - 1)
                    {
                        // For index 125 and half-span 6, rightCol 131 becomes 3, so columns 0–2
                        // and 119–127 get the speed.
                        rightCol = rightCol - numColumns;
                        for (int i = 0; i < rightCol; i++)
                        {
                            columns[i].speed = speed;
                        }
                            
                        for (int i = leftCol; i < numColumns; i++)
                        {
                            columns[i].speed = speed;
                        }
                    }
                    else
                    {
                        // rightCol is excluded, so index 64 with half-span 6 sets columns 58–69.
                        for (int i = leftCol; i < rightCol; i++)
                        {
                            columns[i].speed = speed;
                        }
                    }
                }
                else
                {
                    leftCol = Mathf.Max(0, index - halfHitSize);
                    // Without looping the right edge stops at index + halfHitSize, clamped to the array.
                    rightCol = Mathf.Min(numColumns - 1, index + halfHitSize);

                    for (int i = leftCol; i < rightCol; i++)
                    {
                        columns[i].speed = speed;
                    }
                }
            }
        }
        
        public void Update() 
        {
            int length = columns.Length-1;
         
            // First each column steps its own spring, and both delta arrays are cleared.
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i].Update(dampening, tension);
                m_letfDeltas[i] = 0;
                m_rightDeltas[i] = 0;
            }
         
            for (int j = 0; j < spreadCount; j++)
            {
                for (int i = 1; i < length; i++)
                {
                    // Each neighbour's speed gains spread × the height difference. With spread
                    // 0.25, column 10 at 260 and column 9 at 240, column 9 gains 5.
                    m_letfDeltas[i] = spread * (columns[i].height - columns[i-1].height);
                    columns[i-1].speed += m_letfDeltas[i];
                    m_rightDeltas[i] = spread * (columns[i].height - columns[i+1].height);
                    columns[i+1].speed += m_rightDeltas[i];
                }
             
                // The edges sit outside the loop: the last column pushes only left and the first
                // only right, unless loop links them.
                m_letfDeltas[length] = spread * (columns[length].height - columns[length-1].height);
                columns[length-1].speed += m_letfDeltas[length];
                
                m_rightDeltas[0] = spread * (columns[0].height - columns[1].height);
                columns[1].speed += m_rightDeltas[0];
                
                if (loop)
                {
                    m_letfDeltas[0] = spread * (columns[0].height - columns[length].height);
                    columns[length].speed += m_letfDeltas[0];
                    m_rightDeltas[length] = spread * (columns[length].height - columns[0].height);
                    columns[0].speed += m_rightDeltas[length];
                }
             
                // Heights change only after every delta in the pass is computed, so each delta
                // uses heights from before the pass.
                for(int i = 1; i < length; i++)
                {
                    columns[i-1].height += m_letfDeltas[i];
                    columns[i+1].height += m_rightDeltas[i];
                }
                
                columns[length-1].height += m_letfDeltas[length];
                columns[1].height += m_rightDeltas[0];

                if (loop)
                {
                    columns[length].height += m_letfDeltas[0];
                    columns[0].height += m_rightDeltas[length];
                }
            }
        }

        /// <summary>
        /// Both tweens start from the line's current values and run side by side.
        /// </summary>
        public ActionParallelList GenerateDampeningAndSpreadInterpolation(float endDampening, float endSpread, float time, Ease ease)
        {
            ActionParallelList result = new ActionParallelList();

            result.Add(new DampeningInterpolation(this, endDampening, time, ease));
            result.Add(new SpreadInterpolation(this, endSpread, time, ease));
            return result;
        }

        public DampeningInterpolation GenerateDampeningInterpolation(float endDampening, float time, Ease ease)
        {
            return new DampeningInterpolation(this, endDampening, time, ease);
        }
        
        /// <summary>
        /// Sets dampening on its first step and stops at once.
        /// </summary>
        public class SetDampening : Action
        {
            public LiquidLine target;
            public float val;
            
            public SetDampening(LiquidLine target, float val)
            {
                this.target = target;
                this.val = val;
            }
            
            protected override ActionStatus Step()
            {
                target.dampening = val;
                return ActionStatus.Stopped;
            }
        }
        
        public class DampeningInterpolation : FloatInterpolation
        {
            /// <summary>
            /// The constructor without a start sets this, and OnStart then takes the start from the
            /// line's dampening at that moment.
            /// </summary>
            private bool useCurrentValueAsStart = false;
            public LiquidLine target;
            
            public DampeningInterpolation(LiquidLine target, float end, float time, Ease ease) : base(0, end, time, ease)
            {
                this.target = target;
                useCurrentValueAsStart = true;
            }

            public DampeningInterpolation(LiquidLine target, float start, float end, float time, Ease ease) : base(start, end, time, ease)
            {
                this.target = target;
            }
            
            protected override void OnStart()
            {
            	if (useCurrentValueAsStart)
            	{
                	m_start = target.dampening;
                }
            }
            
            protected override void OnFinish()
            {
                base.OnFinish();
                
                target.dampening = val;
            }
            
            protected override ActionStatus Step()
            {
                ActionStatus result = base.Step();
            
                // Pushes the interpolated value to the line after each base step. OnFinish writes
                // it once more at the end.
                target.dampening = val;
                
                return result;
            }
        }
             
        public class SetSpread : Action
        {
            public LiquidLine target;
            public float val;
            
            public SetSpread(LiquidLine target, float val)
            {
                this.target = target;
                this.val = val;
            }
            
            protected override ActionStatus Step()
            {
                target.spread = val;
                return ActionStatus.Stopped;
            }
        }
        
        /// <summary>
        /// Follows the same pattern as DampeningInterpolation, but for spread.
        /// </summary>
        public class SpreadInterpolation : FloatInterpolation
        {
            private bool useCurrentValueAsStart = false;
            public LiquidLine target;
            
            public SpreadInterpolation(LiquidLine target, float end, float time, Ease ease) : base(0, end, time, ease)
            {
                this.target = target;
                useCurrentValueAsStart = true;
            }
            
            public SpreadInterpolation(LiquidLine target, float start, float end, float time, Ease ease) : base(start, end, time, ease)
            {
                this.target = target;
            }
            
            protected override void OnStart()
            {
            	if (useCurrentValueAsStart)
            	{
                	m_start = target.spread;
                }
            }
            
            protected override void OnFinish()
            {
                base.OnFinish();
                
                target.spread = val;
            }
            
            protected override ActionStatus Step()
            {
                ActionStatus result = base.Step();
                
                target.spread = val;
                
                return result;
            }
        }
        
        struct LiquidColumn
        {
            public float targetHeight;
            public float height;
            public float speed;

            public void Update(float dampening, float tension)
            {
                // With target 240, height 260, speed 0 and tension 0.025, speed becomes −0.5. The
                // 60 × deltaTime factor makes one update at 60 fps move the height by exactly
                // speed.
                float x = targetHeight - height;
                speed += tension * x - speed * dampening;
                height += speed * 60*Time.deltaTime;
            }
        }
    }
}
