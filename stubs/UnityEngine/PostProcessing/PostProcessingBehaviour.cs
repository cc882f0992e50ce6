// Stand-in for the post-processing stack v1 camera component (UnityEngine.PostProcessing): keeps the profile; nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
