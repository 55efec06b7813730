/*
 * One log entry of type, text and error code, all plain strings.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	public class LogMessage
	{
		public string Type { get; set; }
		public string Text { get; set; }

		public string FujiErrorCode { get; set; }
	}
}
