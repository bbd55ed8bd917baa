// Stand-in for the Post Processing Stack's PostProcessingProfile: the asset holding a camera's effect settings; nothing is drawn here.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
	}
}
