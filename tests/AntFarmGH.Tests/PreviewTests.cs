/*
 * Checks how the geometry output parameter of New Data Set draws in the viewport: which draw calls
 * the wire pass and the shaded pass make, and which colours and materials it reads when selected
 * or not. It also checks the clipping box the parameter reports over its items. Draw calls are
 * read from the pipeline's DrawCalls list. The colours read are logged by ColourArgs.
 */
using System.Drawing;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace AntFarmGH.Tests
{
    public class PreviewTests
    {
        [Fact]
        public void GeometryOutputDrawsPointsCurvesAndBrepsWiredAndBrepsShaded()
        {
            var doc = Harness.NewDocument();
            var dataSet = doc.Add(new AF_GH_DataSetConstruct());
            var point = new Point3d(1, 2, 3);
            var line = new LineCurve(new Point3d(0, 0, 0), new Point3d(4, 0, 0));
            var polyline = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(0, 3, 0), new Point3d(4, 3, 0) });
            var brep = Brep.CreateFromBox(new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(1, 1, 1))));
            doc.Feed(dataSet, 0, Harness.Unique("Preview"));
            // Input 3 takes the geometry: a point, a line, a polyline and a box brep, covering
            // points, curves and breps.
            doc.Feed(dataSet, 3, point, line, polyline, brep);
            doc.NewSolution(true);
            // Output 1 is cast to the geometry parameter so that its draw methods can be called
            // directly.
            var geometry = (AF_CD_GeometryParameter)dataSet.Params.Output[1];

            var wires = new DisplayPipeline();
            geometry.DrawViewportWires(new GH_PreviewArgs(wires));
            var shaded = new DisplayPipeline();
            geometry.DrawViewportMeshes(new GH_PreviewArgs(shaded));

            // The wire pass draws every item in input order, breps as wires. The shaded pass draws
            // only the brep.
            Assert.Equal(new[] { "DrawPoint", "DrawCurve", "DrawCurve", "DrawBrepWires" }, wires.DrawCalls.Select(c => c.Method));
            Assert.Equal(new object[] { point, line, polyline, brep }, wires.DrawCalls.Select(c => c.Geometry));
            var call = Assert.Single(shaded.DrawCalls);
            Assert.Equal("DrawBrepShaded", call.Method);
            Assert.Same(brep, call.Geometry);
        }

        [Fact]
        public void SelectedGeometryParameterDrawsInTheSelectedColours()
        {
            var geometry = new AF_CD_GeometryParameter();
            geometry.SetPersistentData(new Point3d(1, 1, 1), Brep.CreateFromBox(new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(1, 1, 1)))));
            var doc = Harness.NewDocument();
            doc.Add(geometry);
            doc.NewSolution(true);

            var plain = Draw(geometry);
            // Selection is set on the attributes between the two draws, so the same parameter is
            // drawn once plain and once selected.
            geometry.Attributes.Selected = true;
            var selected = Draw(geometry);

            // Unselected, exactly one wire colour and one material are read across both passes.
            // Selected, the list only has to include the selected variants.
            Assert.Equal(new[] { "WireColour", "ShadeMaterial" }, plain);
            Assert.Contains("WireColour_Selected", selected);
            Assert.Contains("ShadeMaterial_Selected", selected);
        }

        [Fact]
        public void GeometryParameterClipsToAllItsGeometryAndSkipsEmptyItems()
        {
            var geometry = new AF_CD_GeometryParameter();
            geometry.SetPersistentData(new Point3d(-1, 5, 2), Brep.CreateFromBox(new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(1, 1, 1)))));
            // A null item is appended; it must add nothing to the box and be skipped when drawing.
            geometry.PersistentData.Append(null);
            var doc = Harness.NewDocument();
            doc.Add(geometry);
            doc.NewSolution(true);

            // The box is the union of point (-1,5,2) and the unit box. Min x comes from the point
            // and min y and z from the box. Max x comes from the box and max y and z from the
            // point. That gives (-1,0,0) to (1,5,2).
            Assert.Equal((new Point3d(-1, 0, 0), new Point3d(1, 5, 2)), (geometry.ClippingBox.Min, geometry.ClippingBox.Max));
            Assert.Equal(new[] { "WireColour", "ShadeMaterial" }, Draw(geometry));
        }

        /// <summary>Draws both passes and lists which colours the parameter read, as the pipeline does not record them.</summary>
        private static List<string> Draw(IGH_PreviewObject preview)
        {
            var args = new ColourArgs();
            preview.DrawViewportWires(args);
            preview.DrawViewportMeshes(args);
            // There must be draw calls, or an empty Read list could pass for a parameter that drew
            // nothing.
            Assert.NotEmpty(args.Display.DrawCalls);
            return args.Read;
        }

        /// <summary>
        /// Answers each colour and material with a fixed value and appends its name to Read on
        /// every access, so a property read twice is listed twice.
        /// </summary>
        private class ColourArgs : IGH_PreviewArgs
        {
            public List<string> Read { get; } = new();
            public DisplayPipeline Display { get; } = new();
            public Color WireColour => Log(nameof(WireColour), Color.Red);
            public Color WireColour_Selected => Log(nameof(WireColour_Selected), Color.Green);
            public DisplayMaterial ShadeMaterial => Log(nameof(ShadeMaterial), new DisplayMaterial());
            public DisplayMaterial ShadeMaterial_Selected => Log(nameof(ShadeMaterial_Selected), new DisplayMaterial());
            private T Log<T>(string name, T value) { Read.Add(name); return value; }
        }
    }
}
