namespace BeltaLix;

/// <summary>
/// A size in whole pixels (or other integer units).
/// </summary>
public struct Int32Size
{
    public Int32Size(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public int Width { get; }
    public int Height { get; }
}
