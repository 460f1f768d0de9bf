/*
 * Builds AntFarm attributes from a name input and a type input whose trees must match branch for
 * branch and item for item. A name comes either as text or as an existing attribute, whose Name is
 * taken. The type comes as an attribute type, a type name string, or a category. Every route ends
 * in MakeAttribute, which reuses an attribute already built in the same solve under that name,
 * retyping it, or creates and records a new one. Categories seen along the way are checked
 * together before the output is set, and any AF_CD_Exception stops the solve and is reported.
 */
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using AntFarm.API.Types;
using AF = AntFarm.API;
using GH = Grasshopper.Kernel;
using R = Rhino.Geometry;

namespace AntFarmGH.Components
{
    public class AF_GH_AttributeConstruct : AF_GH_AbstractComponentAttribute
    {
        public AF_GH_AttributeConstruct() : base(
            "AntFarm - New Attribute",
            "AFAtterNew",
            "Create new AntFarm DataSet Attribute",
            GrasshopperCategories.AntFarm.ToString(),
            " " +
            GrasshopperSubCategories.Attribute.ToString())
        {
        }
        /// <summary>
        /// Gives the component its own AF_CA_Attribute object in place of the default attributes
        /// Grasshopper would create.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new AF_CA_Attribute(this);
        }
        protected override void RegisterInputParams(GH.GH_Component.GH_InputParamManager pManager)
        {
            // Generic access lets this input carry either text or AF_CD_Attribute items;
            // SolveInstance sorts them by their runtime type.
            pManager.AddGenericParameter(
                "Attribute",
                "A",
                "AntFarm Attribute or DataSetName",
                GH.GH_ParamAccess.tree);
            pManager.AddGenericParameter(
                "Attribute Type",
                "AT",
                "AntFarm Attribute Type",
                GH.GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(
                new AF_CD_AttributeParameter(),
                "Attribute",
                "A",
                "AntFarm Attribute",
                GH.GH_ParamAccess.tree);
        }
        protected override void SolveInstance(GH.IGH_DataAccess DA)
        {
            try
            {
                GH_Structure<IGH_Goo> treeName;
                if (!DA.GetDataTree(0, out treeName)) { return; }
                GH_Structure<IGH_Goo> treeAtterType;
                // Both inputs must be readable; if either is not, the component returns without
                // setting output.
                if (!DA.GetDataTree(1, out treeAtterType)) { return; }
                // This check runs on the raw names before any attribute is built, so it can stop
                // the solve before the API is called.
                GH_Utils.CheckUniqueNameByBranch(treeName, "Attribute");
                GH_Structure<AF_CD_Attribute> treeAtter = new GH_Structure<AF_CD_Attribute>();
                List<AF_CD_Category> allCat = new List<AF_CD_Category>();
                // Reset on every solve, so reuse in MakeAttribute only applies to names met within
                // this one solve.
                CurrentUsedAttributes = new List<AF_CD_Attribute>();
                for (int i = 0; i < treeName.PathCount; i++)
                {
                    GH_Path path = treeName.Paths[i];
                    var listName = treeName.get_DataList(path);
                    List<IGH_Goo> listType;
                    // Only branches of the name tree drive the loop. A type branch with no
                    // matching name branch is ignored, while a name branch with no type branch
                    // stops the solve.
                    if (treeAtterType.PathExists(path))
                    {
                        listType = treeAtterType.get_DataList(path);
                    }
                    else
                    {
                        throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input mismatch.");
                    }
                    // Items pair by index, so a branch {0} holding three names and two types
                    // throws here rather than leaving a name without a type.
                    if (listName.Count != listType.Count)
                    {
                        throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input count mismatch.");
                    }
                    List<AF_CD_Attribute> listAtter = new List<AF_CD_Attribute>();
                    for (int j = 0; j < listName.Count; j++)
                    {
                        AF_CD_Attribute atter;
                        if (listName[j] is GH_String)
                        {
                            string atterName = (listName[j] as GH_String).Value;
                            if (listType[j] is AF_CD_AttributeType)
                            {
                                atter = GetAttribute(atterName, listType[j] as AF_CD_AttributeType);
                            }
                            else
                            if (listType[j] is GH_String)
                            {
                                atter = GetAttribute(atterName, (listType[j] as GH_String).Value);
                            }
                            else
                            if (listType[j] is AF_CD_Category)
                            {
                                AF_CD_Category cat = listType[j] as AF_CD_Category;
                                // Categories are gathered from all branches so that
                                // CheckUniqueCategory can examine them together after the loop.
                                allCat.Add(cat);
                                atter = GetAttribute(atterName, cat);
                            }
                            else
                            {
                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Wrong 'Attribute Type' input data.");
                            }
                        }
                        else
                        if (listName[j] is AF_CD_Attribute)
                        {
                            // Only the incoming attribute's Name is used; its own type is replaced
                            // by whatever the second input supplies.
                            AF_CD_Attribute inputAttribute = listName[j] as AF_CD_Attribute;
                            if (listType[j] is AF_CD_AttributeType)
                            {
                                atter = GetAttribute(inputAttribute.Name, listType[j] as AF_CD_AttributeType);
                            }
                            else
                            if (listType[j] is GH_String)
                            {
                                atter = GetAttribute(inputAttribute.Name, (listType[j] as GH_String).Value);
                            }
                            else
                            if (listType[j] is AF_CD_Category)
                            {
                                AF_CD_Category cat = listType[j] as AF_CD_Category;
                                allCat.Add(cat);
                                atter = GetAttribute(inputAttribute.Name, cat);
                            }
                            else
                            {
                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Wrong 'Attribute Type' input data.");
                            }
                        }
                        else
                        {
                            throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "'Attribute' of wrong type.");
                        }
                        listAtter.Add(atter);
                    }
                    treeAtter.AppendRange(listAtter, path);
                }
                // Runs only after every branch was built; if it throws, the output is never set.
                GH_Utils.CheckUniqueCategory(allCat);
                DA.SetDataTree(0, treeAtter);
            }
            catch (AF_CD_Exception e)
            {
                DisplayRunTimeMessage(e);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.AttributeConstruct;
        public override Guid ComponentGuid => ReturnCompId();
        internal static Guid ReturnCompId()
        {
            return new Guid("49F8A2F3-14BC-4A6D-95A9-87F6833E2477");
        }
        
        /// <summary>
        /// Returns null for an empty name, and otherwise returns the one object tracked for that
        /// name in CurrentUsedAttributes. The passed attribute only supplies the type. A known name
        /// keeps its existing object and is retyped via ChangeAtterType, while a new name gets a
        /// fresh object built from that type. API failures surface as AF_CD_Exception;
        /// ArgumentNullException and AF_CD_Exception pass through unchanged.
        /// </summary>
        private AF_CD_Attribute MakeAttribute(
            string name,
            AF_CD_Attribute attribute)
        {
            AF_CD_Attribute result;
            try
            {
                if (name != string.Empty)
                {
                    // With names a, b, a in one solve, the second a returns the same object as the
                    // first, retyped to the latest type it was given.
                    if (CurrentUsedAttributes.Any(p => p.Name == name))
                    {
                        result = CurrentUsedAttributes.Find(p => p.Name == name);
                        result.ChangeAtterType(attribute);
                    }
                    else
                    {
                        switch (attribute.AttributeType)
                        {
                            case APIAttributeType.Category:
                                {
                                    result =
                                        new AF_CD_Attribute(
                                            name,
                                            new AF_CD_Category(attribute.APIAttribute.Category)
                                            );
                                    break;
                                }
                            case APIAttributeType.Geometric:
                                {
                                    result = 
                                        new AF_CD_Attribute(name, attribute.GeometricAttribute);
                                    break;
                                }
                            default:
                                {
                                    // For every other type, a new API attribute is requested under
                                    // this name rather than reusing the passed one.
                                    result = new AF_CD_Attribute(
                                    AF.AntFarmAPI.AttributeNew(
                                        Constants.GetKey(),
                                        name,
                                        attribute.AttributeType));
                                    break;
                                }
                        }
                        CurrentUsedAttributes.Add(result);
                    }
                    return result;
                }
                else
                {
                    return null;
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
            catch (AF.APIException e)
            {
                throw new AF_CD_Exception(e);
            }
        }
        /// <summary>
        /// Resolves a type given as text. Parsing ignores case, so "category" and "Category" both
        /// reach the Category case. Text that matches no APIAttributeType member throws.
        /// </summary>
        private AF_CD_Attribute GetAttribute(string atterName, string atterType)
        {
            if (Enum.TryParse(atterType, true, out APIAttributeType atterTypeEnum))
            {
                switch (atterTypeEnum)
                {
                    // Category and Geometric attributes need more than a type name (a category or
                    // a geometric type), so text alone is refused for them.
                    case APIAttributeType.Category:
                        {
                            throw new AF_CD_Exception(
                                        AF_CD_ExceptionCode.Failed,
                                        "Attributes of type category can not be associated via string input.");
                        }
                    case APIAttributeType.Geometric:
                        {
                            throw new AF_CD_Exception(
                                        AF_CD_ExceptionCode.Failed,
                                        "Attributes of type geometric can not be associated via string input.");
                        }
                    default:
                        {
                            return MakeAttribute(
                                atterName,
                                new AF_CD_Attribute(
                                    AF.AntFarmAPI.AttributeNew(Constants.GetKey(), atterName, atterTypeEnum)));
                        }
                }
            }
            else
            {
                throw new AF_CD_Exception(
                    AF_CD_ExceptionCode.Failed,
                    "'Attribute' input could not be parsed to valid Attribute type enum.");
            }
        }
        /// <summary>
        /// Builds a template attribute from an attribute type. Category uses the type's category,
        /// Geometric its geometric attribute type, and all others only the enum value.
        /// MakeAttribute then takes its type from this template.
        /// </summary>
        private AF_CD_Attribute GetAttribute(string atterName, AF_CD_AttributeType attributeType)
        {
            AF_CD_Attribute attribute;
            switch (attributeType.AttributeType)
            {
                case APIAttributeType.Category:
                    {
                        attribute = new AF_CD_Attribute(
                            AF.AntFarmAPI.AttributeNew(Constants.GetKey(), atterName, attributeType.Category.APICategory));
                        break;
                    }
                case APIAttributeType.Geometric:
                    {
                        attribute = 
                            new AF_CD_Attribute(atterName, attributeType.GeometricAttributeType);
                        break;
                    }
                default:
                    {
                        attribute = new AF_CD_Attribute(
                            AF.AntFarmAPI.AttributeNew(Constants.GetKey(), atterName, attributeType.AttributeType));
                        break;
                    }
            }
            return MakeAttribute(atterName, attribute);    
        }
        /// <summary>
        /// A category input yields a category attribute named atterName, which MakeAttribute then
        /// resolves like the other overloads.
        /// </summary>
        private AF_CD_Attribute GetAttribute(string atterName, AF_CD_Category category)
        {
            return MakeAttribute(atterName, new AF_CD_Attribute(atterName, category));
        }
        public override GH.GH_Exposure Exposure => GH.GH_Exposure.secondary;
    }
}
