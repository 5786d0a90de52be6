// Stand-in for the namespaces the scripts import without using anything from them
// (Google Play Games, ChannelAPI, EasingFunctions); a namespace only exists in an assembly through a type,
// so each holds an internal placeholder class.
namespace GooglePlayGames { internal class Placeholder { } }
namespace ChannelAPI { internal class Placeholder { } }
namespace EasingFunctions { internal class Placeholder { } }
