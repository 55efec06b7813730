namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// 用紙幅
	/// </summary>
	public enum PSM_PAPERWIDTH
	{
		/// <summary>
		/// 用紙の大きさが取得できない場合
		/// </summary>
		PSM_PAPERWIDTH_0							= 0 ,
		/// <summary>
		/// 3.5インチ
		/// </summary>
		PSM_PAPERWIDTH_3_5INCH					    = 89,
		/// <summary>
		/// 4インチ
		/// </summary>
		PSM_PAPERWIDTH_4INCH						= 102,
		/// <summary>
		/// 5インチ
		/// </summary>
		PSM_PAPERWIDTH_5INCH						= 127,
		/// <summary>
		/// 6インチ
		/// </summary>
		PSM_PAPERWIDTH_6INCH						= 152,
		/// <summary>
		/// 8インチ
		/// </summary>
		PSM_PAPERWIDTH_8INCH						= 203,
		/// <summary>
		/// A4
		/// </summary>
		PSM_PAPERWIDTH_A4							= 210,

	};

	/// <summary>
	/// ジョブキャンセル種別
	/// </summary>
	public enum PSM_CANCELJOB_TYPE
	{
		/// <summary>
		/// 即時キャンセル
		/// </summary>
		PSM_CANCELJOB_IMMEDIATELY					= 0,
		/// <summary>
		/// 未印刷分をキャンセル
		/// </summary>
		PSM_CANCELJOB_UNPRINTED						= 1,
	};
}
