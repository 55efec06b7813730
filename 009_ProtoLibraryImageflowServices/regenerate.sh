#!/bin/sh
# Regenerates src/Imageflowservice.cs and src/ImageflowserviceGrpc.cs from src/imageflowservice.proto
# with protoc and grpc_csharp_plugin from the Grpc.Tools package (restore any project that references
# Grpc.Tools 2.85.0 first), then drops what this folder hand-keeps: the enums (src/BasicDataStruct.cs)
# and the classes GPrinterId and GPrinterSettings (src/GPrinterId.cs, src/GPrinterSettings.cs).
# The descriptor keeps them, at message indexes 22 and 23.
set -e
cd "$(dirname "$0")/src"
case "$(uname -m)" in aarch64|arm64) arch=linux_arm64 ;; *) arch=linux_x64 ;; esac
tools="${GRPC_TOOLS:-$HOME/.nuget/packages/grpc.tools/2.85.0/tools/$arch}"
"$tools/protoc" --proto_path=. --csharp_out=. --grpc_out=. --plugin=protoc-gen-grpc="$tools/grpc_csharp_plugin" imageflowservice.proto
awk '
  /^  #region Enums/ { skip = 1 }
  skip == 1 { if ($0 ~ /^  #endregion/) skip = 0; next }
  /^  \[global::System.Diagnostics.DebuggerDisplayAttribute/ { held = $0; next }
  /public sealed partial class GPrinter(Id|Settings) :/ { drop = 1; held = ""; next }
  drop == 1 { if ($0 ~ /^  #endregion/) { drop = 0; print } ; next }
  held != "" { print held; held = "" }
  { print }
' Imageflowservice.cs > Imageflowservice.cs.tmp
mv Imageflowservice.cs.tmp Imageflowservice.cs
