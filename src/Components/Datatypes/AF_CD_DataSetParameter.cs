/*
 * Registers a Grasshopper parameter that carries AF_CD_DataSet values in the AntFarm category,
 * with the Params subcategory name prefixed by three spaces. Both prompt overrides return cancel,
 * so the parameter's set-one and set-multiple prompts never produce a value.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_DataSetParameter : GH_PersistentParam<AF_CD_DataSet>
    {
        public AF_CD_DataSetParameter() : base("AntFarm DataSet Param", "AFDataSet", "Represents an AntFarm DataSet Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString())
        {
        }

        /// <summary>
        /// Grasshopper identifies this parameter in saved definitions by this fixed Guid.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("C7E9CBE8-D50E-4701-9C0D-D7A553FBB5C8");

        protected override Bitmap Icon => AntFarmGH.Properties.Resources.DataSet;

        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_DataSet> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_DataSet value)
        {
            return GH_GetterResult.cancel;
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
