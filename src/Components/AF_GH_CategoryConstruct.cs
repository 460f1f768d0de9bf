/*
 * A Grasshopper component that builds AntFarm categories from names or existing categories,
 * attaches elements and a display colour to each, and outputs them. Each category item is matched
 * to an optional colour and to an element branch, and those lookups depend on how the three input
 * trees line up. Results accumulate in CurrentUsedCategories, which GetElements also reads to
 * index element branches. API context, load and save events re-solve the component, and baking
 * commits the categories through AF_GH_Context.
 */
namespace AntFarmGH.Components
{
  using System;
  using System.Drawing;
  using System.Collections.Generic;
  using System.Linq;
  using AntFarm.API;
  using AntFarm.API.Events;
  using AntFarm.API.Types;
  using AntFarmGH.Components.Datatypes;
  using Grasshopper.Kernel;
  using Grasshopper.Kernel.Data;
  using Grasshopper.Kernel.Types;
  using Rhino;
  using Rhino.DocObjects;
  using Rhino.Geometry;

  public class AF_GH_CategoryConstruct : AF_GH_AbstractComponentCategory
  {
    /// <summary>
    /// Turns baking on so BakeGeometry can commit, and subscribes to API data events for
    /// re-solving.
    /// </summary>
    public AF_GH_CategoryConstruct()
      : base(
          "AntFarm - New Category",
          "AFCatNew",
          "Create a new AntFarm Category",
          GrasshopperCategories.AntFarm.ToString(),
          " " + GrasshopperSubCategories.Attribute)
    {
      // set internal param
      this.ShouldBake = true;

      // clear API event handler
      AntFarmAPI.DataEventHandler -= this.OnAPIDataEvent;

      // bind API event handler
      AntFarmAPI.DataEventHandler += this.OnAPIDataEvent;
    }

    /// <summary>
    /// handler for active category event
    /// </summary>
    private void OnAPIDataEvent(object sender, AntFarm.API.Events.APIEventArgs e)
    {
      // Only context changes and dataset loads or saves trigger a re-solve. Other API events are
      // ignored.
      if (e.EventType == APIEventType.ContextChanged ||
          e.EventType == APIEventType.DatasetLoaded ||
          e.EventType == APIEventType.DatasetSaved)
      {
        this.ExpireSolution(true);
      }
    }

    /// <summary>
    /// Component Inputs
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Accepts category names as strings or existing category objects. Any other item type fails
      // the solve.
      pManager.AddGenericParameter(
        "Category",
        "C",
        "AntFarm Category or DataSetName",
        GH_ParamAccess.tree);

      pManager.AddParameter(
        new AF_CD_ElementParameter(),
        "Element",
        "E",
        "AntFarm Element",
        GH_ParamAccess.tree);

      pManager.AddColourParameter(
        "Colour",
        "○",
        "AntFarm Category Display Colour",
        GH_ParamAccess.tree);

      // Elements and colours are optional, while the category input must be present for a solve.
      pManager[1].Optional = true;
      pManager[2].Optional = true;
    }

