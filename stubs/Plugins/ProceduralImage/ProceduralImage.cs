// Stand-in for Procedural UI Image (UnityEngine.UI.ProceduralImage): an Image whose corners a modifier rounds.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image { }

    /// <summary>Gives every corner of the ProceduralImage beside it the same radius (drawing is plain here).</summary>
    public class UniformModifier : MonoBehaviour { }
}
