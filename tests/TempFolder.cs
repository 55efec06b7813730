/*
 * Gives a test its own uniquely named folder under the temp path and helpers to place files in it.
 * The whole tree is removed on dispose.
 */
namespace Tests;

/// <summary>A fresh folder under the system temp path, removed when the test ends.</summary>
public sealed class TempFolder : IDisposable
{
    public string Path { get; } = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sldtest_" + Guid.NewGuid().ToString("N"))).FullName;

    public string File(string name, string? text = null)
    {
        var file = System.IO.Path.Combine(Path, name);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file)!);
        if (text != null) System.IO.File.WriteAllText(file, text);
        return file;
    }

    public void Dispose()
    {
        // An IOException from the delete is ignored so that cleanup doesn't fail the test, but
        // other exceptions still propagate.
        try { Directory.Delete(Path, true); } catch (IOException) { }
    }
}
