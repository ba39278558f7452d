// Stand-in for the Post-processing Stack v1: UnityEngine.PostProcessing.PostProcessingBehaviour (holds its profile).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
