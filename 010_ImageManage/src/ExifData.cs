namespace ImageManage
{
    /// <summary>
    /// Result of reading an image's colour profile metadata.
    /// </summary>
    public enum ExifData
    {
        NoMetaData = 0, //Did not have any information in it
        sRGB, //"torgb"
        AdobeRGB, //"adobergb"
        Other,
        NoExif, //no ICC profile
        Error
    }
}
