// Stand-in for the Windows script control (MSScriptControl.ScriptControlClass), which is COM and
// can't be had here. It holds only what ExternalCall calls. JScript runs for real on Jint; there
// is no VBScript engine, so a VBScript call throws NotSupportedException.
using System;
using Jint;

namespace MSScriptControl
{
	public class ScriptControlClass
	{
		private readonly Engine engine = new Engine();

		public string Language { get; set; }

		private bool IsVBScript { get { return "VBScript".Equals(Language, StringComparison.OrdinalIgnoreCase); } }

		public void AddCode(string code)
		{
			if (!IsVBScript) engine.Execute(code);
		}

		public object Run(string name, ref object[] args)
		{
			if (IsVBScript) throw new NotSupportedException("No VBScript engine is available.");
			return engine.Invoke(name, args).ToObject();
		}
	}
}
