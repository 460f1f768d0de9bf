/*
 * Exposes AF_CD_Attribute as a Grasshopper parameter in the AntFarm tab's Params subcategory, so
 * attribute values can be held and passed between components.
 */
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_AttributeParameter : GH_PersistentParam<AF_CD_Attribute>
    {
        #region Constructors
        public AF_CD_AttributeParameter() : base($"{GrasshopperCategories.AntFarm} Attribute Param", $"AFAttribute",
                $"Represents an {GrasshopperCategories.AntFarm} Attribute Param",
                $"{GrasshopperCategories.AntFarm}", $"   {GrasshopperSubCategories.Params}")
        {
        }
        #endregion

        #region: Properties
        /// <summary>
        /// Grasshopper finds this param in saved documents by this fixed GUID; changing it orphans
        /// existing instances.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("3F3CE3A4-9900-4FDB-8212-EDD81863EE3A");

        /// <summary>
        /// Both prompts return cancel, so choosing Set one or Set multiple from the param's menu
        /// sets no value.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_Attribute> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_Attribute value)
        {
            return GH_GetterResult.cancel;
        }
        protected override Bitmap Icon => Resources.Attribute;
        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion

    }
}
