// Plain stand-in for Rhino's RhinoCommon (namespace Rhino.UI): the colour dialog, shown with Mono's
// Windows Forms ColorDialog.
using Rhino.Display;

namespace Rhino.UI
{
    public static class Dialogs
    {
        // Windows Forms' ColorDialog has no alpha control, so allowAlpha changes nothing here.
        public static bool ShowColorDialog(ref Color4f colour, bool allowAlpha)
        {
            using var dialog = new System.Windows.Forms.ColorDialog { Color = colour.AsSystemColor(), FullOpen = true };
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
            var c = dialog.Color;
            colour = Color4f.FromArgb(c.A, c.R, c.G, c.B);
            return true;
        }
    }
}
