/*
 * Persistent Grasshopper parameter holding AF_CD_PropertyBaseType values; text values become base
 * types through AF_CD_PropertyBaseType.CastFrom, and neither prompt asks the user anything.
 */
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    public class AF_CD_PropertyBaseTypeParameter : GH_PersistentParam<AF_CD_PropertyBaseType>
    {
        #region Constructors

        public AF_CD_PropertyBaseTypeParameter() : base("AntFarm Property Base Type Param", "AFPropertyBaseType", "Represents an AntFarm Property Base Type Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString())
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Fixed identifier under which Grasshopper saves and restores this parameter; changing it
        /// breaks loading of existing definitions that use it.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("0333A429-0485-4149-864E-59B21B8AEC9F");

        #endregion Properties

        #region Methods

        /// <summary>
        /// Accepts straight away without asking, leaving values as they were passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_PropertyBaseType> values)
        {
            return GH_GetterResult.accept;

        }

        /// <summary>
        /// Accepts straight away without asking, leaving value as it was passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref AF_CD_PropertyBaseType value)
        {
            return GH_GetterResult.accept;
        }

        protected override Bitmap Icon => AntFarmGH.Properties.Resources.PropertyBaseType;

        protected override AF_CD_PropertyBaseType InstantiateT()
        {
            return base.InstantiateT();
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion Methods
    }
}
