using System.Drawing;
using System.Windows.Forms;

namespace Connectivity.Library.Common.Windows
{
    /// <summary>
    /// What the host hands the plug-in when it loads it: its application object and its font.
    /// </summary>
    public static class InvAppWrapper
    {
        public static object Application { get; set; }

        /// <summary>
        /// Null until the host sets it.
        /// </summary>
        public static Font CurrentFont { get; set; }
    }

    public static class FontUtil
    {
        /// <summary>
        /// The control's children take the font from it. A null font leaves the control as it is.
        /// </summary>
        public static void SetControlFont(Control control, Font font)
        {
            if (font != null)
                control.Font = font;
        }
    }
}
