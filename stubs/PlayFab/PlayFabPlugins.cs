// Stand-in for the PlayFab client SDK: the plugin interfaces that src/PlayFab/PlayFabTypes.cs builds on.
namespace PlayFab
{
    public interface IPlayFabPlugin
    {
    }

    public interface ITransportPlugin : IPlayFabPlugin
    {
    }
}
