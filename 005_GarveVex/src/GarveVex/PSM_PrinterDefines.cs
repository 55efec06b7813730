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
		PSM_STATUS_FIRMUPDATE = 100,
		// Names the print engine (019) uses for these states, matched as in PSM_STATUS.
		Psm_Sts_Idle = PSM_STATUS_STANDBY,
		Psm_Sts_Printing = PSM_STATUS_PRINTING,
		Psm_Sts_Error = PSM_STATUS_ERROR,
		Psm_Sts_Restructure = PSM_STATUS_OPERATING,
		Psm_Sts_Sleep_Mode = PSM_STATUS_SLEEP,
		Psm_Sts_OffLine = PSM_STATUS_OFFLINE,
		Psm_Sts_Busy = PSM_STATUS_BUSY,
		// Paper type mismatch: no SDK state reports it.
		Psm_Prt_NonMatch_PaperType = -1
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
