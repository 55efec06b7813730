/*
 * Declares P/Invoke bindings to the Windows profile (INI) functions in kernel32, for reading
 * strings and integers from an INI file and writing strings to it. CharSet.Unicode binds the
 * wide-character entry points, and each import may load the library only from System32.
 */
using System.Text;
using System.Runtime.InteropServices;


namespace BrariVex
{
	static class IniFileHandler
	{
		/// <summary>
		/// Copies the value of the key in the section into lpReturnedString, truncated to nSize
		/// characters including the terminator, or copies lpDefault when the key is absent; it
		/// returns the count of characters copied without the terminator, so the StringBuilder's
		/// capacity must be at least nSize.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint="GetPrivateProfileString", CharSet=global::System.Runtime.InteropServices.CharSet.Unicode)]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		public static extern uint GetPrivateProfileString(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpSecName, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpKeyName, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpDefault, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			System.Text.StringBuilder lpReturnedString, uint nSize, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpFileName);

		/// <summary>
		/// Returns the key's value read as an integer, or nDefault when the section or key is not
		/// found.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint="GetPrivateProfileInt", CharSet=global::System.Runtime.InteropServices.CharSet.Unicode)]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		public static extern uint GetPrivateProfileInt(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpSecName, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpKeyName, int nDefault, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpFileName);

		/// <summary>
		/// Writes lpString under the key, creating the section or file as needed; it returns
		/// nonzero on success, and a null key removes the whole section while a null string removes
		/// just the key.
		/// </summary>
		[global::System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint="WritePrivateProfileString", CharSet=global::System.Runtime.InteropServices.CharSet.Unicode)]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		public static extern uint WritePrivateProfileString(
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpSecName, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpKeyName, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpString, 
			[global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)]
			string lpFileName);
	}
}
