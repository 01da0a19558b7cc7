/*
 * Declares static P/Invoke entry points into the native LORLENO.Core.dll, so managed callers can
 * reach its functions directly. The class holds no state, and every member is an extern
 * declaration whose work happens in the native library. Each declaration returns a long. Most
 * operations come as suffixed L, P and E variants that differ only in the arguments they pass.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraReports.UI;
using DevExpress.XtraCharts;

namespace LORLENO.Public.Common
{
	public class Core
	{
		/// <summary>
		/// No CharSet is set on these imports, so string arguments are marshaled with the default
		/// Ansi conversion.
		/// </summary>
		[DllImport("LORLENO.Core.dll", EntryPoint = "GetVersion")]
		public static extern long GetVersion(StringBuilder Version);
		[DllImport("LORLENO.Core.dll", EntryPoint = "GetHardwareID")]
		public static extern long GetHardwareID(StringBuilder ID);
		[DllImport("LORLENO.Core.dll", EntryPoint = "GetLicense")]
		public static extern long GetLicense(string License);
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateMasterL")]
		public static extern long CreateMasterL();
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateMasterP")]
		public static extern long CreateMasterP();
		/// <summary>
		/// Only the E variants take a data source, user ID and password. Their L and P siblings
		/// take just a catalog name, or nothing for the master calls.
		/// </summary>
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateMasterE")]
		public static extern long CreateMasterE(string DataSource, string UserID, string Password);
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateBookL")]
		public static extern long CreateBookL(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateBookP")]
		public static extern long CreateBookP(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "CreateBookE")]
		public static extern long CreateBookE(string DataSource, string CataLog, string UserID, string Password);
		[DllImport("LORLENO.Core.dll", EntryPoint = "UpdateBookL")]
		public static extern long UpdateBookL(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "UpdateBookP")]
		public static extern long UpdateBookP(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "UpdateBookE")]
		public static extern long UpdateBookE(string DataSource, string CataLog, string UserID, string Password);
		[DllImport("LORLENO.Core.dll", EntryPoint = "ClearBookL")]
		public static extern long ClearBookL(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "ClearBookP")]
		public static extern long ClearBookP(string CataLog);
		[DllImport("LORLENO.Core.dll", EntryPoint = "ClearBookE")]
		public static extern long ClearBookE(string DataSource, string CataLog, string UserID, string Password);
	}
}
