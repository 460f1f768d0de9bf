/*
 * Registers a Grasshopper parameter for AF_CD_Element values in the AntFarm category, under the
 * Params subcategory with the three-space prefix. Both prompt overrides return cancel, so elements
 * cannot be picked from the parameter's menu.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_ElementParameter : GH_PersistentParam<AF_CD_Element>
    {
        /// <summary>
        /// Grasshopper identifies this parameter in saved definitions by this fixed Guid.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("A0EBFCDD-4639-4AC8-9AD4-226879A5B4D1");

        public AF_CD_ElementParameter() : base("AntFarm Category Element Param", "AFElement", "Represents an AntFarm Category Element Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString())
        {
        }

        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_Element> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_Element value)
        {
            return GH_GetterResult.cancel;
        }

        protected override Bitmap Icon
        {
            get
            {
                return AntFarmGH.Properties.Resources.Element;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
