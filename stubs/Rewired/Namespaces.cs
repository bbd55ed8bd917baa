// Stand-in for the Rewired namespaces that src names in `using`s (flatHeroes/Trailer.FeelLikeThisTrailer.cs) but takes no type from.
namespace Rewired.Integration.UnityUI { internal static class NamespaceAnchor { } }
namespace Rewired.Dev.Tools.ControllerTool { internal static class NamespaceAnchor { } }
