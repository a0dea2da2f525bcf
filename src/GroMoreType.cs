/// <summary>
/// The ad kinds that GroMoreConfig keeps unit ids for.
/// </summary>
public enum GroMoreType
{
    Splash,
    Interstital,
    Banner,
    Reward
}
