using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BizRunner
{
    /// <summary>
    /// Mouse input at a screen point, sent with user32's SendInput.
    /// </summary>
    internal class WinInput
    {
        private const uint MOUSE_MOVE = 0x0001;
        private const uint MOUSE_LEFTDOWN = 0x0002;
        private const uint MOUSE_LEFTUP = 0x0004;
        private const uint MOUSE_RIGHTDOWN = 0x0008;
        private const uint MOUSE_RIGHTUP = 0x0010;
        private const uint MOUSE_ABSOLUTE = 0x8000;

        [DllImport("user32.dll")]
        private static extern uint SendInput(uint nInputs, INPUT[] pInputs, int cbSize);

        public static void MouseClick(double x, double y)
        {
            SendMouse(x, y, MOUSE_LEFTDOWN, MOUSE_LEFTUP);
        }

        public static void MouseDClick(double x, double y)
        {
            SendMouse(x, y, MOUSE_LEFTDOWN, MOUSE_LEFTUP, MOUSE_LEFTDOWN, MOUSE_LEFTUP);
        }

        public static void MouseRightClick(double x, double y)
        {
            SendMouse(x, y, MOUSE_RIGHTDOWN, MOUSE_RIGHTUP);
        }

        /// <summary>
        /// Moves the mouse to the point (absolute, 0..65535 over the screen), then presses and releases the buttons.
        /// </summary>
        private static uint SendMouse(double x, double y, params uint[] buttons)
        {
            Rectangle theScreen = Screen.PrimaryScreen.Bounds;
            INPUT[] inputs = new INPUT[buttons.Length + 1];
            inputs[0].Type = (uint)InputType.Mouse;
            inputs[0].Data.Mouse.X = (int)(x * 65535 / (theScreen.Width - 1));
            inputs[0].Data.Mouse.Y = (int)(y * 65535 / (theScreen.Height - 1));
            inputs[0].Data.Mouse.Flags = MOUSE_MOVE | MOUSE_ABSOLUTE;
            for (int i = 0; i < buttons.Length; i++)
            {
                inputs[i + 1].Type = (uint)InputType.Mouse;
                inputs[i + 1].Data.Mouse.Flags = buttons[i];
            }
            return SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));
        }
    }
}
