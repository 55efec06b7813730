/*
 * Pairs a task ID with one log message, pre-created to avoid null.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	public class LogMessages
	{
		public string TaskID { get; set; }

		public LogMessage LogMessage { get; set; } = new LogMessage();
	}
}
