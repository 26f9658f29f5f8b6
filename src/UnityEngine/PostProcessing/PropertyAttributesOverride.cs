/*
 * Declares three inspector PropertyAttributes with no logic of their own. GetSetAttribute carries
 * a name, TrackballAttribute carries a method name, and TrackballGroupAttribute carries no data.
 */
namespace UnityEngine.PostProcessing {
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        /// <summary>
        /// The only writable field; the constructor leaves it false.
        /// </summary>
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }

    public sealed class TrackballAttribute : PropertyAttribute
    {
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }

    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
        public TrackballGroupAttribute() {}
    }
}
