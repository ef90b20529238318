using System;

namespace VelneNo.Common
{
	/// <summary>
	/// Windows hook callback (SetWindowsHookEx).
	/// </summary>
	internal delegate IntPtr HelpHookProc(int code, IntPtr wParam, IntPtr lParam);
}
