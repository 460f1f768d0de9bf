/*
 * Splits a tree of AntFarm values into category data: for every input branch it keeps only items
 * that carry a category and emits that category, its name, its elements and its display colour.
 * Category, name and colour lists keep the input branch path, while each category's elements get
 * their own branch under the input path plus the item index. Items of other types, and attributes
 * whose type is not Category, are skipped. This means an output list can be shorter than its input
 * branch, and output indices need not match input indices. AF_CD_Exception is turned into a
 * runtime message.
 */
using AntFarm.API;
using AntFarm.API.Events;
using AntFarm.API.Types;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using rs = AntFarmGH.Properties.Resources;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Reads values from a tree input and writes four tree outputs. Only the category output goes
    /// through the inherited CurrentUsedCategories structure.
    /// </summary>
    public class AF_GH_CategoryDeconstruct : AF_GH_AbstractComponentCategory
    {

        #region Constructors

        //Call base constructor to set Name, Nickname, Description, Category and Subcategory of componenet.
        public AF_GH_CategoryDeconstruct() : base(
            "AntFarm - Get Category",
            "AFCatGet",
            "Deconstruct AntFarm Category",
            GrasshopperCategories.AntFarm.ToString(), " " + GrasshopperSubCategories.Attribute.ToString())
        {
        }

        #endregion //Constructors

        #region Protected Methods
        //Override RegisterInputParams() base method to manage Input Parameters.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Generic tree access lets categories, attributes and attribute types all arrive on
            // one input, and runs SolveInstance once for the whole tree.
            pManager.AddGenericParameter("Category", "C", "AntFarm Category", GH_ParamAccess.tree);
        }

        //Override RegisterOutputParams() base method to manage Outputs.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Output order here fixes the indices 0 to 3 used by DA.SetDataTree at the end of
            // SolveInstance.
            pManager.AddParameter(new AF_CD_CategoryParameter(),
                "Category",
                "C",
                "AntFarm Category",
                GH_ParamAccess.tree);

            pManager.AddTextParameter("DataSetName",
               "N",
               "AntFarm Category DataSetName",
               GH_ParamAccess.tree);

            pManager.AddParameter(new AF_CD_ElementParameter(),
                "Element",
                "E",
                "AntFarm Element",
                GH_ParamAccess.tree);

            pManager.AddColourParameter("Colour",
                "○",
                "AntFarm Category Display Colour",
                GH_ParamAccess.tree);
        }

        //Override SolveInstance() Method to actually solve the componenet.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                //Strucuture to store Data
                if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> inStructure)) return;

                //Strucuture to store Data
                GH_Structure<AF_CD_Element> elementOutStructure = new GH_Structure<AF_CD_Element>();
                GH_Structure<GH_String> nameOutStructure = new GH_Structure<GH_String>();
                GH_Structure<GH_Colour> colourOutStructure = new GH_Structure<GH_Colour>();

                //Go through every DataTree Branch gathered at input
                for (int i = 0; i < inStructure.PathCount; i++)
                {
                    //assign the current path
                    GH_Path currentPath = inStructure.Paths[i];
                    // cs, catName and catCol are filled in step, so within one branch the nth
                    // category, nth name and nth colour describe the same item.
                    List<IGH_Goo> currentPathValues = inStructure.get_DataList(currentPath);
                    List<AF_CD_Category> cs = new List<AF_CD_Category>();
                    List<GH_String> catName = new List<GH_String>();
                    List<GH_Colour> catCol = new List<GH_Colour>();

                    //For all Values in the the current Path
                    for (int j = 0; j < currentPathValues.Count; j++)
                    {
                        //Categories
                        if (currentPathValues[j] is AF_CD_Category)
                        {
                            AF_CD_Category c = currentPathValues[j] as AF_CD_Category;

                            cs.Add(c);
                            catName.Add(new GH_String(c.APICategory.Name));
                            // Elements go to the path of the input branch plus j, the item's index
                            // in it. For example, branch {0} holding [category A, a number,
                            // category B] gives element branches {0;0} and {0;2}, while names in
                            // {0} are just [A, B].
                            elementOutStructure.AppendRange(c.Elements, currentPath.AppendElement(j));
                            catCol.Add(new GH_Colour(c.Colour));

                        } //Attributes
                        else if (currentPathValues[j] is AF_CD_Attribute)
                        {
                            AF_CD_Attribute a = currentPathValues[j] as AF_CD_Attribute;
                            // Attributes of any other type add nothing, so they leave no entry in
                            // the name or colour lists.
                            if (a.AttributeType == APIAttributeType.Category)
                            {
                                //Check AttributeCategory first as this holds the Categories found in the AF_CD_Category List, then the APIAttribute.Category
                                if (a.Category != null)
                                {
                                    // The attribute's own AF_CD_Category is preferred when
                                    // present. Only without it is a new wrapper built from the API
                                    // category below.
                                    cs.Add(a.Category);
                                    catName.Add(new GH_String(a.Category.Name));
                                    elementOutStructure.AppendRange(a.Category.Elements, currentPath.AppendElement(j));
                                    catCol.Add(new GH_Colour(a.Category.Colour));
                                }
                                else if (a.APIAttribute.Category != null)
                                {
                                    cs.Add(new AF_CD_Category(a.APIAttribute.Category));
                                    catName.Add(new GH_String(a.APIAttribute.Category.Name));
                                    // The API category's elements are wrapped one by one as
                                    // AF_CD_Element so they fit the element output tree.
                                    var catElementList = a.APIAttribute.Category.GetElements().Select(e => new AF_CD_Element(e)).ToList();
                                    elementOutStructure.AppendRange(catElementList, currentPath.AppendElement(j));
                                    catCol.Add(new GH_Colour(a.APIAttribute.Category.Colour));
                                }
                            }
                        }
                        else if (currentPathValues[j] is AF_CD_AttributeType)
                        {
                            AF_CD_AttributeType at = currentPathValues[j] as AF_CD_AttributeType;
                            // Attribute types other than Category are skipped, just like
                            // non-category attributes.
                            if (at.AttributeType == APIAttributeType.Category)
                            {
                                cs.Add(at.Category);
                                catName.Add(new GH_String(at.Category.Name));
                                elementOutStructure.AppendRange(at.Category.Elements, currentPath.AppendElement(j));
                                catCol.Add(new GH_Colour(at.Category.Colour));
                            }
                        }
                    }
                    // Categories are appended to the inherited CurrentUsedCategories rather than
                    // to a local tree, and that structure is what output 0 publishes.
                    CurrentUsedCategories.AppendRange(cs, currentPath); 
                    nameOutStructure.AppendRange(catName, currentPath);
                    colourOutStructure.AppendRange(catCol, currentPath);
                }
                // Simplifying can strip path indices that all element branches share, such as the
                // leading 0 in {0;0} and {0;2}. Element paths may then no longer line up with the
                // name and colour paths.
                elementOutStructure.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
                //set output tree
                DA.SetDataTree(0, CurrentUsedCategories);
                DA.SetDataTree(1, nameOutStructure);
                DA.SetDataTree(2, elementOutStructure);
                DA.SetDataTree(3, colourOutStructure);
            }
            catch (AF_CD_Exception ex)
            {
                // Only AF_CD_Exception is caught here. Any other exception leaves this method
                // unhandled.
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion //Protected Methods

        #region Properties

        //Return Bitmap Icon of component. Make sure "Build Action" is "Embedded Ressource" in Solution. Return null if no icon is required.
        protected override Bitmap Icon => rs.CategoryRemove;

        //Override ComponentGuid to set a Unique ID.
        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }
        //Return Unique ComponenetID for referincing in other classes.
        internal static Guid ReturnCompId()
        {
            // Grasshopper identifies the component type by this fixed GUID, so changing it breaks
            // saved definitions that use the component.
            return new Guid("8EDA5FED-2263-412A-9C21-C3D1898F9392"); ;
        }
        //Return Exposure of component.
        public override GH_Exposure Exposure
        {
            get
            {
                // The secondary exposure places the component in the second group of its toolbar
                // panel.
                return GH_Exposure.secondary;
            }
        }

        #endregion //Properties
    }
}
