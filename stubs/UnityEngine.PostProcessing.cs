// Stands in for UnityEngine.PostProcessing (the legacy post-processing stack): the camera component, which draws nothing.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour { }
}
