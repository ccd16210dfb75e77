// Stand-in for the display host program, which can't be had here. It does the host's part only:
// it loads DotNetHostModule.dll, starts a meter for each line of a layout file (name width
// height), draws them every second, opens the configuration on a click and answers the messages
// that the Samurize class sends through the user32 stand-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

public class DisplayHost : Form
{
	public delegate int MessageHandler(int hwnd, int msg, int wParam, int lParam);

	[DllImport("user32.dll")]
	public static extern void SetMessageHandler(MessageHandler handler);

	[DllImport("libc")]
	private static extern IntPtr mmap(IntPtr address, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

	private class Meter { public string name; public int id; public Panel panel; }

	private static Dictionary<string, MethodInfo> entries;
	private readonly List<Meter> meters = new List<Meter>();
	private readonly MessageHandler handler;
	private readonly string layout;
	private readonly int dlltype;
	private readonly FlowLayoutPanel meterPanel = new FlowLayoutPanel();
	private readonly Timer timer = new Timer();
	private readonly NotifyIcon tray = new NotifyIcon();

	[STAThread]
	public static void Main(string[] args)
	{
		Application.Run(new DisplayHost(args.Length > 0 ? args[0] : "meters.txt"));
	}

	/// <summary>
	/// Loads the module and finds each entry by the EntryPoint of its UnmanagedCallersOnly
	/// attribute.
	/// </summary>
	public static void LoadModule(string path)
	{
		entries = new Dictionary<string, MethodInfo>();
		foreach (Type type in Assembly.LoadFrom(path).GetTypes())
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				foreach (CustomAttributeData attribute in method.GetCustomAttributesData())
					foreach (CustomAttributeNamedArgument argument in attribute.NamedArguments)
						if (attribute.AttributeType.Name == "UnmanagedCallersOnlyAttribute" && argument.MemberName == "EntryPoint")
							entries[(string)argument.TypedValue.Value] = method;
	}

	/// <summary>
	/// A null-terminated UTF-16 copy of text in memory mapped below 2 GiB, so that its address
	/// fits the int that a message answers.
	/// </summary>
	public static int LowString(string text)
	{
		byte[] bytes = Encoding.Unicode.GetBytes(text + "\0");
		for (long address = 0x10000000; address < 0x80000000L; address += 0x10000) {
			// PROT_READ | PROT_WRITE; MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE
			IntPtr memory = mmap(new IntPtr(address), (UIntPtr)bytes.Length, 3, 0x100022, -1, IntPtr.Zero);
			if (memory.ToInt64() != address) continue;
			Marshal.Copy(bytes, 0, memory, bytes.Length);
			return (int)address;
		}
		throw new OutOfMemoryException("No memory free below 2 GiB.");
	}

	public DisplayHost(string layout)
	{
		this.layout = layout;
		Text = "Display host: " + layout;
		ClientSize = new Size(400, 200);
		meterPanel.Dock = DockStyle.Fill;
		Button configure = new Button();
		configure.Text = "Configure";
		configure.Dock = DockStyle.Bottom;
		configure.Click += delegate { Call("configure"); meterPanel.Invalidate(true); };
		Controls.Add(meterPanel);
		Controls.Add(configure);
		tray.Icon = SystemIcons.Application;
		tray.Text = Text;
		handler = OnMessage;
		SetMessageHandler(handler);

		LoadModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DotNetHostModule.dll"));
		Call("DllMain", IntPtr.Zero, 1u, IntPtr.Zero);
		dlltype = (int)Call("dlltype");
		StartMeters();
		timer.Interval = 1000;
		timer.Tick += delegate { meterPanel.Invalidate(true); };
		timer.Start();
		FormClosing += delegate { StopMeters(); tray.Visible = false; };
	}

	/// <summary>
	/// Calls an entry of the module; an exception that it throws is printed.
	/// </summary>
	public static unsafe object Call(string entry, params object[] args)
	{
		try {
			object result = entries[entry].Invoke(null, args);
			// A pointer comes back boxed; the entries take it as IntPtr.
			return result is Pointer ? new IntPtr(Pointer.Unbox(result)) : result;
		}
		catch (Exception e) {
			Console.WriteLine(entry + ": " + (e.InnerException ?? e));
			return null;
		}
	}

	/// <summary>
	/// load_settings or save_settings with the layout file and the meter's name.
	/// </summary>
	private void CallSettings(string entry, Meter meter)
	{
		IntPtr file = Marshal.StringToHGlobalAnsi(layout), section = Marshal.StringToHGlobalAnsi(meter.name);
		Call(entry, meter.id, file, section);
		Marshal.FreeHGlobal(file);
		Marshal.FreeHGlobal(section);
	}

	private void StartMeters()
	{
		foreach (string line in File.ReadAllLines(layout)) {
			string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length < 3) continue;
			Meter meter = new Meter { name = fields[0], panel = new Panel() };
			meter.panel.Size = new Size(int.Parse(fields[1]), int.Parse(fields[2]));
			meter.id = (int)Call("dllstartup", Handle, dlltype);
			CallSettings("load_settings", meter);
			meter.panel.Paint += (sender, e) => PaintMeter(meter.id, meter.name, e.Graphics, meter.panel.Width, meter.panel.Height);
			meter.panel.Click += delegate { Call("vis_configure", meter.id); meter.panel.Invalidate(); };
			meters.Add(meter);
			meterPanel.Controls.Add(meter.panel);
		}
	}

	private void StopMeters()
	{
		foreach (Meter meter in meters) {
			CallSettings("save_settings", meter);
			Call("dllshutdown", meter.id);
		}
		meters.Clear();
		meterPanel.Controls.Clear();
	}

	/// <summary>
	/// draw gives the meter's value, which repaint gets with the HDC of the Paint event.
	/// </summary>
	public static void PaintMeter(int id, string meter, Graphics g, int width, int height)
	{
		IntPtr name = Marshal.StringToHGlobalAnsi(meter);
		object value = Call("draw", id, name);
		IntPtr hdc = g.GetHdc();
		try {
			Call("repaint", hdc, id, value, width, height);
		}
		finally {
			g.ReleaseHdc(hdc);
			Marshal.FreeHGlobal(name);
		}
	}

	private int OnMessage(int hwnd, int msg, int wParam, int lParam)
	{
		Console.WriteLine("Message " + msg + " (" + wParam + ") to window " + hwnd);
		switch (msg) {
			case 40000: StopMeters(); StartMeters(); break;
			case 40001: timer.Enabled = wParam == 0; break;
			case 40002: Visible = wParam != 0; break;
			case 40003: tray.Visible = wParam != 0; break;
			case 40004: Close(); break;
			case 40021: return LowString(Path.GetFileName(layout));
			case 40022: return LowString(Path.GetDirectoryName(Path.GetFullPath(layout)));
		}
		return 0;
	}
}
