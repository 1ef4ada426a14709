/// <summary>
/// Adds nothing to AbstractNativeAd and serves only as a distinct concrete type.
/// </summary>
public class MoPubStaticNativeAd : AbstractNativeAd
{
    // This class is intentionally empty.
}
