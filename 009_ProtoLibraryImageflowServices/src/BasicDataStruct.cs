/*
 * Declares the protobuf enum types used by the service messages: ink color and level, paper state,
 * source and surface, print job status, and machine kind. Each value is its wire number, so
 * changing or reusing a number changes how stored or in-flight messages decode. Some enums give
 * two names to one number, and OriginalName with PreferredAlias = false marks the name protobuf
 * formatting should not pick.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ProtoLibrary.ImageflowServices {

  #region Enums
  public enum GInkColor {
    [pbr::OriginalName("Cyan")] Cyan = 0,
    [pbr::OriginalName("Magenta")] Magenta = 1,
    [pbr::OriginalName("Yellow")] Yellow = 2,
    [pbr::OriginalName("Black")] Black = 3,
    [pbr::OriginalName("Reserved")] Reserved = 4,
    [pbr::OriginalName("LightCyan")] LightCyan = 5,
    [pbr::OriginalName("LightMagenta")] LightMagenta = 6,
    /// <summary>
    /// IK_ aliases reuse the numbers above, so IkC equals Cyan and IkLC equals LightCyan, while 4
    /// has no alias. Enum.ToString on a shared value may return either name, so compare by value,
    /// not by text.
    /// </summary>
    [pbr::OriginalName("IK_C", PreferredAlias = false)] IkC = 0,
    [pbr::OriginalName("IK_M", PreferredAlias = false)] IkM = 1,
    [pbr::OriginalName("IK_Y", PreferredAlias = false)] IkY = 2,
    [pbr::OriginalName("IK_BK", PreferredAlias = false)] IkBk = 3,
    [pbr::OriginalName("IK_L_C", PreferredAlias = false)] IkLC = 5,
    [pbr::OriginalName("IK_L_M", PreferredAlias = false)] IkLM = 6,
  }

  public enum GInkState {
    [pbr::OriginalName("Normal")] Normal = 0,
    [pbr::OriginalName("InkLow")] InkLow = 1,
    [pbr::OriginalName("InkEnd")] InkEnd = 2,
    [pbr::OriginalName("NotExists")] NotExists = 3,
  }

  public enum GPaperPrintState {
    /// <summary>
    /// Zero is the protobuf default, so a message that never sets this field reads as PaperEnd
    /// rather than as an unknown state.
    /// </summary>
    [pbr::OriginalName("PaperEnd")] PaperEnd = 0,
    [pbr::OriginalName("NoPaper")] NoPaper = 1,
    [pbr::OriginalName("Idle")] Idle = 2,
    [pbr::OriginalName("Printing")] Printing = 3,
  }

  public enum GPaperSource {
    [pbr::OriginalName("Source1")] Source1 = 0,
    [pbr::OriginalName("Source2")] Source2 = 1,
    [pbr::OriginalName("Source3")] Source3 = 2,
  }

  public enum GPrintingStatus {
    [pbr::OriginalName("NotPrinted")] NotPrinted = 0,
    [pbr::OriginalName("Preparing")] Preparing = 1,
    [pbr::OriginalName("IsPrinting")] IsPrinting = 2,
    [pbr::OriginalName("Event")] Event = 3,
    [pbr::OriginalName("Warning")] Warning = 4,
    [pbr::OriginalName("Cancelling")] Cancelling = 5,
    [pbr::OriginalName("Printed")] Printed = 6,
    [pbr::OriginalName("Error")] Error = 7,
    [pbr::OriginalName("Cancelled")] Cancelled = 8,
    /// <summary>
    /// PRINTING is a non-preferred alias of IsPrinting (2), and numbering resumes at 9 after
    /// Cancelled (8).
    /// </summary>
    [pbr::OriginalName("PRINTING", PreferredAlias = false)] Printing = 2,
    [pbr::OriginalName("NotStart")] NotStart = 9,
    [pbr::OriginalName("Ready")] Ready = 10,
    /// <summary>
    /// IDLE is its own value 11, not an alias, so it stays the preferred name for 11.
    /// </summary>
    [pbr::OriginalName("IDLE")] Idle = 11,
    [pbr::OriginalName("SelectPrinter")] SelectPrinter = 12,
    [pbr::OriginalName("Encoding")] Encoding = 13,
    [pbr::OriginalName("Cutting")] Cutting = 14,
    [pbr::OriginalName("CameraBusy")] CameraBusy = 15,
    [pbr::OriginalName("Reprinting")] Reprinting = 16,
    [pbr::OriginalName("PrintFinish")] PrintFinish = 17,
    [pbr::OriginalName("Completed")] Completed = 18,
    [pbr::OriginalName("FinishedPartly")] FinishedPartly = 19,
  }

  public enum GPaperSurfaceType {
    [pbr::OriginalName("Any")] Any = 0,
    [pbr::OriginalName("Glossy")] Glossy = 1,
    [pbr::OriginalName("Lustre")] Lustre = 2,
    [pbr::OriginalName("Matte")] Matte = 3,
  }

  public enum GPcType {
    [pbr::OriginalName("OrderController")] OrderController = 0,
    [pbr::OriginalName("SldController")] SldController = 1,
    /// <summary>
    /// Cpu shares 0 with OrderController, so an unset machine kind formats as OrderController.
    /// </summary>
    [pbr::OriginalName("Cpu", PreferredAlias = false)] Cpu = 0,
    [pbr::OriginalName("General")] General = 2,
    [pbr::OriginalName("Pc")] Pc = 3,
    [pbr::OriginalName("WindowsWorkstation")] WindowsWorkstation = 4,
  }

  #endregion

}

#endregion Designer generated code
