/*
 * Sets a global shader float, addressed by its property id, each time Step runs, and passes on
 * whatever status the base Step returns.
 */
using UnityEngine;

namespace lemon
{
    /// Устанавливает значение float в шейдер (глобальный)
    public class SetShaderGlobalFloat : Action
    {
        public int propertyId;
        public float value;

        public SetShaderGlobalFloat(int propertyId, float value)
        {
            this.propertyId = propertyId;
            this.value = value;
        }

        protected override ActionStatus Step()
        {
            ActionStatus result = base.Step();
            Shader.SetGlobalFloat(propertyId, value);
            return result;
        }

    }
}
