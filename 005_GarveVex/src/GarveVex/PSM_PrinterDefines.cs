namespace GarveVex
{
	/// <summary>
	/// FIRMUPDATE is pinned to 100 so the standard states keep their values 0 to 6.
	/// </summary>
	public enum Psm_Status
	{
		PSM_STATUS_STANDBY,
		PSM_STATUS_PRINTING,
		PSM_STATUS_ERROR,
		PSM_STATUS_OPERATING,
		PSM_STATUS_SLEEP,
		PSM_STATUS_OFFLINE,
		PSM_STATUS_BUSY,
		PSM_STATUS_FIRMUPDATE = 100
	}

	/// <summary>
	/// These values are fixed, non-sequential codes and must not be renumbered.
	/// </summary>
	public enum PaperSourceTypeEnum
	{
		Roll = 541,
		Cassette = 258,
		Manual = 273,
	}
}
