/*
 * Grasshopper component that splits AntFarm property types into their name and base type, keeping
 * each input branch path on the outputs. The input tree is passed through unchanged on the first
 * output, while null items are skipped when building names and base types. CleanPropertyTypes runs
 * on each solve before CurrentUsedPropertyTypes is refilled with the non-null items.
 */
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Windows.Forms;
using AntFarm.API.Types;
using AntFarmGH.Components.Datatypes;
using AntFarm.API.Events;
using AntFarm.API;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Component to deconstruct a Property Type
    /// </summary>
    public class AF_GH_PropertyTypeDeconstruct : AF_GH_AbstractComponentPropertyType
    {
        #region Members

        internal AntFarm.API.Types.APIPropertyBaseType PropertyBaseType;
        /// <summary>
        /// Client key read once, when the component is constructed.
        /// </summary>
        internal Guid ClientId = Constants.GetKey();
        internal bool IsMenuSelect = true;
        internal bool IsSingular = true;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Creates the component
        /// </summary>
        public AF_GH_PropertyTypeDeconstruct() : base(
            "AntFarm - Get Property Type",
            "AFPTGet",
            "Deconstruct AntFarm Property Type",
            GrasshopperCategories.AntFarm.ToString(),
            " " + GrasshopperSubCategories.Attribute.ToString())
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return ReturnCompId();
            }
        }

        /// <summary>
        /// Static and constant, so the id can be read without a component instance.
        /// </summary>
        internal static Guid ReturnCompId()
        {
            return new Guid("EBF6253D-1EDB-47A5-87D2-E56D0CD80637");
        }

        #endregion Properties

        #region Scripting Methods

        /// <summary>
        /// Register Inputs
        /// </summary>
        /// <param name="pManager"> Input Parameter Manager</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access keeps the input branch paths for all three outputs.
            pManager.AddParameter(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Register Outputs
        /// </summary>
        /// <param name="pManager"> Output Parameter Manager</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.tree);
            pManager.AddTextParameter("DataSetName", "N", "AntFarm Property Type DataSetName", GH_ParamAccess.tree);
            // Outputs 1 and 2 line up item by item with the non-null input items only.
            pManager.AddParameter(new AF_CD_PropertyBaseTypeParameter(), "Base Type", "BT", "AntFarm Property Base Type", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Method to solve the Instance in a managable way
        /// </summary>
        /// <param name="DA">Data Access Object</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<AF_CD_PropertyType> propertyTypeTree = new GH_Structure<AF_CD_PropertyType>();
            // Without input data the solve ends with no outputs set.
            if (!DA.GetDataTree(0, out propertyTypeTree)) { return; }

            GH_Structure<GH_String> nameTree = new GH_Structure<GH_String>();
            GH_Structure<AF_CD_PropertyBaseType> baseTypeTree = new GH_Structure<AF_CD_PropertyBaseType>();

            // Called before the loop, which then appends each branch to CurrentUsedPropertyTypes.
            CleanPropertyTypes();

            for (int i = 0; i < propertyTypeTree.PathCount; i++)
            {
                GH_Path path = propertyTypeTree.get_Path(i);
                List<AF_CD_PropertyType> branchTypes = propertyTypeTree.get_DataList(path);

                List<GH_String> branchNames = new List<GH_String>();
                List<AF_CD_PropertyBaseType> branchBaseTypes = new List<AF_CD_PropertyBaseType>();

                foreach (AF_CD_PropertyType propertyType in branchTypes)
                {
                    // Null items are skipped: a branch [A, null, B] yields names and base types
                    // with two items each, while output 0 still carries three.
                    if (propertyType == null) continue;
                    branchNames.Add(new GH_String(propertyType.APIPropertyType.Name));
                    branchBaseTypes.Add(propertyType.PropertyBaseType);
                }

                // Where drops the same nulls, so CurrentUsedPropertyTypes matches the name and
                // base type branches.
                CurrentUsedPropertyTypes.AppendRange(branchTypes.Where(p => p != null), path);
                nameTree.AppendRange(branchNames, path);
                baseTypeTree.AppendRange(branchBaseTypes, path);
            }

            // Output 0 is the input tree itself, nulls included.
            DA.SetDataTree(0, propertyTypeTree);
            DA.SetDataTree(1, nameTree);
            DA.SetDataTree(2, baseTypeTree);
        }

        /// <summary>
        /// Gets the Icon for the Component
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PropertyTypeRemove;
            }
        }

        /// <summary>
        /// Gets the Exposure of the Component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        #endregion Scripting Methods
    }
}
