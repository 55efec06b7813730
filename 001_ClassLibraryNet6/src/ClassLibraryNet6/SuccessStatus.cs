/*
 * Lists order outcome codes, from Unknown at zero through Printed, Cancelled and Cancelling.
 */
using System.Collections.Concurrent;
using ProtoLibrary.ImageflowServices;

namespace ClassLibraryNet6;

public enum SuccessStatus {
	Unknown = 0,
	NotPrinted = 1,
	Warning = 2,
	Error = 3,
	Printing = 4,
	Printed = 5,
  Cancelled = 6,
  Cancelling = 7,
}
