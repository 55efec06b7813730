/*
 * Carries a single integer instruction as an XML-serializable Command payload.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	public class Command
	{
		public int Instruction { get; set; }
	}
}
