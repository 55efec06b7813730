/*
 * Reports one order's status and machine, plus how many were ordered and printed.
 */
using System;
using System.Xml.Serialization;

namespace XmlLibrary
{
	[Serializable]
	public class OrderStatus
	{
		public string OrderNo { get; set; }
		public string Status { get; set; }
		public string machineID { get; set; }

		public int orderNum { get; set; }

		public int printedNum { get; set; }
	}
}
