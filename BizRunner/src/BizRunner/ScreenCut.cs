using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BizRunner
{
    /// <summary>
    /// Copies a part of the screen into a PNG image file.
    /// </summary>
    public class ScreenCut
    {
        public static void CutRect(string file, double x, double y, double width, double height)
        {
            using (Bitmap theImage = new Bitmap((int)width, (int)height))
            {
                using (Graphics g = Graphics.FromImage(theImage))
                {
                    g.CopyFromScreen((int)x, (int)y, 0, 0, theImage.Size);
                }
                theImage.Save(file, ImageFormat.Png);
            }
        }

        public static void CutScreen(string file, Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            CutRect(file, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }
}
