/*
 * Grasshopper parameter holding AF_CD_PropertyType values, placed under the AntFarm tab in the
 * Params subcategory and identified by a fixed GUID.
 */
using AntFarm.API.Types;
using AntFarmGH.Properties;
using Grasshopper;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_PropertyTypeParameter : GH_PersistentParam<AF_CD_PropertyType>
    {
        public AF_CD_PropertyTypeParameter() :
            base("AntFarm Property Type Param",
                "AFPropertyType",
                "Represents an AntFarm Property Type Param",
                GrasshopperCategories.AntFarm.ToString(),
                "   " + GrasshopperSubCategories.Params.ToString())
        {
        }
        /// <summary>
        /// Grasshopper identifies saved instances by this GUID, so changing it breaks existing
        /// definitions.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("0695BB74-87D8-4F3A-979B-55E9C6B8FC14");

        /// <summary>
        /// Both prompts return cancel, so picking persistent values from the canvas menu sets
        /// nothing.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_PropertyType> values) { return GH_GetterResult.cancel; }
        protected override GH_GetterResult Prompt_Singular(ref AF_CD_PropertyType value) { return GH_GetterResult.cancel; }
        protected override System.Drawing.Bitmap Icon => Resources.PropertyType;
        protected override AF_CD_PropertyType InstantiateT()
        {
            return base.InstantiateT();
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
    }
}
