/*
 * Splits AntFarm attributes into two parallel output trees, one of names and one of types. For
 * each input branch it builds a name list and a type list in item order and adds both under that
 * branch's path, so the n-th name and the n-th type describe the same attribute. The type is
 * rebuilt from the attribute's category, its geometric attribute, or its plain enum value,
 * depending on AttributeType. Any exception is reported on the component. Because both outputs are
 * set only after the loop, a failure during the loop leaves neither set.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper;
using Grasshopper.Kernel.Data;
using AntFarm.API.Types;
using GH = Grasshopper.Kernel;

namespace AntFarmGH.Components
{
    public class AF_GH_AttributeDeconstruct : AF_GH_AbstractComponent
    {
        public AF_GH_AttributeDeconstruct() : base(
            "AntFarm - Get Attribute",
            "AFAtterGet",
            "Get an existing DataSet Attribute in AntFarm",
            GrasshopperCategories.AntFarm.ToString(),
            " " +
            GrasshopperSubCategories.Attribute.ToString())
        {
        }
        protected override void RegisterInputParams(GH.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddParameter(
                new AF_CD_AttributeParameter(),
                "Attribute",
                "A",
                "AntFarm Attribute Type",
                GH.GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(
                "DataSetName",
                "N",
                "AntFarm DataSet Attribute DataSetName",
                GH.GH_ParamAccess.tree);
            pManager.AddParameter(
                new AF_CD_AttributeTypeParameter(),
                "Type",
                "T",
                "AntFarm DataSet Attribute Type",
                GH.GH_ParamAccess.tree);
        }
        protected override void SolveInstance(GH.IGH_DataAccess DA)
        {
            try
            {
                DataTree<string> nameTree = new();
                DataTree<AF_CD_AttributeType> typeTree = new();
                GH_Structure<AF_CD_Attribute> attributeTree;
                // Without readable input the component returns and sets no output.
                if (!DA.GetDataTree(0, out attributeTree)) { return; }
                for (int i = 0; i < attributeTree.PathCount; i++)
                {
                    GH_Path path = attributeTree.get_Path(i);
                    List<string> listName = new();
                    List<AF_CD_AttributeType> listType = new();
                    foreach (var item in attributeTree.get_DataList(path))
                    {
                        listName.Add(item.Name);
                        // Category and Geometric types carry extra data the plain enum cannot
                        // hold, so they are rebuilt from the attribute's own category or geometric
                        // attribute. Every other type is fully described by its enum value.
                        switch (item.AttributeType)
                        {
                            case APIAttributeType.Category:
                                {
                                    listType.Add(new AF_CD_AttributeType(item.Category));
                                    break;
                                }
                            case APIAttributeType.Geometric:
                                {
                                    listType.Add(new AF_CD_AttributeType(item.GeometricAttribute));
                                    break;
                                }
                            default:
                                {
                                    listType.Add(new AF_CD_AttributeType(item.AttributeType));
                                    break;
                                }
                        }
                    }
                    // Both lists share the path, so an input branch {1} with four attributes gives
                    // four names and four types under {1} on the two outputs.
                    nameTree.AddRange(listName, path);
                    typeTree.AddRange(listType, path);
                }
                DA.SetDataTree(0, nameTree);
                DA.SetDataTree(1, typeTree);
            }
            catch (Exception e)
            {
                DisplayRunTimeMessage(e);
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.AttributeDeconstruct;
        public override Guid ComponentGuid => ReturnCompId();
        internal static Guid ReturnCompId()
        {
            return new Guid("5F1653C4-CA28-438E-9894-01304354D61E");
        }
        public override GH.GH_Exposure Exposure => GH.GH_Exposure.secondary;
    }
}
