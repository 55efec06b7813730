namespace D700D800Wrapper.Define.D8001000
{
    /// <summary>
    /// プリンターステータス状態区分
    /// </summary>
    public enum PSM_STATUS
    {
        PSM_STATUS_STANDBY = 0,  //  0=スタンバイ中
        PSM_STATUS_PRINTING = 1,  //  1=印刷中
        PSM_STATUS_ERROR = 2,  //  2=エラー中
        PSM_STATUS_OPERATING = 3,  //  3=操作中
        PSM_STATUS_SLEEP = 4,  //  4=スリープ
        PSM_STATUS_OFFLINE = 5,  //  5=オフライン中
        PSM_STATUS_BUSY = 6,  //  6=ビジー中

        /// <summary>
        /// Values jump from 6 to 100, so range checks on 0 to 6 miss firmware update.
        /// </summary>
        PSM_STATUS_FIRMUPDATE = 100,  //  100=ファームウェア更新中
    };


    /// <summary>
    /// PSM情報取得要求種別
    /// </summary>
    public enum PSM_SYSINFO_ID
    {
        PSM_SYSINFO_ID_LOG = 0,   //  PSMログ情報
        /// <summary>
        /// Pairs with PSM_SYSINFO_LANGUAGE as the reply type.
        /// </summary>
        PSM_SYSINFO_ID_LCID = 1,   //  言語情報
    }
}
