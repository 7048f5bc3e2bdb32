/*
 * Native ad type enum whose only member, CustomTemplate, is explicitly zero and so the default.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate = 0
    }
}
