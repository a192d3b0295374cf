// Stand-in for the SteamVR plug-in's namespace that LegacyManager imports: nothing of it is used.
namespace Valve.VR.InteractionSystem
{
	// A namespace is only seen from another assembly through a type in it.
	internal static class Placeholder
	{
	}
}
