/*
 * Describes an error report: the eight string properties are written to XML, while event codes,
 * reset state and event time are ignored by the serializer.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	public class Error
	{
		[XmlIgnore]
		public int EventCode;

		[XmlIgnore]
		public int FatalEventCode;

		/// <summary>
		/// Defaults to NeedsReset, the zero value.
		/// </summary>
		[XmlIgnore]
		public ErrorReset IsReset;

		[XmlIgnore]
		public long EventTime;

		public string ErrorLevel { get; set; }

		public string MachineID { get; set; }

		public string WarningCode { get; set; }

		public string ErrorString1 { get; set; }

		public string ErrorString2 { get; set; }

		public string ErrorString3 { get; set; }

		public string ErrorNo { get; set; }

		public string Recovery { get; set; }

		public Error()
		{
		}
	}
}
