/*
 * Builds AntFarm Element objects from a tree of names or existing elements, with optional property
 * and colour trees. The output keeps the element tree's branch layout. Colours are matched by
 * path, or by branch index when both trees have the same shape, and default to transparent.
 * Properties for each element come from GetProperties: one shared property branch, the first
 * branch for a single element, or a per-element branch at the element's path extended by its
 * index. Names and property types are checked across the whole input before any element is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components
{
    public class AF_GH_ElementConstruct : AF_GH_AbstractComponent
    {

        public AF_GH_ElementConstruct()
          : base("AntFarm - New Element", "AFElemNew",
              "Create a new Element in AntFarm",
              GrasshopperCategories.AntFarm.ToString(),
              " " + GrasshopperSubCategories.Attribute.ToString())
        {
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each item may be a non-empty string used as the element name, or an existing
            // AF_CD_Element whose API name is reused. Anything else throws.
            pManager.AddGenericParameter("Element", "E", "AntFarm Element or DataSetName", GH_ParamAccess.tree);
            pManager.AddParameter(new AF_CD_PropertyParameter(), "Property", "P", "AntFarm Property", GH_ParamAccess.tree);
            pManager.AddColourParameter("Colour", "○", "AntFarm Element Display Colour", GH_ParamAccess.tree);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_ElementParameter(), "Element", "E", "AntFarm Element", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // Initialize variables
                GH_Structure<IGH_Goo> elements;

                // Check for error.
                if (!DA.GetDataTree(0, out elements)) return;

                GH_Structure<AF_CD_Property> properties;
                // Property and colour inputs are optional, so their return values are ignored and
                // an unconnected input gives an empty structure.
                DA.GetDataTree(1, out properties);

                GH_Structure<GH_Colour> colours;
                DA.GetDataTree(2, out colours);

                // The name and property-type checks run on the whole input before any element is
                // built. Property types are checked over the flattened tree, across all branches
                // together.
                GH_Utils.CheckUniqueNameByBranch(elements, "Element");
                GH_Utils.CheckForUniquePropertyType(properties.FlattenData().Select(p => p.PropertyType).ToList());

                GH_Structure<AF_CD_Element> result = new GH_Structure<AF_CD_Element>();

                for (int i = 0; i < elements.PathCount; i++)
                {
                    GH_Path p = elements.Paths[i];

                    // Element branches are read as plain IGH_Goo lists, because strings and
                    // elements may be mixed in the same branch.
                    List<IGH_Goo> list = elements.get_Branch(p) as List<IGH_Goo>;

                    

                    List<GH_Colour> cList = new List<GH_Colour>();

                    // A colour branch at the same path is used first. Otherwise, if both trees
                    // have the same number of branches and items, branch i of the colours is
                    // paired with branch i of the elements even though their paths differ. For
                    // example, elements at {0},{1} and colours at {5},{6} pair {0} with {5}.
                    if (colours.PathExists(p))
                    {
                        cList = colours.get_Branch(p) as List<GH_Colour>;
                    }
                    else if (elements.PathCount == colours.PathCount && elements.DataCount == colours.DataCount)
                    {
                        cList = colours.get_Branch(colours.Paths[i]) as List<GH_Colour>;
                    }

                    List<AF_CD_Element> eList = new List<AF_CD_Element>();

                    // Item t of the branch becomes one element, paired with colour t and with the
                    // properties GetProperties picks for index t.
                    for (int t = 0; t < list.Count; t++)
                    {
                        string name;
                        if (list[t] is GH_String)
                        {
                            if (!string.IsNullOrEmpty(((GH_String)list[t]).Value))
                            {
                                name = ((GH_String)list[t]).Value;
                            }
                            else
                            {
                                // Empty string names stop the whole solve with an error, not just
                                // this item.
                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Element with empty name can not be constructed.");
                            }
                        }
                        else 
                        {
                            if (list[t] is AF_CD_Element)
                            {
                                name = ((AF_CD_Element)list[t]).APIElement.Name;
                            }
                            else
                            {
                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input 'Element' of wrong type or data count mismatch.");
                            }
                            
                        }

                        GH_Colour col;
                        // A branch with fewer colours than elements leaves the extra elements
                        // transparent.
                        if (cList.ElementAtOrDefault(t) != null)
                        {
                            col = cList.ElementAtOrDefault(t);
                        }
                        else
                        {
                            col = new GH_Colour(System.Drawing.Color.Transparent);
                        }

                        eList.Add(new AF_CD_Element(name, GetProperties(p, elements.DataCount, t, properties), col));
                    }

                    // Elements are appended under the same path as their source branch, which
                    // keeps the input tree shape.
                    result.AppendRange(eList, p);
                }


                DA.SetDataTree(0, result);

            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
            catch (Exception ex)
            {
                // Both catch blocks report the error the same way; the first only handles
                // AF_CD_Exception ahead of the general case.
                DisplayRunTimeMessage(ex);
            }


        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.ElementConstruct;
            }
        }

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }

        internal static Guid ReturnCompId()
        {
            // Fixed identity of this component in saved definitions.
            return new Guid("E99EEB8D-D445-4B9E-94BA-3A41F7D971E8");
        }

        // get properties from tree based on index and path
        private List<AF_CD_Property> GetProperties(GH_Path path, int elementCount, int index, GH_Structure<AF_CD_Property> properties)
        {
            // An empty property tree gives every element an empty property list.
            if (!properties.IsEmpty)
            {
                // A property tree with one branch is shared by all elements, whatever their path
                // or index.
                if (properties.PathCount == 1)
                {
                    //single branch with properties
                    GH_Utils.CheckUniqueName(properties.get_Branch(0) as List<AF_CD_Property> );
                    return properties.get_Branch(0) as List<AF_CD_Property>;
                }
                else if (elementCount == 1)
                {
                    // At this point the property tree has more than one branch, so a single
                    // element always raises the mismatch warning. It then takes the first branch.
                    if (properties.PathCount != 1)
                    {
                        // more branches with properties
                        DisplayRunTimeMessage(new AF_CD_Exception(AF_CD_ExceptionCode.Warning, "Data count mismatch - please revise intuts."));
                    }

                    GH_Utils.CheckUniqueName(properties.get_Branch(0) as List<AF_CD_Property>);

                    // single element to all branches
                    return properties.get_Branch(0) as List<AF_CD_Property>;

                }
                else
                {
                    // With many elements and many property branches, the element's own branch is
                    // its path plus its index. For example, element 2 on path {0} reads properties
                    // from {0;2}.
                    var p = path.AppendElement(index);
                    if (properties.PathExists(p))
                    {
                        GH_Utils.CheckUniqueName(properties.get_Branch(p) as List<AF_CD_Property>);

                        // find property branches
                        return properties.get_Branch(p) as List<AF_CD_Property>;
                    }
                    else
                    {
                        // An element with no matching property branch gets an empty list instead
                        // of an error.
                        return new List<AF_CD_Property>();
                    }
                }
            }
            else
            {
                return new List<AF_CD_Property>();
            }

        }


        /// <summary>
        /// Shown in the tertiary section of the Attribute subcategory.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
    }
}
