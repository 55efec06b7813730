namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// メンテナンスID
	/// </summary>
	public enum PSM_MAINTENANCEID
	{
		/// <summary>
		/// クリーニング
		/// </summary>
		PSM_MAINTENANCE_ID_CLEANING            = 0,
		/// <summary>
		/// ノズルチェック
		/// </summary>
		PSM_MAINTENANCE_ID_NOZZLECHECK,
		/// <summary>
		/// 自動クリーニング
		/// </summary>
		PSM_MAINTENANCE_ID_AUTOCLEANING,
		/// <summary>
		/// 自動ノズルチェック
		/// </summary>
		PSM_MAINTENANCE_ID_AUTONOZZLECHECK
	}
	/// <summary>
	/// クリーニング種別
	/// </summary>
	public enum PSM_CLEANING
	{
		/// <summary>
		/// 普通
		/// </summary>
		PSM_MAINTENANCE_TYPE_NORMALCLEANING    = 0,
		/// <summary>
		/// パワー
		/// </summary>
		PSM_MAINTENANCE_TYPE_POWERCLEANING,
	} ;
	/// <summary>
	/// メンテナンス自動実行タイミング
	/// </summary>
	public enum PSM_AUTOCLEANING_TYPE
	{
		/// <summary>
		/// AID
		/// </summary>
		PSM_MAINTENANCE_TYPE_AID               = 0,
		/// <summary>
		/// CIS
		/// </summary>
		PSM_MAINTENANCE_TYPE_CIS               = 1,
	} ;
}
