// Stand-in for the Post-processing Stack v1: UnityEngine.PostProcessing.PostProcessingProfile.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
    }
}
