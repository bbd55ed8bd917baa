// Stand-in for Unity's UI-side namespaces (UnityEngine.UI, .Events, .EventSystems, .SceneManagement): only what the game names.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public interface IEventSystemHandler { }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
	// The game imports this namespace but uses none of its widgets; the base selectable type stands for it.
	public class Selectable : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
	// The game imports this namespace but loads no scenes through it.
	public static class SceneManager { }
}
