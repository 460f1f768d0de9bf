/*
 * Splits each incoming AntFarm DataSet setting into five parallel output lists: colour, object
 * filter, closed flag, row height and user-string flag. All lists come from one pass over the
 * input, so index i of every output belongs to input setting i.
 */
using System;
using System.Collections.Generic;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace AntFarmGH.Components
{
    public class AF_GH_DataSetSettingDeconstruct : AF_GH_AbstractComponent
    {
         public AF_GH_DataSetSettingDeconstruct()
          : base("AntFarm - Get DataSet Settings", "AFSettingGet",
              "Get AntFarm DataSet Settings",
              GrasshopperCategories.AntFarm.ToString(),
              "  " + GrasshopperSubCategories.DataSet.ToString())
        {

        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Accepts the settings type produced by the New DataSet Settings component.
            pManager.AddParameter(new AF_CD_DataSetSettingsParameter(), "Setting", "S", "AntFarm DataSet Setting", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Colour", "○", "AntFarm DataSet Display Colour", GH_ParamAccess.list);
            // Generic output, because the ObjectType enum values are passed as they are, with no
            // Grasshopper wrapper.
            pManager.AddGenericParameter("ObjectType", "O", "AntFarm DataSet object type", GH_ParamAccess.list);
            pManager.AddBooleanParameter("IsClosed", "Cl", "Is closed in AntFarm DataSet", GH_ParamAccess.list);
            // Registered as a number output, while the values supplied are the settings'
            // GH_Integer row heights.
            pManager.AddNumberParameter("RowHeight", "R", "Height of AntFarm DataSet DataRow", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Populate UserStrings", "P", "Populate UserStrings based in AntFarm data", GH_ParamAccess.list);

        }

        /// <summary>
        /// Returns early with no outputs set when the input cannot be read.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // Initialize variables
                List<AF_CD_DataSetSettings> settings = new List<AF_CD_DataSetSettings>();
                // Check for error.
                if (!DA.GetDataList(0, settings)) return;

                List<Grasshopper.Kernel.Types.GH_Colour> colour = new List<Grasshopper.Kernel.Types.GH_Colour>();
                List<ObjectType> objectFilters = new List<ObjectType>();
                List<Grasshopper.Kernel.Types.GH_Boolean> isClosed = new List<Grasshopper.Kernel.Types.GH_Boolean>();
                List<Grasshopper.Kernel.Types.GH_Integer> rowHeight = new List<Grasshopper.Kernel.Types.GH_Integer>();
                List<Grasshopper.Kernel.Types.GH_Boolean> hasUserStrings = new List<Grasshopper.Kernel.Types.GH_Boolean>();

                // Each setting adds exactly one entry to each list, so all five outputs have the
                // same length as the input.
                foreach (var s in settings)
                {
                    objectFilters.Add(s.ObjectFilter);
                    colour.Add(s.Colour);
                    // The boolean fields are wrapped in GH_Boolean, while Colour and RowHeight are
                    // passed as the stored Grasshopper values.
                    isClosed.Add(new Grasshopper.Kernel.Types.GH_Boolean(s.IsClosed));
                    rowHeight.Add(s.RowHeight);
                    hasUserStrings.Add(new Grasshopper.Kernel.Types.GH_Boolean(s.HasUserStrings));
                }

                DA.SetDataList(0, colour);
                DA.SetDataList(1, objectFilters);
                DA.SetDataList(2, isClosed);
                DA.SetDataList(3, rowHeight);
                DA.SetDataList(4, hasUserStrings);

            }
            catch (Exception ex)
            {
                // Unlike the construct component, this catches every exception type and reports it
                // as a runtime message.
                DisplayRunTimeMessage(ex);
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SettingsDeconstruct;
            }
        }

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }

        internal static Guid ReturnCompId()
        {
            return new Guid("78234223-F028-44A7-AD5D-E66B76293562");
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
    }
}
