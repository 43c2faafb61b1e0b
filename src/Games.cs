/// <summary>
/// ReceiveUI and ReceiveUI_New import this namespace but use nothing from it: every type they use
/// is global. This marker only keeps the namespace in existence.
/// </summary>
namespace Games
{
    internal static class GamesNamespace
    {
    }
}
