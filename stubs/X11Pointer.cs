// Where the stand-ins for the phone's touch screen and Back key read the mouse: they ask the X
// server itself, because SDL's mouse state only follows the pointer while the game's window
// pumps its events, and not during a drag. The game runs full screen, so the screen's
// coordinates are the game's.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    static class X11Pointer
    {
        public const uint LeftButton = 1 << 8;
        public const uint RightButton = 1 << 10;

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int windowX, out int windowY, out uint buttons);

        static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

        public static uint Query(out Vector2 position)
        {
            XQueryPointer(display, XDefaultRootWindow(display), out _, out _, out var x, out var y, out _, out _, out var buttons);
            position = new Vector2(x, y);
            return buttons;
        }
    }
}
