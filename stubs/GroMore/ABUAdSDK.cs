// Stand-in for the GroMore ad SDK (ByteDance.Union): the SDK entry point; the visual debug tool only logs.
namespace ByteDance.Union
{
    public static class ABUAdSDK
    {
        public static void LauchVisualDebugTool()
        {
            UnityEngine.Debug.Log("ABUAdSDK: the visual debug tool is not available without the SDK.");
        }
    }
}
