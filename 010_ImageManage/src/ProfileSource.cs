/*
 * Two profile sources; sRGB is an alias equal to sRgb.
 */
namespace ImageManage
{
    public enum ProfileSource
    {
        sRgb, AdobeRgb,
        sRGB = sRgb
    }
}
