/*
 * Splits each AntFarm element in the input tree into its data-set name, its properties and its
 * display colour, and passes the input tree back out unchanged. Names and colours are written to
 * the same branch paths as the input, one item per non-null element. Properties go one level
 * deeper, to a sub-branch keyed by the element's index. Both exception types are reported on the
 * component rather than thrown.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components;

/// <summary>
/// Deconstruct/get data from AntFarm Category Element(s)
/// </summary>
public class AF_GH_ElementDeconstruct : AF_GH_AbstractComponentAttribute
{
  public AF_GH_ElementDeconstruct() : base("AntFarm - Get Element", "AFElemGet",
    "Deconstruct AntFarm Category Element",
    GrasshopperCategories.AntFarm.ToString(), $" {GrasshopperSubCategories.Attribute.ToString()}") { }

  /// <summary>
  /// The single input uses tree access, so SolveInstance runs once for the whole tree instead of
  /// once per item.
  /// </summary>
  protected override void RegisterInputParams(GH_InputParamManager pManager)
  {
    pManager.AddParameter(new AF_CD_ElementParameter(), "Element", "E", "AntFarm Element", GH_ParamAccess.tree);
  }

  protected override void RegisterOutputParams(GH_OutputParamManager pManager)
  {
    // Output 0 repeats the element input so it can be chained downstream without a second wire
    // from the source.
    pManager.AddParameter(new AF_CD_ElementParameter(), "Element", "E", "AntFarm Element", GH_ParamAccess.tree);
    pManager.AddTextParameter("DataSetName", "N", "AntFarm Element DataSetName", GH_ParamAccess.tree);
    pManager.AddParameter(new AF_CD_PropertyParameter(), "Property", "P", "AntFarm Property", GH_ParamAccess.tree);
    pManager.AddColourParameter("Colour", "○", "AntFarm Category Display Colour", GH_ParamAccess.tree);
  }

  protected override void SolveInstance(IGH_DataAccess DA)
  {
    try
    {
      // Returns without setting any outputs when input 0 has no data.
      if (!DA.GetDataTree(0, out GH_Structure<AF_CD_Element> elementTree)) return;

      var names = new GH_Structure<GH_String>();
      var properties = new GH_Structure<AF_CD_Property>();
      var colours = new GH_Structure<GH_Colour>();

      for (int i = 0; i < elementTree.PathCount; i++)
      {
        GH_Path path = elementTree.Paths[i];
        var elements = elementTree.get_DataList(path);

        var branchNames = new List<GH_String>();
        var branchColours = new List<GH_Colour>();

        for (int j = 0; j < elements.Count; j++)
        {
          AF_CD_Element element = elements[j];
          // A null element is skipped, so the name and colour branches can be shorter than the
          // input branch. The property sub-branch still uses the original index j.
          if (element == null) continue;
          branchNames.Add(new GH_String(element.APIElement.Name));
          // Each element's properties get their own branch made from the parent path plus the
          // element index. For example, element 2 in branch {0;1} yields properties under {0;1;2},
          // which keeps elements with different property counts apart.
          properties.AppendRange(element.Properties, path.AppendElement(j));
          branchColours.Add(new GH_Colour(element.Colour));

        }
        names.AppendRange(branchNames, path);

        colours.AppendRange(branchColours, path);
      }

      DA.SetDataTree(0, elementTree);
      DA.SetDataTree(1, names);
      DA.SetDataTree(2, properties);
      DA.SetDataTree(3, colours);
    }
    catch (AF_CD_Exception e)
    {
      // AF_CD_Exception is caught before the general Exception, so AntFarm errors reach
      // DisplayRunTimeMessage through their own overload or type.
      DisplayRunTimeMessage(e);
    }
    catch (Exception e)
    {
      DisplayRunTimeMessage(e);
    }
  }

  protected override System.Drawing.Bitmap Icon => Properties.Resources.ElementRemove;
  public override Guid ComponentGuid => ReturnCompId();
  /// <summary>
  /// Kept static so code can get the component id without an instance. ComponentGuid returns this
  /// fixed value.
  /// </summary>
  internal static Guid ReturnCompId() => new Guid("5155A8F8-E344-496E-9382-A32EA704EAF3");
  public override GH_Exposure Exposure => GH_Exposure.tertiary;
}
