/*
 * Reads and writes a protocol buffer message whose only declared field is a repeated list of
 * nested `GPrinterSetting` messages. Writing goes `WriteTo` → `InternalWriteTo`, and parsing goes
 * `MergeFrom(CodedInputStream)` → `InternalMergeFrom`. Each list element is encoded and decoded
 * through `_repeated_printerSettings_codec`, which relies on `GPrinterSetting.Parser` for the
 * nested bytes. Unrecognized tags are kept in `_unknownFields` and written back out after the
 * list.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ProtoLibrary.ImageflowServices {

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GPrinterSettings : pb::IMessage<GPrinterSettings>
      , pb::IBufferMessage {
    /// <summary>
    /// One shared parser whose factory makes an empty instance for parsing to fill.
    /// </summary>
    private static readonly pb::MessageParser<GPrinterSettings> _parser = new pb::MessageParser<GPrinterSettings>(() => new GPrinterSettings());
    /// <summary>
    /// Null until an unrecognized tag is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GPrinterSettings> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by position in `ImageflowserviceReflection`'s message list, so the
      // result depends on that list's order.
      get { return global::ProtoLibrary.ImageflowServices.ImageflowserviceReflection.Descriptor.MessageTypes[23]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterSettings() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterSettings(GPrinterSettings other) : this() {
      // Gives the copy its own list, so adding or removing entries on one instance leaves the
      // other's list as it was.
      printerSettings_ = other.printerSettings_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterSettings Clone() {
      return new GPrinterSettings(this);
    }

    /// <summary>Field number for the "PrinterSettings" field.</summary>
    public const int PrinterSettingsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2; each element is written as a tag, a length, then the
    /// nested message's bytes, and read back with `GPrinterSetting.Parser`.
    /// </summary>
    private static readonly pb::FieldCodec<global::ProtoLibrary.ImageflowServices.GPrinterSetting> _repeated_printerSettings_codec
        = pb::FieldCodec.ForMessage(10, global::ProtoLibrary.ImageflowServices.GPrinterSetting.Parser);
    /// <summary>
    /// Read-only and without a setter, so callers add and remove entries in place.
    /// </summary>
    private readonly pbc::RepeatedField<global::ProtoLibrary.ImageflowServices.GPrinterSetting> printerSettings_ = new pbc::RepeatedField<global::ProtoLibrary.ImageflowServices.GPrinterSetting>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::ProtoLibrary.ImageflowServices.GPrinterSetting> PrinterSettings {
      get { return printerSettings_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GPrinterSettings);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GPrinterSettings other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares element by element in order, using each `GPrinterSetting`'s own `Equals`.
      if(!printerSettings_.Equals(other.printerSettings_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The list hash is always mixed in, even when the list is empty, because there is no default
      // value to skip here.
      hash ^= printerSettings_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // An empty list writes nothing, so with no unknown fields the whole message encodes to zero
      // bytes.
      printerSettings_.WriteTo(ref output, _repeated_printerSettings_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Counts, for each element, the tag, the length prefix and the nested message's own
      // `CalculateSize`; this must match what `InternalWriteTo` emits.
      size += printerSettings_.CalculateSize(_repeated_printerSettings_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GPrinterSettings other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Appends the other message's entries after the existing ones rather than replacing them:
      // merging 2 entries into 3 leaves 5.
      printerSettings_.Add(other.printerSettings_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // `ReadTag` returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // An unrecognized tag is stored rather than dropped, so writing the message again
            // reproduces it.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Each tag 10 occurrence parses one nested message and appends it, so repeated
            // occurrences accumulate in the order read.
            printerSettings_.AddEntriesFrom(ref input, _repeated_printerSettings_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
