/*
 * Builds new AntFarm properties from a tree of names or existing properties, a tree of property
 * types and an optional tree of values. SolveInstance first runs the uniqueness checks in
 * GH_Utils. It then pairs each name branch with a type list: by identical path, then by branch
 * position, then by repeating a single type. Each item becomes an AF_CD_Property that takes its
 * name from a string or from an existing property's API name, and takes its value from GetValue.
 * Only AF_CD_Exception is caught here, and it is shown as a runtime message.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components;

/// <summary>
/// Constructs new Property in AntFarm based on input properties.
/// </summary>
public class AF_GH_PropertyConstruct : AF_GH_AbstractComponent
{
  public AF_GH_PropertyConstruct() : base("AntFarm - New Property", "AFPropNew",
    "Create a new Property in AntFarm",
    GrasshopperCategories.AntFarm.ToString(), $" {GrasshopperSubCategories.Attribute.ToString()}") { }

  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    // Generic access lets an item be either a text name or an existing AF_CD_Property whose name
    // is reused.
    pManager.AddGenericParameter("Property", "P", "AntFarm Property or DataSetName", GH_ParamAccess.tree);
    pManager.AddParameter(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.tree);
    pManager.AddGenericParameter("Property Value", "V", "Value stored on Property", GH_ParamAccess.tree);
    // Values are optional; without them every new property gets a null value from GetValue.
    pManager[2].Optional = true;
  }

  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddParameter(new AF_CD_PropertyParameter(), "Property", "P", "AntFarm Property", GH_ParamAccess.tree);
  }

  protected override void SolveInstance(IGH_DataAccess DA)
  {
    try
    {
      if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> nameTree)) return;
      if (!DA.GetDataTree(1, out GH_Structure<AF_CD_PropertyType> propertyTypes)) return;
      // The result is not checked because input 2 is optional; GetValue treats an empty tree as
      // having no values.
      DA.GetDataTree(2, out GH_Structure<IGH_Goo> propertyValues);

      GH_Utils.CheckUniqueNameByBranch(nameTree, "Property");
      GH_Utils.CheckForUniquePropertyType(propertyTypes.FlattenData());

      var properties = new GH_Structure<AF_CD_Property>();

      for (int i = 0; i < nameTree.PathCount; i++)
      {
        GH_Path path = nameTree.get_Path(i);
        var names = nameTree.get_DataList(path);

        List<AF_CD_PropertyType> types;

        // Type branch selection example: for name paths {0} and {1}, a type tree with paths {5}
        // and {6} pairs {0} with {5} by position. A type tree holding one item at {5} has that
        // type repeated for every name.
        if (propertyTypes.PathExists(path))
        {
          types = propertyTypes.get_DataList(path);
        }
        else if (propertyTypes.PathCount == nameTree.PathCount)
        {
          types = propertyTypes.get_DataList(propertyTypes.Paths[i]);
        }
        else if (propertyTypes.DataCount == 1)
        {
          types = new List<AF_CD_PropertyType>();
          foreach (var _ in names)
          {
            // get_FirstItem(true) skips nulls when picking the single type.
            types.Add(propertyTypes.get_FirstItem(true));
          }
        }
        else
        {
          throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input 'Property Type' of wrong type or data count mismatch.");
        }


        var branchProperties = new List<AF_CD_Property>();

        for (int j = 0; j < names.Count; j++)
        {
          AF_CD_Property newProperty;
          if (names[j] is GH_String str)
          {
            // types[j] expects the chosen type list to have at least as many items as the names
            // branch.
            object value = GetValue(path, i, j, types[j], propertyValues);
            newProperty = new AF_CD_Property(str.Value, types[j], value);
          }
          else if (names[j] is AF_CD_Property property)
          {
            object value = GetValue(path, i, j, types[j], propertyValues);
            // Only the existing property's API name is kept; its type and value are replaced by
            // the ones paired here.
            newProperty = new AF_CD_Property(property.APIProperty.Name, types[j], value);
          }
          else
          {
            throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input 'Property Type' of wrong type or data count mismatch.");
          }

          branchProperties.Add(newProperty);
        }

        // Output branches keep the name tree's paths, so downstream data matches the name input's
        // structure.
        properties.AppendRange(branchProperties, path);
      }

      DA.SetDataTree(0, properties);
    }
    catch (AF_CD_Exception e)
    {
      DisplayRunTimeMessage(e);
    }
  }

  /// <summary>
  /// Looks up the value for item index in the value branch at the same path, or else in the value
  /// branch at the same position pathIndex. The value is converted to the property type's base type
  /// through GH_Utils.IGH_GooToObject. It returns null when the tree is empty or neither branch
  /// exists.
  /// </summary>
  private static object GetValue(GH_Path path, int pathIndex, int index, AF_CD_PropertyType propertyType, GH_Structure<IGH_Goo> valueTree)
  {
    if (!valueTree.IsEmpty)
    {
      if (valueTree.PathExists(path))
      {
        var values = valueTree.get_DataList(path);
        // values[index] expects the value branch to be at least as long as the names branch.
        return GH_Utils.IGH_GooToObject(propertyType.PropertyBaseType.BaseType, values[index]);
      }
      // This looks up the path at pathIndex in the value tree itself, when the value tree has
      // that many branches.
      if (pathIndex < valueTree.PathCount && valueTree.PathExists(valueTree.get_Path(pathIndex)))
      {
        var values = valueTree.get_DataList(valueTree.get_Path(pathIndex));
        return GH_Utils.IGH_GooToObject(propertyType.PropertyBaseType.BaseType, values[index]);
      }
    }
    return null;
  }

  protected override System.Drawing.Bitmap Icon => Properties.Resources.PropertyConstruct;
  public override Guid ComponentGuid => ReturnCompId();
  internal static Guid ReturnCompId() => new Guid("978FAD7E-D78B-452E-9832-BC58A0C3028D");
  public override GH_Exposure Exposure => GH_Exposure.quarternary;
}
