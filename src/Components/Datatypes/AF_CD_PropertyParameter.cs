/*
 * Persistent Grasshopper parameter for AF_CD_Property values, filed in the AntFarm Params
 * subcategory; both prompts accept without asking the user.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    /// <summary>
    /// Persistent parameter for AF_CD_Property. Because AF_CD_Property.CastFrom refuses every value, any
    /// value pushed into it through a cast fails.
    /// </summary>
    public class AF_CD_PropertyParameter : GH_PersistentParam<AF_CD_Property>
    {
        #region Constructors

        public AF_CD_PropertyParameter() : base("AntFarm Property Param", "AFProperty", "Represents an AntFarm Category Element Property Param", GrasshopperCategories.AntFarm.ToString(), "   " + GrasshopperSubCategories.Params.ToString())
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Fixed identifier under which Grasshopper saves and restores this parameter; changing it
        /// breaks loading of definitions that contain it.
        /// </summary>
        public override Guid ComponentGuid => Guid.Parse("9C7B2360-185A-48A1-ADB8-A799A4A156E4");

        #endregion Properties

        #region Methods

        /// <summary>
        /// Accepts straight away, leaving values as they were passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<AF_CD_Property> values)
        {
            return GH_GetterResult.accept;

        }

        /// <summary>
        /// Accepts straight away, leaving value as it was passed in.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref AF_CD_Property value)
        {
            return GH_GetterResult.accept;
        }

        protected override Bitmap Icon => AntFarmGH.Properties.Resources.Property;

        protected override AF_CD_Property InstantiateT()
        {
            return base.InstantiateT();
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        #endregion Methods
    }
}
