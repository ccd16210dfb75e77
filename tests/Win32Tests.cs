using System;
using System.Collections.Generic;
using System.IO;
using DotNetHost;
using Xunit;

namespace Tests
{
	public class Win32Tests
	{
		[Fact]
		public void IniEntriesAreWrittenListedAndRemoved()
		{
			string file = Path.GetFullPath("meter.ini");
			// A 300-character value checks that long values come back whole.
			string text = new string('v', 300);
			Win32.SetValue("Meter", "colour", "red", file);
			Win32.SetValue("Meter", "text", text, file);
			// Sixty entries give a long name list to read back.
			for (int i = 0; i < 60; i++) Win32.SetValue("Other", "entry" + i, "x", file);
			Assert.Equal(text, Win32.GetValue("Meter", "text", file));
			Assert.Equal(new[] { "colour", "text" }, Win32.GetEntryNames("Meter", file));
			Assert.Equal(60, Win32.GetEntryNames("Other", file).Length);
			Assert.True(Win32.HasEntry("Meter", "colour", file));
			// A null value removes the entry rather than storing an empty one.
			Win32.SetValue("Meter", "colour", null, file);
			Assert.False(Win32.HasEntry("Meter", "colour", file));
			// A missing entry reads as an empty string.
			Assert.Equal("", Win32.GetValue("Meter", "colour", file));
		}

		[Fact]
		public void ResetFPUSetsTheDefaultControlWord()
		{
			Win32.ResetFPU();
			// A mask of zero reads the control word without changing it.
			Assert.Equal(0x9001F, Win32._controlfp(0, 0));
		}

		[Fact]
		public void NativeLibraryIsLoadedAndFreed()
		{
			IntPtr library = Win32.LoadLibrary(Path.GetFullPath("libmsvcr70.so"));
			Assert.NotEqual(IntPtr.Zero, library);
			Assert.NotEqual(0, Win32.FreeLibrary(library));
		}

		[Fact]
		public void SamurizeMessagesReachTheDisplayHost()
		{
			var messages = new List<string>();
			DisplayHost.MessageHandler handler = (hwnd, msg, wParam, lParam) => {
				messages.Add(hwnd + ":" + msg + ":" + wParam);
				return msg == 40021 ? DisplayHost.LowString("meters.txt") : 0;
			};
			DisplayHost.SetMessageHandler(handler);
			IntPtr window = new IntPtr(4242);
			Samurize.PauseSamurize(window);
			Samurize.UnpauseSamurize(window);
			Assert.Equal("meters.txt", Samurize.GetConfigName(window));
			// Pause sends wParam 1 and unpause 0, both to the given window.
			Assert.Equal(new[] { "4242:40001:1", "4242:40001:0", "4242:40021:0" }, messages);
			// Keeps the handler delegate reachable until every message has been handled.
			GC.KeepAlive(handler);
		}
	}
}
