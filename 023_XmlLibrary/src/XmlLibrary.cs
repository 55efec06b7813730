/*
 * Defines the shared enums for status, surface, finish, command and reset values, and the media
 * codes.
 */
namespace XmlLibrary;

 /// <summary>
 /// Offline is zero and thus the default value.
 /// </summary>
 public enum StatusCode
 {
     Offline,
     Ok,
     Error,
     Busy
 }

 public enum SurfaceTypeEnum
 {
     Any,
     Glossy,
     Luster,
     Matte
 }

 public enum FinishType
 {
     Undefined,
     Notice,
     Warning,
     Error,
     success
 }

 public enum CommandInstruction
 {
     Stop = 3,
     WakeUp = 15,

     GetStatus = 101,

     Restart = 102,
 }   

 /// <summary>
 /// NeedsReset is zero, so a default ErrorReset, such as a new Error.IsReset, reads as NeedsReset.
 /// </summary>
 public enum ErrorReset
 {
     NeedsReset,
     NoReset,
     HasReset,
     DeviceSync,
     // Other names for the same states: True/Waiting = reset required, False = none, Reset = done.
     True = NeedsReset, Waiting = NeedsReset, False = NoReset, Reset = HasReset
 }

 public enum MediaSurface : short
 {
     Unknown = 0x0,
     Glossy = 700,
     Lustre = 701,
     Matte = 702,
     ProSGloss = 723,
     ProSLuster = 720,
     ProMatte = 730
 }
