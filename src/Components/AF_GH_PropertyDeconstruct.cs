/*
 * Splits each AntFarm property in the input tree into its name, its property type and its stored
 * value, and passes the input tree back out unchanged. Every output keeps the input's branch
 * paths. Within each branch it keeps item order, so the nth name, type and value all belong to the
 * nth property.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components;

/// <summary>
/// Deconstruct/gets data from AntFarm Property.
/// </summary>
public class AF_GH_PropertyDeconstruct : AF_GH_AbstractComponent
{
  public AF_GH_PropertyDeconstruct() : base("AntFarm - Get Property", "AFPropGet",
    "Deconstruct AntFarm Category Element Property",
    GrasshopperCategories.AntFarm.ToString(), $" {GrasshopperSubCategories.Attribute.ToString()}") { }

  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    // Tree access makes SolveInstance run once for the entire tree.
    pManager.AddParameter(new AF_CD_PropertyParameter(), "Property", "P", "AntFarm Property or DataSetName", GH_ParamAccess.tree);
  }

  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    pManager.AddParameter(new AF_CD_PropertyParameter(), "Property", "P", "AntFarm Property or DataSetName", GH_ParamAccess.tree);
    pManager.AddTextParameter("DataSetName", "N", "AntFarm Property Type DataSetName", GH_ParamAccess.list);
    pManager.AddParameter(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.tree);
    pManager.AddGenericParameter("Values", "V", "Value stored on Property", GH_ParamAccess.tree);
  }

  protected override void SolveInstance(IGH_DataAccess DA)
  {
    // Reading the input happens before the try block, and the method returns with no outputs when
    // input 0 is empty.
    if (!DA.GetDataTree(0, out GH_Structure<AF_CD_Property> propertyTree)) return;

    try
    {
      var names = new GH_Structure<GH_String>();
      var propertyTypes = new GH_Structure<AF_CD_PropertyType>();
      var propertyValues = new GH_Structure<IGH_Goo>();

      for (int i = 0; i < propertyTree.PathCount; i++)
      {
        GH_Path path = propertyTree.Paths[i];
        // Each branch's list is projected three times into parallel output trees at the same path.
        // A null item in the list would make these lambdas throw, and the general catch below
        // would report it.
        names.AppendRange(propertyTree.get_DataList(path).Select(p => new GH_String(p.APIProperty.Name)), path);
        // The type output is a new AF_CD_PropertyType wrapping the API property's type, not a
        // shared instance.
        propertyTypes.AppendRange(propertyTree.get_DataList(path).Select(p => new AF_CD_PropertyType(p.APIProperty.PropertyType)), path);
        // Values are passed through as stored on each property, with no conversion by type.
        propertyValues.AppendRange(propertyTree.get_DataList(path).Select(p => p.Value), path);

      }
      // Output 0 echoes the input tree so properties can be chained further downstream.
      DA.SetDataTree(0, propertyTree);
      DA.SetDataTree(1, names);
      DA.SetDataTree(2, propertyTypes);
      DA.SetDataTree(3, propertyValues);
    }
    catch (AF_CD_Exception e)
    {
      DisplayRunTimeMessage(e);
    }
    catch (Exception e)
    {
      DisplayRunTimeMessage(e);
    }
  }

  protected override System.Drawing.Bitmap Icon => Properties.Resources.PropertyRemove;
  public override Guid ComponentGuid => ReturnCompId();
  internal static Guid ReturnCompId() => new Guid("AA446208-DF7D-47DE-8E1C-15FE98D4D25C");
  public override GH_Exposure Exposure => GH_Exposure.quarternary;
}