    /// <summary>
    /// Component Outputs
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(
        new AF_CD_CategoryParameter(),
        "Category",
        "C",
        "AntFarm Category",
        GH_ParamAccess.tree);
    }

    /// <summary>
    /// Solver
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      try
      {
        // get inputs
        if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> iCategory))
          return;

        // The read results for these optional inputs are not checked.
        DA.GetDataTree(1, out GH_Structure<AF_CD_Element> iElements);
        DA.GetDataTree(2, out GH_Structure<GH_Colour> iColours);

        // add iterator tree
        GH_Structure<IGH_Goo> iteratorTree = new GH_Structure<IGH_Goo>();

        // set iterator tree to input tree
        iteratorTree.AppendRange(iCategory.FlattenData(), new GH_Path(0));


        // Every category item is flattened into branch {0} first, so the name uniqueness check
        // covers all input branches. Property types across all elements are checked before any
        // category is built.
        GH_Utils.CheckUniqueNameByBranch(iteratorTree, "Category");
        GH_Utils.CheckForUniquePropertyType(iElements.FlattenData().SelectMany(e => 
            e.Properties.Select(p => p.PropertyType)).ToList());

        for (var i = 0; i < iCategory.PathCount; i++)
        {
          var path = iCategory.Paths[i];

          var categoryObjects = iCategory.get_DataList(path);
          List<GH_Colour> branchColours = new List<GH_Colour>();

          // A colour branch is found by the same path if it exists. Otherwise, when both path
          // count and item count match, it is found by position: categories {0},{1} with colours
          // {5},{6} pair {0} with {5}. If neither holds, the branch gets no colours.
          if (iColours.PathExists(path))
            branchColours = iColours.get_DataList(path);
          else if (iCategory.PathCount == iColours.PathCount &&
                   iCategory.DataCount == iColours.DataCount)
          {
            var colourPath = iColours.Paths[i];
            branchColours = iColours.get_DataList(colourPath);
          }

          List<AF_CD_Category> branchCategories = new List<AF_CD_Category>();
          for (var j = 0; j < categoryObjects.Count; j++)
          {
            AF_CD_Category cat;
            GH_Colour colForCat = null;
            // Category j takes colour j when that slot exists and is not null.
            if (branchColours.ElementAtOrDefault(j) is { })
              colForCat = branchColours[j];

            if (categoryObjects[j] is GH_String str)
            {
              // A name that already exists in the API is copied and keeps its own colour unless
              // one was given. An unknown name creates a new category, transparent when no colour
              // was given.
              if (AntFarmAPI.CategoryGetNames(Constants.GetKey(), true).Contains(str.Value))
              {
                cat = AF_GH_Context.CategoryCopy(str.Value, this);

                if (colForCat == null)
                  colForCat = cat.Colour;
              }
              else
              {
                if (colForCat == null)
                  colForCat = new GH_Colour(Color.Transparent);
                cat = AF_GH_Context.CategoryCreate(str.Value, colForCat, this);
              }
            }
            else if (categoryObjects[j] is AF_CD_Category category)
            {
              // An incoming category is copied by name, so the output refers to a fresh copy
              // rather than the input object.
              cat = AF_GH_Context.CategoryCopy(category.APICategory.Name, this);

              if (colForCat == null)
                colForCat = cat.Colour;
            }
            else
            {
              // Throwing here ends the whole solve, and the catch below reports it.
              throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed,
                "Input 'Category' of wrong type or data count mismatch.");
            }

            // Elements and colour are applied after the copy or create step.
            cat.Update(this.GetElements(path, iCategory.DataCount, j, iElements), colForCat);

            branchCategories.Add(cat);
          }

          // Appending here, before the next branch, is what lets GetElements count earlier
          // categories.
          this.CurrentUsedCategories.AppendRange(branchCategories, path);
        }

        DA.SetDataTree(0, this.CurrentUsedCategories);
      }
      catch (AF_CD_Exception ex)
      {
        this.DisplayRunTimeMessage(ex);
      }
      catch (Exception ex)
      {
        this.DisplayRunTimeMessage(ex);
      }
    }

    protected override System.Drawing.Bitmap Icon => AntFarmGH.Properties.Resources.CategoryConstruct;

    /// <summary>
    /// ComponentGuid Handling
    /// </summary>
    public override Guid ComponentGuid => ReturnCompId();

    /// <summary>
    /// Gets Component GUID.
    /// </summary>
    internal static Guid ReturnCompId() => new Guid("{A752C63C-6313-4B24-837E-170290A8F8E3}");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Handles data structure differences
    /// </summary>
    private List<AF_CD_Element> GetElements(GH_Path path, int categoryCount, int index, GH_Structure<AF_CD_Element> elements)
    {
      // An empty element tree gives every category an empty element list.
      if (!elements.IsEmpty)
      {
        // A single element branch is shared by every category.
        if (elements.PathCount == 1)
        {
          GH_Utils.CheckUniqueName(elements.get_DataList(0));

          return elements.get_DataList(0);
        }

        // With one category in total, the first element branch by index is used and a warning is
        // shown.
        if (categoryCount == 1)
        {
          if (elements.PathCount != 1)
            DisplayRunTimeMessage(new AF_CD_Exception(AF_CD_ExceptionCode.Warning, "Data count mismatch - please revise intuts."));
          
          GH_Utils.CheckUniqueName(elements.get_DataList(0));

          return elements.get_DataList(0);
        }

        // When the total category count equals the element branch count, the n-th category over
        // all branches reads branch {n}; the earlier branches' categories are already in
        // CurrentUsedCategories. Otherwise category j reads the category path extended by j,
        // e.g. {0} with j = 2 gives {0;2}.
        if (categoryCount == elements.PathCount)
        {
          // For example, with two categories in {0} and one in {1} against three element branches,
          // the category in {1} reads {2 + 0} = {2}.
          var singlePath = new GH_Path(this.CurrentUsedCategories.DataCount + index);

          if (elements.PathExists(singlePath))
          {
            GH_Utils.CheckUniqueName(elements.get_DataList(singlePath));

            return elements.get_DataList(singlePath);
          }
        }
        else
        {
          var elementPath = path.AppendElement(index);

          if (elements.PathExists(elementPath))
          {
            GH_Utils.CheckUniqueName(elements.get_DataList(elementPath));

            return elements.get_DataList(elementPath);
          }
        }
      }

      // If no matching element branch is found, the category gets an empty list.
      return new List<AF_CD_Element>();
    }

    #region IGH_BakeAwareObject members

    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
      // Commits only when baking is allowed.
      if (CanBake)
        AF_GH_Context.CategoryCommit(this);
    }

    #endregion
  }
}
