/*
 * Color-profile choices; None and File each have several alias names with equal values, while sRgb
 * and AdobeRgb have one name each.
 */
namespace ImageManage
{
    public enum ProfileOption
    {
        None = 0,
        Nothing = None,
        NoProfile = None,
        NoColorManagement = None,
        sRgb,
        AdobeRgb,
        File,
        UseIccFile = File,
        UseCustomIccProfile = File
    }
}
