/*
 * Reads and writes a protocol buffer message made of a `PcName` string, a repeated `PcIp` string
 * list and a `GPcType` enum. Writing goes `WriteTo` → `InternalWriteTo`, and parsing goes
 * `MergeFrom(CodedInputStream)` → `InternalMergeFrom`. `CalculateSize` must count exactly the
 * bytes that `InternalWriteTo` emits. An empty name and the `Cpu` enum value count as unset, so
 * they are neither written, merged nor hashed. Tags this type does not recognize are kept in
 * `_unknownFields` and written back out, so a parse-and-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ProtoLibrary.ImageflowServices {

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GPrinterId : pb::IMessage<GPrinterId>
      , pb::IBufferMessage {
    /// <summary>
    /// One shared parser whose factory makes an empty instance for the parse to fill.
    /// </summary>
    private static readonly pb::MessageParser<GPrinterId> _parser = new pb::MessageParser<GPrinterId>(() => new GPrinterId());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in; every user checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GPrinterId> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks the descriptor up by its position in `ImageflowserviceReflection`'s message list, so
      // the result depends on that list's order.
      get { return global::ProtoLibrary.ImageflowServices.ImageflowserviceReflection.Descriptor.MessageTypes[22]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterId() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterId(GPrinterId other) : this() {
      // Strings are immutable, so sharing the reference is enough, but the list is cloned so later
      // edits to the copy leave the original unchanged.
      pcName_ = other.pcName_;
      pcIp_ = other.pcIp_.Clone();
      pcType_ = other.pcType_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GPrinterId Clone() {
      return new GPrinterId(this);
    }

    /// <summary>Field number for the "PcName" field.</summary>
    public const int PcNameFieldNumber = 1;
    /// <summary>
    /// Starts as "" rather than null, and the setter rejects null through `CheckNotNull`, so the
    /// `PcName.Length` checks elsewhere never fault.
    /// </summary>
    private string pcName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PcName {
      get { return pcName_; }
      set {
        pcName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PcIp" field.</summary>
    public const int PcIpFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 shifted left three bits, or'd with wire type 2 (length-delimited), so each
    /// string is written as its own tag, length and bytes.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_pcIp_codec
        = pb::FieldCodec.ForString(18);
    /// <summary>
    /// Read-only and without a setter, so callers change the list in place instead of replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<string> pcIp_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> PcIp {
      get { return pcIp_; }
    }

    /// <summary>Field number for the "PcType" field.</summary>
    public const int PcTypeFieldNumber = 3;
    /// <summary>
    /// `Cpu` is the default and acts as "unset" in the write, size, merge and hash code below.
    /// </summary>
    private global::ProtoLibrary.ImageflowServices.GPcType pcType_ = global::ProtoLibrary.ImageflowServices.GPcType.Cpu;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::ProtoLibrary.ImageflowServices.GPcType PcType {
      get { return pcType_; }
      set {
        pcType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GPrinterId);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GPrinterId other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PcName != other.PcName) return false;
      // Compares the two lists element by element in order, so the same strings in a different
      // order are not equal.
      if(!pcIp_.Equals(other.pcIp_)) return false;
      if (PcType != other.PcType) return false;
      // The static `object.Equals` treats two null unknown-field sets as equal and null against
      // non-null as unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XOR over a seed of 1, skipping default-valued fields, so a message left at defaults hashes
      // the same as a fresh instance.
      int hash = 1;
      if (PcName.Length != 0) hash ^= PcName.GetHashCode();
      hash ^= pcIp_.GetHashCode();
      if (PcType != global::ProtoLibrary.ImageflowServices.GPcType.Cpu) hash ^= PcType.GetHashCode();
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
      // `WriteRawMessage` calls back into `InternalWriteTo` below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 10 is field 1 with wire type 2; an empty name writes nothing at all.
      if (PcName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(PcName);
      }
      // An empty list adds no bytes.
      pcIp_.WriteTo(ref output, _repeated_pcIp_codec);
      if (PcType != global::ProtoLibrary.ImageflowServices.GPcType.Cpu) {
        // Tag 24 is field 3 with wire type 0 (varint).
        output.WriteRawTag(24);
        output.WriteEnum((int) PcType);
      }
      // Unknown fields go after the known ones, so they survive a round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (PcName.Length != 0) {
        // One byte of tag plus a length prefix and the UTF-8 bytes: "ab" gives 1 + 1 + 2 = 4. This
        // must mirror `InternalWriteTo`, so any change to one needs the same change to the other.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PcName);
      }
      size += pcIp_.CalculateSize(_repeated_pcIp_codec);
      if (PcType != global::ProtoLibrary.ImageflowServices.GPcType.Cpu) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PcType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GPrinterId other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // A non-empty name overwrites; an empty one leaves the current name in place.
      if (other.PcName.Length != 0) {
        PcName = other.PcName;
      }
      // Appends rather than replaces: merging ["a"] into ["b"] gives ["b","a"].
      pcIp_.Add(other.pcIp_);
      // Merging a message whose type is `Cpu` never resets a non-default type already set here.
      if (other.PcType != global::ProtoLibrary.ImageflowServices.GPcType.Cpu) {
        PcType = other.PcType;
      }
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
            // If the field appears more than once, the last value read wins.
            PcName = input.ReadString();
            break;
          }
          case 18: {
            // Each tag 18 occurrence appends one more string, so repeated occurrences accumulate.
            pcIp_.AddEntriesFrom(ref input, _repeated_pcIp_codec);
            break;
          }
          case 24: {
            // The cast does not check the number, so a value with no named enum member is kept as
            // its raw integer.
            PcType = (global::ProtoLibrary.ImageflowServices.GPcType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
