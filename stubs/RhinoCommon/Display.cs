// Plain stand-in for Rhino's RhinoCommon (namespace Rhino.Display): colours, point styles, display
// materials and a display pipeline whose Draw* calls draw nothing but are recorded for the host.
using System.Drawing;
using System.Runtime.CompilerServices;
using Rhino.Geometry;

namespace Rhino.Display
{
    public struct Color4f
    {
        public float A { get; private set; }
        public float R { get; private set; }
        public float G { get; private set; }
        public float B { get; private set; }

        public static Color4f FromArgb(int a, int r, int g, int b) =>
            new() { A = a / 255f, R = r / 255f, G = g / 255f, B = b / 255f };

        private static int Byte(float channel) => (int)Math.Round(Math.Max(0f, Math.Min(1f, channel)) * 255f);
        public Color AsSystemColor() => Color.FromArgb(Byte(A), Byte(R), Byte(G), Byte(B));
    }

    public enum PointStyle { Simple, ControlPoint, RoundControlPoint }

    public class DisplayMaterial
    {
        public DisplayMaterial() { }
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public Color Diffuse { get; set; }
    }

    public class DrawCall
    {
        public DrawCall(string method, object geometry) { Method = method; Geometry = geometry; }
        public string Method { get; }
        public object Geometry { get; }
    }

    public class MeshDisplayAttributes
    {
        public int MeshWireThickness { get; set; } = 1;
    }

    public class DisplayPipelineAttributes
    {
        public int SurfaceEdgeThickness { get; set; } = 1;
        public MeshDisplayAttributes MeshSpecificAttributes { get; set; } = new();
    }

    public class DisplayPipeline
    {
        public DisplayPipelineAttributes DisplayPipelineAttributes { get; set; } = new();

        // Host side: every Draw* call, in order.
        public List<DrawCall> DrawCalls { get; } = new();

        private void Record(object geometry, [CallerMemberName] string method = null) => DrawCalls.Add(new DrawCall(method, geometry));

        public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) => Record(point);
        public void DrawLine(Line line, Color color) => Record(line);
        public void DrawArc(Arc arc, Color color) => Record(arc);
        public void DrawCircle(Circle circle, Color color) => Record(circle);
        public void DrawCurve(Curve curve, Color color) => Record(curve);
        public void DrawSurface(BrepFace face, Color wireColor, int wireDensity) => Record(face);
        public void DrawMeshWires(Mesh mesh, Color color) => Record(mesh);
        public void DrawSubDWires(SubD subd, Color color, float thickness) => Record(subd);
        public void DrawBox(Box box, Color color) => Record(box);
        public void DrawBrepWires(Brep brep, Color color) => Record(brep);
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Record(brep);
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Record(mesh);
        public void DrawSubDShaded(SubD subd, DisplayMaterial material) => Record(subd);
    }
}
