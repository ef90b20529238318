/*
 * Wraps native window, GDI and scroll-bar calls from GdiNative in static helpers, along with
 * integer constants named after window messages and scroll flags. Most methods pass their
 * arguments straight through and return the native result. The scroll-bar helpers use a flag to
 * choose between the flat and the standard native call, and turn bool arguments into 1 or 0. The
 * hook helpers return a handle that callers later pass to CallNextHook and RemoveHook. GetLowWord
 * and GetHighWord split a packed message parameter into signed 16-bit halves.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace VelneNo.Common
{
	internal class WindowHelper
	{
		public const int WmMouseMove = 512;

		public const int WmKeyDown = 256;

		public const int WmSysKeyDown = 260;

		public const int WmChar = 258;

		public const int WmLButtonDown = 513;

		public const int WmLButtonUp = 514;

		/// <summary>
		/// Has the same value as WmMouseMove, so the two names can be used interchangeably.
		/// </summary>
		public const int MouseMoveCode = 512;

		public const int WmRButtonDown = 768;

		public const int WmRButtonUp = 769;

		public const int WmMButtonDown = 770;

		public const int WmMButtonUp = 771;

		public const int WmAppCommand = 198;

		public const int WmMButtonDoubleClick = 772;

		public const int ScrollBarVerticalFlag = 8192;

		public const int ScrollBarHorizontalFlag = 32768;

		public const int ScrollBarLineFlag = 16384;

		public const int ScrollBarPageFlag = 4096;

		public const int WmCaptureChanged = 533;

		public const int WmExtended794 = 794;

		public const int WmExtended1025 = 1025;

		public const int WmInitMenu = 272;

		public const int WmNcMouseMove = 133;

		public const int WmNcMouseMoveAlt = 134;

		public const int WmSpace = 32;

		public const int WmSysKeyUp = 277;

		public const int WmSysKeyDownAlt = 276;

		public const int WmMouseWheelFlag = 8388608;

		public static bool SetTopmostWindowPos(IntPtr handle, int x, int y, int width, int height)
		{
			// Passes the handle as new IntPtr(-1) as the insert-after window, and the flag word 80
			// with the given position and size.
			return GdiNative.SetWindowPos(handle, new IntPtr(-1), x, y, width, height, 80);
		}

		public static Size GetScreenSize()
		{
			// The screen DC comes from a zero window handle and is released in the finally block,
			// even if GetDeviceCaps throws.
			IntPtr screenDc = GdiNative.GetDC(IntPtr.Zero);
			try
			{
				// Device capability 8 is read as width and 10 as height.
				return new Size(GdiNative.GetDeviceCaps(screenDc, 8), GdiNative.GetDeviceCaps(screenDc, 10));
			}
			finally
			{
				GdiNative.ReleaseDC(IntPtr.Zero, screenDc);
			}
		}

		public static void ShowScrollBar(IntPtr handle, bool flat, int bar, int value, bool show)
		{
			// When flat is true the flat scroll-bar API must already be set up for the window,
			// which InitializeFlatScrollBars does.
			if (flat)
			{
				GdiNative.FlatSbShowScrollBar(handle, bar, value, show ? 1 : 0);
			}
			else
			{
				GdiNative.ShowScrollBarNative(handle, bar, value, show ? 1 : 0);
			}
		}

		public static void EnableScrollBar(IntPtr handle, bool flat, int arrows, bool vertical)
		{
			if (flat)
			{
				GdiNative.FlatSbEnableScrollBar(handle, vertical ? 1 : 0, arrows);
			}
			else
			{
				GdiNative.EnableScrollBarNative(handle, vertical ? 1 : 0, arrows);
			}
		}

		public static int GetScrollBarInfo(IntPtr handle, bool flat, bool vertical)
		{
			// The vertical bool becomes 1 or 0 as the bar selector for both the flat and the
			// standard call.
			return flat ? GdiNative.FlatSbGetScrollInfo(handle, vertical ? 1 : 0) : GdiNative.GetScrollInfoNative(handle, vertical ? 1 : 0);
		}

		public static int GetScrollBarFlags(IntPtr handle, bool flat, bool vertical)
		{
			return flat ? GdiNative.FlatSbGetScrollFlags(handle, vertical ? 1 : 0) : GdiNative.GetScrollFlagsNative(handle, vertical ? 1 : 0);
		}

		public static int GetScrollBarSize(bool vertical)
		{
			// The metric index is 20 when vertical is true and 21 otherwise.
			return GdiNative.GetSystemMetrics(vertical ? 20 : 21);
		}

		public static int GetDoubleClickInterval()
		{
			return GdiNative.GetDoubleClickTime();
		}

		public static IntPtr SendWindowMessage(IntPtr handle, int message, IntPtr wParam, IntPtr lParam)
		{
			return GdiNative.SendMessage(handle, message, wParam, lParam);
		}

		public static bool PostWindowMessage(IntPtr handle, int message, IntPtr wParam, IntPtr lParam)
		{
			return GdiNative.PostMessage(handle, message, wParam, lParam);
		}

		/// <summary>
		/// Passing a zero module together with the current native thread id limits the hook to this
		/// thread. The caller must keep hookProc referenced until RemoveHook runs, or the garbage
		/// collector may collect the marshalled delegate.
		/// </summary>
		public static IntPtr InstallJournalHook(HelpHookProc hookProc)
		{
			return GdiNative.SetWindowsHookEx(7, hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
		}

		public static IntPtr InstallMessageHook(HelpHookProc hookProc)
		{
			return GdiNative.SetWindowsHookEx(4, hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
		}

		public static bool RemoveHook(IntPtr hook)
		{
			return GdiNative.UnhookWindowsHookEx(hook);
		}

		/// <summary>
		/// The hook argument is the handle that one of the install methods returned.
		/// </summary>
		public static IntPtr CallNextHook(IntPtr hook, int code, IntPtr wParam, IntPtr lParam)
		{
			return GdiNative.CallNextHookEx(hook, code, wParam, lParam);
		}

		/// <summary>
		/// lParam must point to memory laid out as GdiNative.HitTestData. The location is copied
		/// into point, and the window handle is returned.
		/// </summary>
		public static IntPtr GetHitTestPoint(IntPtr lParam, out Point point)
		{
			GdiNative.HitTestData hitTest = (GdiNative.HitTestData)Marshal.PtrToStructure(lParam, typeof(GdiNative.HitTestData));
			point = new Point(hitTest.Location.X, hitTest.Location.Y);
			return hitTest.WindowHandle;
		}

		public static bool EnumerateChildWindows(IntPtr parent, ChildWindowCallback callback, IntPtr data)
		{
			return GdiNative.EnumChildWindows(parent, callback, data);
		}

		public static bool IsMouseMessage(int message)
		{
			// Only 513 to 520 and 161 to 169 count as mouse messages, so WmMouseMove (512) returns
			// false.
			return (message >= WindowHelper.WmLButtonDown && message <= 520) || (message >= 161 && message <= 169);
		}

		public static string GetWindowText(IntPtr handle)
		{
			return GdiNative.GetWindowTextNative(handle);
		}

		public static void SetWindowText(IntPtr handle, string text)
		{
			GdiNative.SetWindowTextNative(handle, text);
		}

		public static string GetClassName(IntPtr handle)
		{
			return GdiNative.GetClassNameNative(handle);
		}

		public static IntPtr GetWindowDeviceContext(IntPtr handle)
		{
			return GdiNative.GetWindowDC(handle);
		}

		public static int ReleaseDeviceContext(IntPtr handle, IntPtr deviceContext)
		{
			return GdiNative.ReleaseDC(handle, deviceContext);
		}

		public static bool CreateCaret(IntPtr handle, int width, int height)
		{
			return GdiNative.CreateCaret(handle, IntPtr.Zero, width, height);
		}

		public static bool ShowCaret(IntPtr handle)
		{
			return GdiNative.ShowCaret(handle);
		}

		public static bool DestroyCaret()
		{
			return GdiNative.DestroyCaret();
		}

		public static bool SetCaretPosition(int x, int y)
		{
			return GdiNative.SetCaretPos(x, y);
		}

		public static IntPtr SetCursorHandle(IntPtr cursor)
		{
			return GdiNative.SetCursor(cursor);
		}

		public static short GetLowWord(IntPtr value)
		{
			// Narrowing to short keeps the low 16 bits as a signed value. For example, 0x0005FFFF
			// gives -1, and 0x00050003 gives 3.
			return (short)value.ToInt64();
		}

		public static short GetHighWord(IntPtr value)
		{
			// Only bits 16 to 31 survive the narrowing to short, so on 64-bit builds any bits above 32
			// in the pointer are ignored.
			return (short)(value.ToInt64() >> 16);
		}

		public static void ScrollArea(IntPtr handle, int dx, int dy, System.Drawing.Rectangle rect)
		{
			GdiNative.ScrollWindowNative(handle, dx, dy, rect);
		}

		public static bool GetKeyStateFlag()
		{
			return GdiNative.GetKeyStateNative(8);
		}

		public static int ExcludeClipArea(IntPtr deviceContext, int left, int top, int right, int bottom)
		{
			return GdiNative.ExcludeClipRect(deviceContext, left, top, right, bottom);
		}

		public static ScrollEventType ToScrollEventType(int code)
		{
			// Codes 0 to 7 map one to one. Any other code, including 8 or a negative one, becomes
			// EndScroll.
			switch (code)
			{
			case 0:
				return ScrollEventType.SmallDecrement;
			case 1:
				return ScrollEventType.SmallIncrement;
			case 2:
				return ScrollEventType.LargeDecrement;
			case 3:
				return ScrollEventType.LargeIncrement;
			case 4:
				return ScrollEventType.ThumbPosition;
			case 5:
				return ScrollEventType.ThumbTrack;
			case 6:
				return ScrollEventType.First;
			case 7:
				return ScrollEventType.Last;
			default:
				return ScrollEventType.EndScroll;
			}
		}

		public static bool InitializeFlatScrollBars(IntPtr handle)
		{
			// The two scroll properties are set only after initialization succeeds. The result is
			// returned either way.
			bool flag = GdiNative.InitializeFlatSB(handle);
			if (flag)
			{
				GdiNative.FlatSB_SetScrollProp(handle, 512, new IntPtr(2), true);
				// Reuses WmKeyDown only for its value 256 as a property id, next to the literal
				// 512 above.
				GdiNative.FlatSB_SetScrollProp(handle, WindowHelper.WmKeyDown, new IntPtr(2), true);
			}
			return flag;
		}

		public static bool UninitializeFlatScrollBars(IntPtr handle)
		{
			return GdiNative.UninitializeFlatSB(handle);
		}

		public static void PlayDefaultBeep()
		{
			GdiNative.MessageBeep(16);
		}

		public static void PlayBeep(int frequency, int duration)
		{
			GdiNative.Beep(frequency, duration);
		}
	}
}
