/*
 * Turns a tree of AntFarm geometry wrappers back into plain Grasshopper geometry. SolveInstance
 * walks the input tree branch by branch, takes each wrapper's Value, and appends the results under
 * the same path, so the output keeps the input's branch layout and item order. An
 * ArgumentNullException raised during that walk is reported on the component instead of
 * propagating.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel.Data;
using System.Linq;
using Grasshopper;
using GH = Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components
{
    public class AF_GH_AFCDGeometryDeconstruct : AF_GH_AbstractComponentDataSet
    {
        public AF_GH_AFCDGeometryDeconstruct() : base(
            "AntFarm - Deconstruct Geometry",
            "AFCDGeoDecon",
            "Deconstruct AntFarm Geometry Data",
            GrasshopperCategories.AntFarm.ToString(),
            " " +
            GrasshopperSubCategories.Geometry.ToString()
            )
        {
        }
        protected override void RegisterInputParams(GH.GH_Component.GH_InputParamManager pManager)
        {                        
            pManager.AddParameter(new AF_CD_GeometryParameter(), "Geometry", "G", "Geometry stored in AntFarm DataSet", GH.GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH.GH_Component.GH_OutputParamManager pManager)
        {         
            pManager.AddGeometryParameter("Object", "O", "Object output", GH.GH_ParamAccess.tree);
        }
        protected override void SolveInstance(GH.IGH_DataAccess DA)
        {
            try
            {
                GH_Structure<AF_CD_Geometry> geometryTree;
                // If the tree cannot be read, the component returns and nothing is set on the
                // output.
                if (!DA.GetDataTree(0, out geometryTree)) { return; }
                GH_Structure<IGH_GeometricGoo> res = new GH_Structure<IGH_GeometricGoo>();
                // Paths are visited by index, so an input with branches {0;0} and {0;1} yields the
                // same two branches with the same item counts and order.
                for (int i = 0; i < geometryTree.PathCount; i++)
                {
                    GH_Path path = geometryTree.get_Path(i);
                    var geometries = geometryTree.get_DataList(path);
                    res.AppendRange(geometries.Select(g => g.Value), path);
                }
                DA.SetDataTree(0, res);
            }
            catch (ArgumentNullException e)
            {
                DisplayRunTimeMessage(e);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.GeometryDeconstruct;
        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to find the component again, so it
        /// must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => ReturnCompId();
        internal static Guid ReturnCompId()
        {
            return new Guid("AB74535C-1412-4B66-9CA2-3EAF635587F6");
        }
        
        public override GH.GH_Exposure Exposure => GH.GH_Exposure.secondary;
    }
}
