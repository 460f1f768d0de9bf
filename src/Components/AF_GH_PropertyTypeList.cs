using AntFarm.API;
using AntFarm.API.Events;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Component to list all Property Types
    /// </summary>
    public class AF_GH_PropertyTypeList : AF_GH_AbstractComponentPropertyType
    {
        #region Constructor

        /// <summary>
        /// Creates the component
        /// </summary>
        public AF_GH_PropertyTypeList() : base(
            "AntFarm - List Property Type",
            "AFPTList",
            "Lists all AntFarm Property Types",
            GrasshopperCategories.AntFarm.ToString(),
            " " + GrasshopperSubCategories.Attribute.ToString())
        {
            // Listen to API data change event
            AntFarmAPI.DataEventHandler -= OnAPIDataEvent;
            // The removal just above keeps this instance's handler from being attached twice to
            // the static API event.
            AntFarmAPI.DataEventHandler += OnAPIDataEvent;
        }

        /// <summary>
        /// Event Handler for API Data Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAPIDataEvent(object sender, APIEventArgs e)
        {
            // Also reacts to AF_EditEnd, so the list refreshes after an edit ends, not only on
            // recipient changes.
            if (e.EventType == APIEventType.AF_RecipientActive
                || e.EventType == APIEventType.AF_RecipientInactive
                || e.EventType == APIEventType.AF_RecipientClose
                || e.EventType == APIEventType.AF_EditEnd)
            {
                ExpireSolution(true);
            }
        }

        #endregion Constructor

        #region Scripting Methods

        /// <summary>
        /// This Method Creates and Sets a Custom Attribute
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new AF_CA_PropertyType(this);
        }

        /// <summary>
        /// Register Inputs
        /// </summary>
        /// <param name="pManager"> Input Parameter Manager</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        /// <summary>
        /// Register Outputs
        /// </summary>
        /// <param name="pManager"> Output Parameter Manager</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.list);
        }

        /// <summary>
        /// Method to solve the Instance in a managable way
        /// </summary>
        /// <param name="DA">Data Access Object</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                List<string> propertyTypeNames = AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), false);

                // An empty name list is reported as an error and returns before output, leaving
                // CurrentUsedPropertyTypes from the previous solve.
                if (propertyTypeNames.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Property Types in AntFarm!");
                    return;
                }

                // Replaced on every solve, so repeated solves do not accumulate entries.
                CurrentUsedPropertyTypes = new GH_Structure<AF_CD_PropertyType>();

                foreach (string propertyTypeName in propertyTypeNames)
                {
                    // Append without a path puts every type into one branch, in the order of the
                    // API name list.
                    CurrentUsedPropertyTypes.Append(AF_GH_Context.PropertyTypeGet(propertyTypeName, this));
                }

                DA.SetDataTree(0, CurrentUsedPropertyTypes);
            }
            catch (AntFarm.API.APIException ex)
            {
                // Only API and AF_CD exceptions are caught here; any other exception leaves this
                // method.
                DisplayRunTimeMessage(ex);
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        /// <summary>
        /// Gets the Icon for the Component
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PropertyTypeList;
            }
        }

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

        internal static Guid ReturnCompId()
        {
            return new Guid("8942A5FD-45B9-4FCB-8205-6D25D686CE5C");
        }

        /// <summary>
        /// Gets the Exposure of the Component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        #endregion Scripting Methods
    }
}
