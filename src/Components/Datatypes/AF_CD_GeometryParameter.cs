/*
 * Grasshopper parameter that stores AF_CD_Geometry items and draws them itself, because each item
 * reports that it cannot preview. DrawViewportWires draws outlines and DrawViewportMeshes draws
 * shaded geometry. Both flatten the stored data tree and choose a display call from the concrete
 * goo type inside each item's Value. Colours and materials switch to their selected variants while
 * the parameter's attributes are selected.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_GeometryParameter : GH_PersistentGeometryParam<AF_CD_Geometry>, IGH_PreviewObject
    {
        #region Constructors

        /// <summary>
        /// Every AntFarm parameter in this namespace passes the same subcategory string, the Params
        /// name with three leading spaces, so they are listed together.
        /// </summary>
        public AF_CD_GeometryParameter() : base(new GH_InstanceDescription("AntFarm Geometry Param", "AFGeometry", "Represents an AntFarm Geometry Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString()))
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Fixed identifier under which Grasshopper saves and restores this parameter in
        /// definitions; changing it breaks loading of files that contain it.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("C343B5A5-EB8C-4397-AEB8-AC8080CB1B96");

        protected override Bitmap Icon => AntFarmGH.Properties.Resources.Geometry;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        #endregion Properties

        #region Methods
        /// <summary>
        /// Accepts straight away without asking the user, leaving value as it was passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref AF_CD_Geometry value)
        {
            return GH_GetterResult.accept;
        }

        /// <summary>
        /// Accepts straight away without asking the user, leaving values as they were passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_Geometry> values)
        {
            return GH_GetterResult.accept;
        }

        #endregion Methods

        #region IGH_PreviewObject
        /// <summary>
        /// Backing field for Hidden; starts visible.
        /// </summary>
        bool hidden = false;
        /// <summary>
        /// The clipping box holds every item's geometry, so the viewport does not clip it away.
        /// </summary>
        public BoundingBox ClippingBox => m_data.FlattenData().Where(d => d?.Value != null).Aggregate(BoundingBox.Empty, (box, d) => BoundingBox.Union(box, d.ClippingBox));

        public bool Hidden { get => hidden; set => hidden = value; }

        /// <summary>
        /// Returning true lets Grasshopper call the two draw methods below.
        /// </summary>
        public bool IsPreviewCapable => true;

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Point style and radius come from Grasshopper's central preview settings, so points
            // look like those drawn by other components.
            PointStyle drawpointMode = CentralSettings.PreviewPointStyle;
            float drawpointSize = CentralSettings.PreviewPointRadius;

            System.Drawing.Color color = args.WireColour;
            if (m_attributes.Selected)
            {
                color = args.WireColour_Selected;
            }

            for (int i = 0; i < m_data.FlattenData().Count; i++)
            {
                // An empty item is skipped; a wrapper with no Value matches no branch below.
                var data = m_data.FlattenData()[i];
                if (data == null) continue;
                // Only the goo types tested below produce wires; any other geometric goo in Value
                // draws nothing in this pass.
                if (data.Value is GH_Point)
                {
                    var point = data.Value as GH_Point;
                    args.Display.DrawPoint(point.Value, drawpointMode, drawpointSize, color);
                }
                else if (data.Value is GH_Line)
                {
                    var line = data.Value as GH_Line;
                    args.Display.DrawLine(line.Value, color);
                }
                else if (data.Value is GH_Arc)
                {
                    var arc = data.Value as GH_Arc;
                    args.Display.DrawArc(arc.Value, color);
                }
                else if (data.Value is GH_Circle)
                {
                    var circle = data.Value as GH_Circle;
                    args.Display.DrawCircle(circle.Value, color);
                }
                else if (data.Value is GH_Curve)
                {
                    var curve = data.Value as GH_Curve;
                    args.Display.DrawCurve(curve.Value, color);
                }
                else if (data.Value is GH_Surface)
                {
                    var surface = data.Value as GH_Surface;
                    // Brep.IsSurface is true only for a single-face brep, so a multi-face value is
                    // skipped in the wire pass.
                    if (surface.Value.IsSurface)
                    {
                        foreach (var face in surface.Value.Faces)
                        {
                            args.Display.DrawSurface(face, color, args.Display.DisplayPipelineAttributes.SurfaceEdgeThickness);
                        }
                    }
                }
                else if (data.Value is GH_Mesh)
                {
                    var mesh = data.Value as GH_Mesh;
                    // Mesh wires are drawn only while Grasshopper's mesh-edge preview setting is
                    // on; the same setting controls SubD wires below.
                    if (CentralSettings.PreviewMeshEdges)
                    {
                        args.Display.DrawMeshWires(mesh.Value, color);
                    }
                }
                else if (data.Value is GH_SubD)
                {
                    var subd = data.Value as GH_SubD;
                    if (CentralSettings.PreviewMeshEdges)
                    {
                        // SubD wires use the display's mesh wire thickness, converted to float for
                        // the call.
                        args.Display.DrawSubDWires(subd.Value, color, (float)args.Display.DisplayPipelineAttributes.MeshSpecificAttributes.MeshWireThickness);
                    }
                }
                else if (data.Value is GH_Box)
                {
                    var box = data.Value as GH_Box;
                    args.Display.DrawBox(box.Value, color);
                }
                else if (data.Value is GH_Brep)
                {
                    var brep = data.Value as GH_Brep;
                    args.Display.DrawBrepWires(brep.Value, color);
                }
            }
        }

        /// <summary>
        /// Shades only boxes, breps, surfaces, meshes and SubDs. Points and curves appear only
        /// through DrawViewportWires.
        /// </summary>
        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            Rhino.Display.DisplayMaterial material = args.ShadeMaterial;
            if (m_attributes.Selected)
            {
                material = args.ShadeMaterial_Selected;
            }
            for (int i = 0; i < m_data.FlattenData().Count; i++)
            {
                var data = m_data.FlattenData()[i];
                if (data == null) continue;

                if (data.Value is GH_Box)
                {
                    var box = data.Value as GH_Box;
                    // The box is converted to a Brep on every redraw so it can be shaded.
                    args.Display.DrawBrepShaded(box.Value.ToBrep(), material);
                }
                else if (data.Value is GH_Brep)
                {
                    var brep = data.Value as GH_Brep;
                    args.Display.DrawBrepShaded(brep.Value, material);
                }
                else if (data.Value is GH_Surface)
                {
                    var surface = data.Value as GH_Surface;
                    foreach(var face in surface.Value.Faces)
                    {
                        args.Display.DrawBrepShaded(face.Brep, material);
                    }
                }
                else if (data.Value is GH_Mesh)
                {
                    var mesh = data.Value as GH_Mesh;
                    args.Display.DrawMeshShaded(mesh.Value, material);
                }
                else if (data.Value is GH_SubD)
                {
                    var subd = data.Value as GH_SubD;
                    args.Display.DrawSubDShaded(subd.Value, material);
                }
            }
        }

        #endregion IGH_PreviewObject
    }
}
