/*
 * Enumerations for banner screen positions, the single native ad type, and gender values with
 * explicitly set numbers.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }

    public enum NativeAdType
    {
        CustomTemplate
    }

    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
