/*
 * Public mutable fields holding job and page IDs plus a completion type and result.
 */
namespace SLDOutput;

public class PrintProgress
{
	public uint JobID;
	public uint PageID;
	public PrintType CompleteObject;
	public PrintResult CompleteResult;
}
