namespace BeltaLix.HotFolder;

/// <summary>
/// A print found in a hot folder.
/// </summary>
public record HotFolderPrint;
