/*
 * Exposes AF_CD_AttributeType as a Grasshopper parameter in the same AntFarm Params subcategory as
 * the other AntFarm params, with its manual set prompts cancelled.
 */
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_AttributeTypeParameter : GH_PersistentParam<AF_CD_AttributeType>
    {
        #region Constructors
        public AF_CD_AttributeTypeParameter() : base($"{GrasshopperCategories.AntFarm} AttributeType Param", $"AFAttributeType",
                $"Represents an {GrasshopperCategories.AntFarm} AttributeType Param",
                $"{GrasshopperCategories.AntFarm}", $"   {GrasshopperSubCategories.Params}")
        {
        }
        #endregion

        /// <summary>
        /// Grasshopper uses this fixed GUID to restore the param from saved documents, so it must
        /// stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("A51D6A31-7A04-4C0A-B228-AAD7B69899C9");
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_AttributeType> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref AF_CD_AttributeType value)
        {
            return GH_GetterResult.cancel;
        }
        protected override Bitmap Icon => Resources.AttributeType;

        /// <summary>
        /// Adds nothing to the base creation. An instance from the parameterless constructor has
        /// the default kind and subtype and a null Category.
        /// </summary>
        protected override AF_CD_AttributeType InstantiateT()
        {
            return base.InstantiateT();
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;
    }
}
