using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// イベントの到着時に呼び出される<br/>
	/// 非同期で印刷を実行しているときでも なるべく 早く返却すること<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">イベント情報</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFYEVENT(
		ref PSM_EVENTINFO inNotifyInfo
		);


	/// <summary>
	/// 初期化完了(停止モード終了時)通知時に呼び出される<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">初期化完了通知情報</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFYINITIALIZECOMPLETION(
		ref PSM_INITIALIZECOMPLETEINFO inNotifyInfo
		);

	/// <summary>
	/// メンテナンス完了通知時に呼び出される<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">メンテナンス完了情報</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFYMAINTENANCECOMPLETION(
	ref	PSM_MAINTENANCECOMPLETEINFO inNotifyInfo
		);

	/// <summary>
	/// 印刷完了通知動作モードの印刷完了時に呼び出される<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">印刷完了情報</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFYPRINTCOMPLETION(
		ref PSM_PRINTCOMPLETIONINFO inNotifyInfo
		);

	/// <summary>
	/// 印刷完了通知(拡張)<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">印刷完了情報(拡張)</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFYPRINTCOMPLETION_EX(
		ref PSM_PRINTCOMPLETIONINFO_EX inNotifyInfo
		);

	/// <summary>
	/// プリンタ変更通知<br/>
	/// OS メッセージスレッドにて同期実行される
	/// </summary>
	/// <param name="inNotifyInfo">PRINTERCHANGED通知を受けるポインタ <see cref="PSM_PRINTERCHANGEDINFO"/></param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_NOTIFY_PRINTERCHANGED(
		ref PSM_PRINTERCHANGEDINFO inNotifyInfo
		);

	/// <summary>
	/// オプション描画
	/// </summary>
	/// <param name="inNotifyInfo">オプション描画情報</param>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void PSM_OPTIONAL_PRINT_DRAW(
	ref PSM_OPTIONAL_PRINT_DRAW_INFO inNotifyInfo
		);
}
