/*
 * Splits AntFarm DataSets back into Grasshopper data, with names and settings as flat lists and
 * attributes, geometry and values as trees. Each non-null DataSet at input index i fills branch
 * {i} of the attribute and geometry trees. It also fills one value branch {i;j} for each entry of
 * its Values. The trees are then simplified, and the DataSets themselves pass through to the first
 * output.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components
{
    public class AF_GH_DataSetDeconstruct : AF_GH_AbstractComponentDataSet
    {
        public AF_GH_DataSetDeconstruct() :
            base("AntFarm - Get DataSet", "AFDSGet", "Deconstruct AntFarm DataSet", GrasshopperCategories.AntFarm.ToString(), "  " + GrasshopperSubCategories.DataSet.ToString())
        {
        }


        #region ' Input and output '

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access lets one solve handle several DataSets and use each one's input index as
            // its branch number.
            pManager.AddParameter(new AF_CD_DataSetParameter(), "DataSet", "D", "AntFarm DataSet", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new AF_CD_DataSetParameter(), "DataSet", "D", "AntFarm DataSet", GH_ParamAccess.list);
            pManager.AddTextParameter("DataSetName", "N", "AntFarm DataSet DataSetName", GH_ParamAccess.list);
            pManager.RegisterParam(new AF_CD_DataSetSettingsParameter(), "Setting", "S", "AntFarm DataSet Setting", GH_ParamAccess.tree);
            pManager.RegisterParam(new AF_CD_AttributeParameter(), "Attribute", "A", "AntFarm Attribute", GH_ParamAccess.tree);
            pManager.AddParameter(new AF_CD_GeometryParameter(), "Geometry", "G", "Geometry stored in AntFarm DataSet", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Values", "V", "Values stored in AntFarm DataSet", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                var datasets = new List<AF_CD_DataSet>();

                if (!DA.GetDataList(0, datasets))
                    return;

                var names = new List<GH_String>();
                var settings = new List<AF_CD_DataSetSettings>();
                var AFTreeAtt = new Grasshopper.Kernel.Data.GH_Structure<AF_CD_Attribute>();
                var AFTreeGeo = new Grasshopper.Kernel.Data.GH_Structure<AF_CD_Geometry>();
                var AFTreeVal = new Grasshopper.Kernel.Data.GH_Structure<IGH_Goo>();

                // Called before the loop that adds this solve's DataSets to CurrentUsedDataSets.
                CleanDataSets();

                for (var i = 0; i < datasets.Count; i++)
                {
                    var dataset = datasets[i];
                    // Null entries are skipped, so the flat name and setting lists can be shorter
                    // than the input while tree branches keep the original index. For example,
                    // inputs A, null, B give names A, B but branches {0} and {2}.
                    if (dataset != null)
                    {
                        var path = new Grasshopper.Kernel.Data.GH_Path(i);

                        CurrentUsedDataSets.Add(dataset);

                        names.Add(new GH_String(dataset.Name));
                        settings.Add(dataset.Settings);
                        AFTreeAtt.AppendRange(dataset.Attributes, path);
                        AFTreeGeo.AppendRange(dataset.Geometry, path);

                        var j = 0;
                        // j counts entries in the enumeration order of Values, so value branch
                        // {i;j} holds the j-th entry's list.
                        foreach (var value in dataset.Values)
                        {
                            AFTreeVal.AppendRange(value.Value, path.AppendElement(j));
                            j++;
                        }
                    }
                }

                // CollapseAllOverlaps can shorten or merge paths, so output paths need not stay
                // {i} or {i;j}.
                AFTreeAtt.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
                AFTreeGeo.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
                AFTreeVal.Simplify(GH_SimplificationMode.CollapseAllOverlaps);

                DA.SetDataList(0, CurrentUsedDataSets);
                DA.SetDataList(1, names);
                DA.SetDataList(2, settings);
                DA.SetDataTree(3, AFTreeAtt);
                DA.SetDataTree(4, AFTreeGeo);
                DA.SetDataTree(5, AFTreeVal);
            }
            catch (AF_CD_Exception ex)
            {
                // Only AF_CD_Exception is turned into a message here; other exceptions propagate
                // out of SolveInstance.
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion


        #region ' Other '

        protected override Bitmap Icon => Properties.Resources.DataSetDeconstruct;

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }
        internal static Guid ReturnCompId()
        {
            // Fixed id that ties saved definitions to this component; changing it stops existing
            // files from finding it.
            return new Guid("ABF4288E-81E6-4A96-A24D-1E8D7979C94F");
        }

        //Exposure            
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        #endregion
    }
}
