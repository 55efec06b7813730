/*
 * Carries the same XML error fields as Error, except that ErrorNo and Recovery are integers and
 * there are no ignored fields.
 */
namespace XmlLibrary
{
	[System.Serializable]
	public class ErrorStatus
	{
		public string ErrorLevel { get; set; }

		public string MachineID { get; set; }

		public string WarningCode { get; set; }

		public string ErrorString1 { get; set; }

		public string ErrorString2 { get; set; }

		public string ErrorString3 { get; set; }

		public int ErrorNo { get; set; }

		public int Recovery { get; set; }
	}
}
