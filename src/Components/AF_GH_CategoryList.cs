using AntFarm.API;
using AntFarm.API.Events;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Drawing;
using rs = AntFarmGH.Properties.Resources;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Lists every category in the model and takes no input. It refreshes itself through the API
    /// data event instead of through wires.
    /// </summary>
    public class AF_GH_CategoryList : AF_GH_AbstractComponentCategory
    {

        #region Constructors

        //Call base constructor to set Name, Nickname, Description, Category and Subcategory of componenet.
        public AF_GH_CategoryList() : base(
            "AntFarm - List Category",
            "AFCatList",
            "Lists all Categories in AntFarm",
            GrasshopperCategories.AntFarm.ToString(), " " + GrasshopperSubCategories.Attribute.ToString())
        {
            // The handler is removed first, so it is attached at most once per instance even if
            // this line runs again.
            AntFarmAPI.DataEventHandler -= OnAPIDataEvent;
            AntFarmAPI.DataEventHandler += OnAPIDataEvent;
        }

        #endregion //Constructors

        #region Event Methods
        private void OnAPIDataEvent(object sender, APIEventArgs e)
        {
            // Recomputes only for events that can change which categories exist or what they
            // contain. Any other event type is ignored.
            if (e.EventType == APIEventType.AttributeCreated
                || e.EventType == APIEventType.AttributeUpdated
                || e.EventType == APIEventType.AttributeActivated
                || e.EventType == APIEventType.CategoryCreated
                || e.EventType == APIEventType.CategoryUpdated
                || e.EventType == APIEventType.CategoryActivated
                || e.EventType == APIEventType.ElementAttributeSet
                || e.EventType == APIEventType.ElementAttributeUnset
                || e.EventType == APIEventType.ElementPlaced
                || e.EventType == APIEventType.ElementUpdated
                || e.EventType == APIEventType.ModelReset)
            {

                // Passing true recomputes right away, so downstream components get the new list
                // without user action.
                ExpireSolution(true);
            }
        }
        #endregion //Event Methods

        #region Protected Methods

        //Override RegisterInputParams() base method to manage Input Parameters.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        }

        //Override RegisterOutputParams() base method to manage Outputs.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_CategoryParameter(),
                "Category",
                "C",
                "AntFarm Category",
                GH_ParamAccess.list);
        }

        //Override SolveInstance() Method to actually solve the componenet.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                //Get All Categories Names in AntFarm
                List<string> names = AntFarmAPI.CategoryGetNames(Constants.GetKey(), false);

                //Check if Names List is empty
                if (names.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No Categories in AntFarm!");
                    return;
                }

                // The structure is rebuilt on every solve, so categories from an earlier run never
                // carry over.
                CurrentUsedCategories = new GH_Structure<AF_CD_Category>();
                var currentUsedCategoriesList = new List<AF_CD_Category>();

                foreach (var name in names)
                {
                    // One entry per name, in the order the API returns them. Duplicate names give
                    // duplicate entries.
                    currentUsedCategoriesList.Add(AF_GH_Context.CategoryGet(name, this));
                }

                // With no path given, all categories go into a single branch, which matches the
                // list access of the output.
                CurrentUsedCategories.AppendRange(currentUsedCategoriesList);
                DA.SetDataTree(0, CurrentUsedCategories);
            }
            catch (APIException ex)
            {
                DisplayRunTimeMessage(ex);
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion //Protected Methods

        #region Properties

        //Return Bitmap Icon of component. Make sure "Build Action" is "Embedded Ressource" in Solution. Return null if no icon is required.
        protected override Bitmap Icon => rs.CategoryList;

        //Override ComponentGuid to set a Unique ID.
        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }
        //Return Unique ComponenetID for referincing in other classes.
        internal static Guid ReturnCompId()
        {
            return new Guid("481BDA26-4EFC-4AC5-B00C-C217D125CE4A"); ;
        }
        //Return Exposure of component.
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        #endregion //Properties
    }
}
