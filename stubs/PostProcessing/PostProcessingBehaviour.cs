// Stand-in for the Post Processing Stack's PostProcessingBehaviour: the camera component that keeps the profile it applies.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
