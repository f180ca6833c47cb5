// Stand-in for two third-party namespaces that src only names in a `using` (EvnoTra in JumpAbility.cs,
// EasyDebugConsole, a debug console asset, in PauseMenu.cs) and never uses. A namespace exists only when a type
// is declared in it, so each holds one placeholder type.
namespace EvnoTra
{
    internal static class Placeholder
    {
    }
}

namespace EasyDebugConsole
{
    internal static class Placeholder
    {
    }
}
