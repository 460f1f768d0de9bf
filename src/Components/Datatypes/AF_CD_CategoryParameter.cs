/*
 * Exposes AF_CD_Category as a Grasshopper parameter in the AntFarm tab. It uses the same Params
 * subcategory string as the attribute params, leading spaces included, so all of them land in one
 * panel.
 */
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_CategoryParameter : GH_PersistentParam<AF_CD_Category>
    {
        #region Constructors
        public AF_CD_CategoryParameter() : base($"{GrasshopperCategories.AntFarm} Category Param", $"AFCategory",
                $"Represents an {GrasshopperCategories.AntFarm} Category Param",
                $"{GrasshopperCategories.AntFarm}", $"   {GrasshopperSubCategories.Params}")
        {
        }
        #endregion

        #region Properties
        public override Guid ComponentGuid => Guid.Parse("C0CC04E1-10B4-426C-9D7D-CE01C4CE4D14");

        /// <summary>
        /// Returning cancel from both prompts means the menu's Set one and Set multiple never
        /// supply a category.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_Category> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_Category value)
        {
            return GH_GetterResult.cancel;
        }
        protected override Bitmap Icon => Resources.Category;
        /// <summary>
        /// Primary exposure puts the icon in the first section of the subcategory.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion
    }
}
