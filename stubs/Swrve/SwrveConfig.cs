// Stand-in for the Swrve analytics SDK (SwrveUnity): SwrveConfig, the start-up settings. Holds nothing.
namespace SwrveUnity
{
    public class SwrveConfig
    {
    }
}
