/*
 * Inspector attribute that carries a float lower bound, kept in min, for serialized fields.
 */
namespace UnityEngine.PostProcessing {
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
