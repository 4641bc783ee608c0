/*
 * Holds the native declarations for user32, gdi32 and dwmapi, plus a small name-and-position
 * record. The structs use sequential layout so that their fields line up with the native POINT,
 * SIZE and BLENDFUNCTION, which lets them go by reference into UpdateLayeredWindow.
 * DwmIsCompositionEnabled is wrapped so that a failed call reads as "composition off" instead of
 * an HRESULT.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeNex
{
    /// <summary>
    /// The Windows calls, constants and structs that the layered main window uses.
    /// </summary>
    internal static class Win32
    {
        public const int WM_SETICON = 0x0080;
        public const int WS_EX_LAYERED = 0x00080000;
        /// <summary>
        /// AC_SRC_OVER goes in BlendOp. AC_SRC_ALPHA goes in AlphaFormat, so that the source
        /// bitmap's own per-pixel alpha is used.
        /// </summary>
        public const byte AC_SRC_OVER = 0x00;
        public const byte AC_SRC_ALPHA = 0x01;
        /// <summary>
        /// Passed as dwFlags so that UpdateLayeredWindow applies the BLENDFUNCTION given in pblend.
        /// </summary>
        public const int ULW_ALPHA = 0x00000002;

        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;

            public Size(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// Pack = 1 keeps the four bytes together with no padding, which gives the four-byte native
        /// struct that UpdateLayeredWindow reads through the pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        /// <summary>
        /// A DC taken here is released with ReleaseDC for the same hWnd. It is not deleted with
        /// DeleteDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize,
            IntPtr hdcSrc, ref Point pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// A memory DC from this call is freed with DeleteDC, not ReleaseDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        /// <summary>
        /// Returns the object that was selected before, so the caller can select it back into the
        /// DC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("dwmapi.dll")]
        private static extern int DwmIsCompositionEnabled(out bool enabled);

        public static bool DwmIsCompositionEnabled()
        {
            bool enabled;
            // The && reads enabled only when the HRESULT is 0. For example, a nonzero result gives
            // false whatever enabled holds, and 0 with enabled true gives true.
            return 0 == DwmIsCompositionEnabled(out enabled) && enabled;
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmEnableComposition(bool fEnable);
    }

    /// <summary>
    /// One image of a composed picture: its name and where it goes. An X below 0 centres it.
    /// </summary>
    public class FileSpec
    {
        public string fileName;
        public System.Drawing.Point location;

        public FileSpec(string fileName, System.Drawing.Point location)
        {
            this.fileName = fileName;
            this.location = location;
        }
    }
}
