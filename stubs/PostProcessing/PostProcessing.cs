// Stand-in for the Post Processing Stack v2: a volume holds a profile of effect settings whose parameter values scripts set; nothing is rendered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
    }

    public class FloatParameter : ParameterOverride<float> { }
    public class Vector4Parameter : ParameterOverride<Vector4> { }

    public abstract class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }

    public class Bloom : PostProcessEffectSettings { }
    public class Grain : PostProcessEffectSettings { }
    public class AmbientOcclusion : PostProcessEffectSettings { }

    public class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter(), contrast = new FloatParameter();
        public Vector4Parameter gamma = new Vector4Parameter { value = new Vector4(1f, 1f, 1f, 0f) };
    }

    public class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>The profile's settings of that type, or false and null when it has none.</summary>
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
