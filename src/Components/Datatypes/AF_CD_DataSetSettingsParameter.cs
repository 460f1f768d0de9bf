/*
 * Registers a Grasshopper parameter for AF_CD_DataSetSettings values in the AntFarm category,
 * under the Params subcategory with the three-space prefix. Both prompts return cancel, so no
 * settings can be entered from the parameter's own menu.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_DataSetSettingsParameter : GH_PersistentParam<AF_CD_DataSetSettings>
    {
        public AF_CD_DataSetSettingsParameter() : base("AntFarm DataSet Settings Param", "AFSettings", "Represents an AntFarm DataSet Settings Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString())
        {
        }

        /// <summary>
        /// Grasshopper identifies this parameter in saved definitions by this fixed Guid.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("194B4566-A5AF-4E83-ACA4-EEB2CE945930");

        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_DataSetSettings> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_DataSetSettings value)
        {
            return GH_GetterResult.cancel;
        }

        protected override Bitmap Icon
        {
            get
            {
                return AntFarmGH.Properties.Resources.DataSetSettingsParam;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
