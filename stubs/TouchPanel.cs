// Stand-in for the phone's touch screen, which MonoGame's desktop build never reports: the left
// mouse button is the finger, Pressed on the first call that sees it down, Moved while it stays
// down and Released on the first call after it comes up.
namespace Microsoft.Xna.Framework.Input.Touch
{
    public static class TouchPanel
    {
        static bool wasDown;

        public static TouchCollection GetState()
        {
            var down = (X11Pointer.Query(out var position) & X11Pointer.LeftButton) != 0;
            var state = down ? (wasDown ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released;
            var touched = down || wasDown;
            wasDown = down;
            if (!touched)
            {
                return new TouchCollection(new TouchLocation[0]);
            }
            return new TouchCollection(new[] { new TouchLocation(0, state, position) });
        }
    }
}
