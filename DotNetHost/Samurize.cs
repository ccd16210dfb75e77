/*
 * Static helpers that send window messages through user32 SendMessage to the target window whose
 * handle the caller passes in. The show, pause and tray icon helpers each use one message and pass
 * 1 in wParam to turn the state on and 0 to turn it off. The two getters read the message's return
 * value as the address of a text and copy it into a managed string. Handles are narrowed to 32-bit
 * ints to match the declared SendMessage signature.
 */
using System;
using System.Runtime.InteropServices;

namespace DotNetHost
{
	public class Samurize
	{
		private const int WM_SAM_RELOAD_CONFIG		= (40000);
		private const int WM_SAM_PAUSE				= (40001);
		private const int WM_SAM_SHOW				= (40002);
		private const int WM_SAM_SHOWTRAYICON		= (40003);
		private const int WM_SAM_EXIT				= (40004);
		private const int WM_SAM_SET_CLIENTSETTING	= (40005);
		private const int WM_SAM_SET_CLIENTPOSITION	= (40006);
		private const int WM_SAM_LOAD_CONFIGFILE	= (40007);
		private const int WM_SAM_SET_REFRESHINTERVAL= (40008);
		private const int WM_SAM_EDITCONFIGFILE		= (40009);
		private const int WM_SAM_TOGGLE_PAUSE		= (40010);
		private const int WM_SAM_TOGGLE_SHOW		= (40011);
		private const int WM_SAM_TOGGLE_SHOWTRAYICON= (40012);
		private const int WM_SAM_TOGGLE_CLIENTSETTING=(40013);

		private const int WM_SAM_SERVER_XML_OUTPUT	= (40017);
		private const int WM_SAM_SERVER_PNG_OUTPUT	= (40018);

		private const int WM_SAM_GET_INSTANCENAME	= (40020);
		private const int WM_SAM_GET_CONFIGNAME		= (40021);
		private const int WM_SAM_GET_CONFIGPATH		= (40022);
		private const int WM_SAM_GET_LANGUAGEFILE	= (40023);

		private const int WM_SAM_GET_CLIENTPOSITION	= (40050);
		private const int WM_SAM_GET_CLIENTSETTING	= (40051);
		private const int WM_SAM_GET_REFRESHINTERVAL= (40052);

		private const int WM_SAM_IS_PAUSED			= (40080);
		private const int WM_SAM_IS_VISIBLE			= (40081);
		private const int WM_SAM_IS_TRAYICONVISIBLE	= (40082);

		// LoadParam constants
		private const int SAM_LOAD_CONFIG         = (1000);

		// ClientSetting constants
		private const int SAM_CLIENT_LOCKED       = (2000);
		private const int SAM_CLIENT_CLICKTHRU    = (2001);
		private const int SAM_CLIENT_USEDESIGNPOS = (2002);
		private const int SAM_CLIENT_SNAP         = (2003);
		private const int SAM_CLIENT_SNAPTOCLIENTS= (2004);

		/// <summary>
		/// Declared with an int handle and int parameters, so pointers must be passed as 32-bit
		/// values.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="SendMessage")]
		public static extern int SendMessage(int samurize_hwnd,int msg, int wParam, int lParam);

		public static void ReloadSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_RELOAD_CONFIG,0,0);
		}

		/// <summary>
		/// Pausing and resuming use the same message and differ only in wParam: 1 pauses and 0
		/// resumes.
		/// </summary>
		public static void PauseSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_PAUSE,1,0);
		}

		public static void UnpauseSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_PAUSE,0,0);
		}

		public static void ShowSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_SHOW,1,0);
		}

		public static void HideSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_SHOW,0,0);
		}

		public static void ShowTrayIcon(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_SHOWTRAYICON,1,0);
		}

		public static void HideTrayIcon(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_SHOWTRAYICON,0,0);
		}

		public static void ExitSamurize(IntPtr Samurize_hwnd){
			SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_EXIT,0,0);
		}

		/// <summary>
		/// The project must be compiled with unsafe code allowed. new string(char*) reads UTF-16
		/// characters up to the first null, so the returned address must point to such a string in
		/// this process; a zero return gives an empty string.
		/// </summary>
		unsafe public static string GetConfigName (IntPtr Samurize_hwnd){
			int ptr = SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_GET_CONFIGNAME,0,0);
			return new string ((char *)ptr);
		}
		unsafe public static string GetConfigPath (IntPtr Samurize_hwnd){
			int ptr = SendMessage(Samurize_hwnd.ToInt32(),Samurize.WM_SAM_GET_CONFIGPATH,0,0);
			return new string ((char *)ptr);
		}
	}
}
