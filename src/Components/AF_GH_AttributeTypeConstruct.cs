/*
 * A Grasshopper component that outputs AntFarm attribute types, either from a type picked in its
 * context menu or by converting the items of its one input tree. AtterType, GeoType, IsMenuSelect
 * and IsSingular are shared by every member. MenuItemClick writes the choice, disconnects the
 * input and sets menu mode. OnParameterChanged switches between menu and input mode as wires come
 * and go. SolveInstance picks its path from IsMenuSelect. Write and Read save and restore only the
 * two enum fields, as raw integer bytes.
 */
namespace AntFarmGH.Components
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;
  using AntFarm.API;
  using AntFarm.API.Events;
  using AntFarm.API.Types;
  using AntFarmGH.Components.Attributes;
  using AntFarmGH.Components.Datatypes;
  using GH_IO.Serialization;
  using Grasshopper;
  using Grasshopper.Kernel;
  using Grasshopper.Kernel.Data;
  using Grasshopper.Kernel.Types;

  public class AF_GH_AttributeTypeConstruct : AF_GH_AbstractComponentAttribute
  {
    /// <summary>
    /// The chosen attribute type. MenuItemClick, Read and a single-branch input solve set it, and
    /// Clear resets it to the enum's zero value.
    /// </summary>
    internal APIAttributeType AtterType;
    /// <summary>
    /// The geometric subtype. It is set together with AtterType = Geometric and is Undefined after
    /// a top-level menu choice or Clear.
    /// </summary>
    internal APIGeometricAttributeType GeoType;

    internal Guid ClientId = Constants.GetKey();

    /// <summary>
    /// Starts true, so a freshly placed component outputs its menu type without any wire.
    /// </summary>
    internal bool IsMenuSelect = true;
    /// <summary>
    /// Set false when the last input solve saw more than one branch, true otherwise.
    /// </summary>
    internal bool IsSingular = true;

    public AF_GH_AttributeTypeConstruct()
      : base(
        "AntFarm - New Attribute Type",
        "AFAtterTypeNew",
        "Create a new Attribute Type in AntFarm",
        GrasshopperCategories.AntFarm.ToString(),
        " " + GrasshopperSubCategories.Attribute)
    {
      // Subscribed here so that connecting or removing wires switches the component between menu
      // mode and input mode.
      Params.ParameterChanged += this.OnParameterChanged;
    }

    /// <summary>
    /// handler for changes of the component parameters
    /// </summary>
    /// <param name="sender">owner object</param>
    /// <param name="e">changed parameter</param>
    public void OnParameterChanged(object sender, GH_ParamServerEventArgs e)
    {
      // Only input changes affect the mode, so output-side changes are ignored.
      if (e.ParameterSide != GH_ParameterSide.Input)
        return;

      // Disconnecting every source resets the type, so a stale menu choice does not come back. In
      // menu mode nothing was connected, so a change there keeps the menu choice.
      if (e.Parameter.SourceCount == 0 && !this.IsMenuSelect)
      {
        try
        {
          // Clear also sets IsMenuSelect false, but the index-0 check below sets the mode again
          // from the source count.
          this.Clear();
        }
        catch (AF_CD_Exception ex)
        {
          this.DisplayRunTimeMessage(ex);
        }
      }

      // A connected wire means input mode and no wire means menu mode. Index 0 is the only input.
      if (e.ParameterIndex == 0)
      {
        if (e.Parameter.SourceCount == 0)
          this.IsMenuSelect = true;
        else
          this.IsMenuSelect = false;
      }

      // Redraws the component so its custom attributes show the new state.
      this.OnDisplayExpired(true);
    }

    /// <summary>
    /// ComponentGuid Handling
    /// </summary>
    public override Guid ComponentGuid => ReturnCompId();
    /// <summary>
    /// Gets Component GUID.
    /// </summary>
    internal static Guid ReturnCompId() => new Guid("{7A570390-2A42-4F6B-8AF0-2100468FD6E6}");

    #region Custom UI

    public override void CreateAttributes()
    {
      // Swaps in the custom attribute class that draws this component.
      this.m_attributes = new AF_CA_AttributeType(this);
    }

    #endregion

    #region I/O

    /// <summary>
    /// Component Inputs
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGenericParameter(
        "Attribute Type",
        "AT",
        "AntFarm Attribute Type",
        GH_ParamAccess.tree);
      // Optional so that menu mode can solve with nothing connected.
      pManager[0].Optional = true;
    }

    /// <summary>
    /// Component Outputs
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(
        new AF_CD_AttributeTypeParameter(),
        "Attribute Type",
        "AT",
        "AntFarm Attribute Type",
        GH_ParamAccess.tree);
    }

    /// <summary>
    /// with this override we tell grasshopper to clear the component if deleted from scene
    /// </summary>
    public override void RemovedFromDocument(GH_Document document)
    {
      base.RemovedFromDocument(document);

      // Resets the menu choice and the flags when the component leaves the document.
      this.Clear();
    }

    /// <summary>
    /// Solver
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      try
      {
        var iteratorTree = new DataTree<AF_CD_AttributeType>();
        
        if (IsMenuSelect)
        {
          // A Geometric choice is built from the subtype in GeoType. Every other choice is built
          // from AtterType.
          var attributeType = AtterType switch
          {
            APIAttributeType.Geometric => new AF_CD_AttributeType(GeoType),
            _ => new AF_CD_AttributeType(AtterType)
          };

          iteratorTree.Add(attributeType);

          if (!DA.SetDataTree(0, iteratorTree))
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error while writing output.");
        }
        else
        {
          // If the input tree cannot be read, the output falls back to one item built from the
          // current AtterType.
          if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> attrTypes))
          {
            iteratorTree.Add(new AF_CD_AttributeType(AtterType));

            if (!DA.SetDataTree(0, iteratorTree))
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error while writing output.");

            return;
          }

          // Items are converted branch by branch. Strings are parsed without regard to case, so
          // "geometric" becomes Geometric, and invalid ones raise an error. Categories are wrapped
          // as types, attribute types pass through, and any other item type is dropped without a
          // message.
          for (var i = 0; i < attrTypes.PathCount; i++)
          {
            var path = attrTypes.Paths[i];

            List<AF_CD_AttributeType> tempData = new List<AF_CD_AttributeType>();

            foreach (var obj in attrTypes.get_DataList(path))
            {
              if (obj is GH_String str)
              {
                if (Enum.TryParse(str.Value, true, out APIAttributeType result))
                  tempData.Add(new AF_CD_AttributeType(result));
                else
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    $"'{str.Value}' is not a valid AntFarm Attribute Type");
              }
              else if (obj is AF_CD_Category category)
              {
                // A category input makes a Category type carrying that category.
                tempData.Add(new AF_CD_AttributeType(category));
              }
              else if (obj is AF_CD_AttributeType attributeType)
              {
                tempData.Add(attributeType);
              }
            }

            // Each converted list goes under its input path, so the output keeps the input's
            // branch structure.
            iteratorTree.AddRange(tempData, path);
          }

          // With one branch, the first item's type is stored in AtterType so the menu can show it
          // as checked.
          if (attrTypes.PathCount > 1)
            IsSingular = false;
          else
          {
            IsSingular = true;

            this.AtterType = iteratorTree.Branches[0][0].AttributeType;
          }

          DA.SetDataTree(0, iteratorTree);
        }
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

    #endregion

    #region Additional UI

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
    }

    public override bool AppendMenuItems(ToolStripDropDown menu)
    {
      try
      {
        // One menu entry is added per APIAttributeType value, but Data is skipped in both branches
        // below.
        foreach (APIAttributeType type in Enum.GetValues(typeof(APIAttributeType)))
        {
          ToolStripMenuItem tsim;
          // Values are compared by name. The entry that matches the current AtterType is added
          // checked.
          if (Enum.GetName(typeof(APIAttributeType), type) == Enum.GetName(typeof(APIAttributeType), AtterType))
          {
            if (type == APIAttributeType.Data)
              continue;
            else if (type == APIAttributeType.Geometric)
            {
              // The Geometric parent is checked only once a subtype has been chosen. It gets no
              // click handler, so only its subtype items change state.
              if (GeoType != APIGeometricAttributeType.Undefined)
                tsim = GH_DocumentObject.Menu_AppendItem(menu, Enum.GetName(typeof(APIAttributeType), type), null,
                  true, true);
              else
                tsim = GH_DocumentObject.Menu_AppendItem(menu, Enum.GetName(typeof(APIAttributeType), type), null,
                  true);

              // The submenu lists every geometric subtype except Undefined and ticks the one
              // stored in GeoType.
              foreach (APIGeometricAttributeType geoType in Enum.GetValues(typeof(APIGeometricAttributeType)))
              {
                if (geoType == APIGeometricAttributeType.Undefined)
                  continue;

                ToolStripMenuItem itm = new ToolStripMenuItem(geoType.ToString(), null,
                  new EventHandler(this.MenuItemClick));
                tsim.DropDownItems.Add(itm);

                if (geoType == this.GeoType)
                  itm.Checked = true;
              }
            }
            else
              tsim = GH_DocumentObject.Menu_AppendItem(
                menu,
                Enum.GetName(typeof(APIAttributeType), type),
                MenuItemClick,
                true,
                true);
          }
          else
          {
            if (type == APIAttributeType.Data)
              continue;
            else if (type == APIAttributeType.Geometric)
            {
              // For an unselected Geometric entry the subtype list is built the same way, but
              // nothing is ticked.
              tsim = GH_DocumentObject.Menu_AppendItem(menu, Enum.GetName(typeof(APIAttributeType), type), null, true);

              foreach (APIGeometricAttributeType geoType in Enum.GetValues(typeof(APIGeometricAttributeType)))
              {
                if (geoType == APIGeometricAttributeType.Undefined)
                  continue;

                ToolStripMenuItem itm = new ToolStripMenuItem(geoType.ToString(), null,
                  new EventHandler(this.MenuItemClick));
                tsim.DropDownItems.Add(itm);
              }
            }
            else
              tsim = GH_DocumentObject.Menu_AppendItem(
                menu,
                Enum.GetName(typeof(APIAttributeType), type),
                MenuItemClick,
                true,
                false);
          }
        }
      }
      catch (APIException ex)
      {
        this.DisplayRunTimeMessage(ex);
      }
      catch (AF_CD_Exception ex)
      {
        this.DisplayRunTimeMessage(ex);
      }
      catch (Exception ex)
      {
        this.DisplayRunTimeMessage(ex);
      }

      return true;
    }

    private void MenuItemClick(object sender, EventArgs e)
    {
      try
      {
        if (sender is ToolStripMenuItem itm)
        {
          // First unchecks all items in the clicked item's menu, and goes on only when that call
          // returns true.
          if (GH_Utils.SetAllMenuItemsCheck(GH_Utils.GetAllMenuItems(itm.Owner), false))
          {
            itm.Checked = true;

            // The item's text picks the field. A top-level type name sets AtterType and clears
            // GeoType. A subtype name sets that subtype and forces AtterType to Geometric. A text
            // defined in both enums takes the first branch.
            if (Enum.IsDefined(typeof(APIAttributeType), itm.Text))
            {
              GeoType = APIGeometricAttributeType.Undefined;
              AtterType = (APIAttributeType)Enum.Parse(typeof(APIAttributeType), itm.Text);
            }
            else if (Enum.IsDefined(typeof(APIGeometricAttributeType), itm.Text))
            {
              GeoType = (APIGeometricAttributeType)Enum.Parse(typeof(APIGeometricAttributeType), itm.Text);
              AtterType = APIAttributeType.Geometric;
            }

            this.IsMenuSelect = true;

            // temporarily unhook the ParameterChanged to avoid flow control issues
            Params.ParameterChanged -= this.OnParameterChanged;

            var param = this.Params;

            // The sources are copied into a list first because RemoveSource changes the collection
            // being looped over.
            List<IGH_Param> srcs = param.Input[0].Sources.ToList();
            foreach (IGH_Param src in srcs)
            {
              param.Input[0].RemoveSource(src);
            }

            // rebind the ParameterChanged EventHandler
            Params.ParameterChanged += this.OnParameterChanged;
            this.IsMenuSelect = true;

            // Re-solves with the new menu choice, and the output becomes that single type.
            ExpireSolution(true);
          }
        }
      }
      catch (APIException ex)
      {
        this.DisplayRunTimeMessage(ex);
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

    /// <summary>
    /// Resets both enums and leaves input mode on, so the next solve reads the input. When nothing
    /// is connected, that falls back to the zero-value type.
    /// </summary>
    public void Clear()
    {
      this.GeoType = APIGeometricAttributeType.Undefined;
      this.AtterType = (APIAttributeType)0;

      this.IsMenuSelect = false;
      this.IsSingular = true;
    }

    #endregion

    #region Misc

    protected override System.Drawing.Bitmap Icon => AntFarmGH.Properties.Resources.AttributeTypeConstruct;

    /// <summary>
    /// Serialization
    /// </summary>
    public override bool Write(GH_IWriter writer)
    {
      // Each enum is stored as the four bytes from BitConverter of its integer value, which
      // TryReadEnumValue reads back directly.
      writer.SetByteArray("AtterType", BitConverter.GetBytes((int)this.AtterType));

      writer.SetByteArray("GeoType", BitConverter.GetBytes((int)this.GeoType));

      return base.Write(writer);
    }

    /// <summary>
    /// Deserialization
    /// </summary>
    public override bool Read(GH_IReader reader)
    {
      // A missing key or an unreadable buffer leaves the current field value unchanged.
      if (reader.ItemExists("AtterType"))
      {
        byte[] buffer = reader.GetByteArray("AtterType");

        if (TryReadEnumValue(buffer, out int value))
          this.AtterType = (APIAttributeType)value;
      }

      if (reader.ItemExists("GeoType"))
      {
        byte[] buffer = reader.GetByteArray("GeoType");

        if (TryReadEnumValue(buffer, out int value))
          this.GeoType = (APIGeometricAttributeType)value;
      }

      return base.Read(reader);
    }

    /// <summary>
    /// Reads an enum value stored as raw bytes, or as the value in front of the end marker of an older serialized stream
    /// </summary>
    private static bool TryReadEnumValue(byte[] buffer, out int value)
    {
      // Callers get 0 together with false when the buffer fits neither layout.
      value = 0;

      if (buffer == null)
        return false;

      if (buffer.Length == sizeof(int))
      {
        value = BitConverter.ToInt32(buffer, 0);
        return true;
      }

      // For a longer buffer whose last byte is 0x0B, the integer comes from the four bytes just
      // before that byte. For example, a 9-byte buffer is read at bytes 4–7. At least 6 bytes are
      // needed.
      if (buffer.Length > sizeof(int) + 1 && buffer[buffer.Length - 1] == 0x0B)
      {
        value = BitConverter.ToInt32(buffer, buffer.Length - sizeof(int) - 1);
        return true;
      }

      return false;
    }

    #endregion
  }
}
