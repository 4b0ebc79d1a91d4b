// Stand-in for the phone's Back key: a right click is Back. As the key does on the phone, it
// reports Back once a press, on the first call that sees the right button down.
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static bool wasDown;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            var down = (X11Pointer.Query(out _) & X11Pointer.RightButton) != 0;
            var back = down && !wasDown ? Buttons.Back : 0;
            wasDown = down;
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(back), new GamePadDPad());
        }
    }
}
