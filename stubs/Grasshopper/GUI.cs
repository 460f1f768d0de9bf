// Plain stand-in for Grasshopper (namespaces Grasshopper.Kernel.Attributes, Grasshopper.GUI,
// Grasshopper.GUI.Canvas and Grasshopper): object attributes that draw into a bitmap, the canvas, the
// document editor window with its menu strip, Instances and CentralSettings.
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.Display;

namespace Grasshopper.Kernel
{
    public interface IGH_Attributes
    {
        bool Selected { get; set; }
        IGH_DocumentObject DocObject { get; }
        RectangleF Bounds { get; }
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }

        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public virtual bool Selected { get; set; }
        public RectangleF Bounds { get; set; }

        protected virtual void Layout() => Bounds = new RectangleF(0, 0, 80, 24);

        // Draws a box with the object's nickname on the Objects channel.
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) return;
            var box = Rectangle.Round(Bounds);
            using var fill = new SolidBrush(Selected ? Color.FromArgb(200, 230, 200) : Color.FromArgb(220, 220, 220));
            graphics.FillRectangle(fill, box);
            graphics.DrawRectangle(Pens.Black, box);
            using var font = new Font(FontFamily.GenericSansSerif, 8f);
            graphics.DrawString(Owner.NickName ?? string.Empty, font, Brushes.Black, Bounds.X + 4, Bounds.Y + 4);
        }

        // Host side: lays the object out and renders one channel into a bitmap of its size.
        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            Layout();
            using var bitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(Bounds.Width) + 1), Math.Max(1, (int)Math.Ceiling(Bounds.Height) + 1));
            using var graphics = Graphics.FromImage(bitmap);
            graphics.TranslateTransform(-Bounds.X, -Bounds.Y);
            Render(canvas, graphics, channel);
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<GH_Component>
    {
        public GH_ComponentAttributes(GH_Component owner) : base(owner) { }

        protected override void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = new RectangleF(0, 0, 120, 20 * rows + 20);
        }

        // The box, the nickname, and the message underneath when there is one.
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects || string.IsNullOrEmpty(Owner.Message)) return;
            using var font = new Font(FontFamily.GenericSansSerif, 7f);
            graphics.DrawString(Owner.Message, font, Brushes.Black, Bounds.X + 4, Bounds.Bottom - 14);
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Groups, Wires, Objects, Overlay, First, Last }

    // The stand-in canvas draws nothing; it holds the document it shows.
    public class GH_Canvas
    {
        public GH_Canvas() { }
        public GH_Canvas(GH_Document document) { Document = document; }
        public GH_Document Document { get; set; }
    }
}

namespace Grasshopper.GUI
{
    // The editor window with its menu strip as MainMenuStrip.
    public class GH_DocumentEditor : Form
    {
        public GH_DocumentEditor()
        {
            Text = "Grasshopper";
            var menu = new MenuStrip();
            Controls.Add(menu);
            MainMenuStrip = menu;
        }
    }
}

namespace Grasshopper
{
    public static class Instances
    {
        public delegate void CanvasCreatedEventHandler(GH_Canvas canvas);

        public static event CanvasCreatedEventHandler CanvasCreated;

        public static GH_DocumentEditor DocumentEditor { get; private set; }
        public static Eto.Forms.Form EtoDocumentEditor { get; private set; }
        public static GH_Canvas ActiveCanvas { get; private set; }

        // Host side: makes the editor and a canvas on a new document, shows the editor (not modal)
        // and raises CanvasCreated.
        public static void ShowDocumentEditor()
        {
            Rhino.UI.EtoStandIn.Initialize();
            DocumentEditor = new GH_DocumentEditor();
            EtoDocumentEditor = new Eto.Forms.Form { Title = "Grasshopper" };
            ActiveCanvas = new GH_Canvas(new GH_Document());
            DocumentEditor.Show();
            CanvasCreated?.Invoke(ActiveCanvas);
        }
    }

    public static class CentralSettings
    {
        public static PointStyle PreviewPointStyle { get; set; } = PointStyle.ControlPoint;
        public static float PreviewPointRadius { get; set; } = 3f;
        public static bool PreviewMeshEdges { get; set; } = true;
    }
}
