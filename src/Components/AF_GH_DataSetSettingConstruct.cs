/*
 * Builds AntFarm DataSet settings objects from parallel lists of colour, closed flag, row height
 * and user-string flag, all of them optional. Lists of different lengths are aligned by index, and
 * any slot a list does not reach gets a default. An object-type filter chosen in the context menu
 * is applied to every setting produced. The filter is stored in and restored from the Grasshopper
 * document as a BinaryFormatter payload under the key "ObjType". A binder restricts reading that
 * payload to the ObjectType enum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace AntFarmGH.Components
{
    public class AF_GH_DataSetSettingConstruct : AF_GH_AbstractComponent
    {
        // ATTRIBUTES
        internal ObjectType ObjFilter = ObjectType.None;

        public AF_GH_DataSetSettingConstruct()
          : base("AntFarm - New DataSet Settings", "AFSettingNew",
              "Create new AntFarm DataSet Settings",
              GrasshopperCategories.AntFarm.ToString(),
              "  " + GrasshopperSubCategories.DataSet.ToString())
        {

        }

        // This is the set up of the GUI Component for the Object
        public override void CreateAttributes()
        {
            // Replaces the default component attributes with AF_CA_Settings, which controls how
            // the component is drawn on the canvas.
            m_attributes = new AF_CA_Settings(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // Every input is an optional list, so the component can run with no wires connected at
            // all.
            pManager.AddColourParameter("Colour", "○", "AntFarm DataSet Display Colour", GH_ParamAccess.list);
            pManager.AddBooleanParameter("IsClosed", "Cl", "Is closed in AntFarm DataSet", GH_ParamAccess.list);
            pManager.AddIntegerParameter("RowHeight", "R", "Height of AntFarm DataSet DataRow", GH_ParamAccess.list);
            // This is the only input with a registered default value (false).
            pManager.AddBooleanParameter("Populate UserStrings", "P", "Populate UserStrings based in AntFarm data", GH_ParamAccess.list, false);

            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_DataSetSettingsParameter(), "Setting", "S", "AntFarm DataSet Setting", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // result list
                List<AF_CD_DataSetSettings> result = new List<AF_CD_DataSetSettings>();

                // Initialize variables
                List<GH_Colour> colour = new List<GH_Colour>();
                List<GH_Boolean> isClosed = new List<GH_Boolean>();
                List<GH_Integer> rowHeight = new List<GH_Integer>();
                List<GH_Boolean> hasUserStrings = new List<GH_Boolean>();


                // Return values are ignored because every input is optional; an unconnected input
                // just leaves its list empty.
                DA.GetDataList(0, colour);
                DA.GetDataList(1, isClosed);
                DA.GetDataList(2, rowHeight);
                DA.GetDataList(3, hasUserStrings);

                // determine needed loop count
                int loopCount = Math.Max(colour.Count, Math.Max(isClosed.Count, Math.Max(rowHeight.Count, hasUserStrings.Count)));
                // One setting is built per index up to the length of the longest input. For
                // example, 3 colours and 1 IsClosed value give 3 settings: the first is closed as
                // given, and the other two get false, a row height of 24 and no user strings.
                for (int i = 0; i < loopCount; i++)
                {
                    // Defaults are built fresh on every pass, so each unmatched slot gets its own
                    // random colour.
                    GH_Colour c = GH_Utils.GetRandSystemColor();
                    GH_Boolean ic = new GH_Boolean(false);
                    // 24 is the default row height, used both here and in the empty case below.
                    GH_Integer rH = new GH_Integer(24);
                    GH_Boolean uS = new GH_Boolean(false);

                    if (colour.Count > i)
                    {
                        c = colour[i];
                    }

                    if (isClosed.Count > i)
                    {
                        ic = isClosed[i];
                    }

                    if (rowHeight.Count > i)
                    {
                        rH = rowHeight[i];
                    }

                    if (hasUserStrings.Count > i)
                    {
                        uS = hasUserStrings[i];
                    }

                    // The same menu-selected filter is applied to every setting in the output.
                    result.Add(new AF_CD_DataSetSettings(ObjFilter, c, ic, rH, uS));

                }

                // With all inputs empty the loop does not run, so a single all-default setting is
                // emitted instead of an empty list.
                if (loopCount == 0)
                {
                    result.Add(new AF_CD_DataSetSettings(ObjFilter, GH_Utils.GetRandSystemColor(), new GH_Boolean(false), new GH_Integer(24), new GH_Boolean(false)));
                }

                DA.SetDataList(0, result);
            }
            catch (AF_CD_Exception ex)
            {
                // Only AF_CD_Exception is caught here; any other exception escapes SolveInstance.
                DisplayRunTimeMessage(ex);
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.SettingsConstruct;
            }
        }

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }

        internal static Guid ReturnCompId()
        {
            // Fixed identity of this component in saved definitions.
            return new Guid("F2823786-B072-4B63-9A95-F799EBFB9260");
        }

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            try
            {
                // Default enable/disable Menu entry
                Menu_AppendEnableItem(menu);

                Menu_AppendSeparator(menu);

                // One "Filter" parent entry holds one checkable item per ObjectType value. The
                // item matching ObjFilter is checked.
                var dropDownTypeItem = Menu_AppendItem(menu, "Filter");

                foreach (ObjectType item in Enum.GetValues(typeof(ObjectType)))
                {
                    if (Enum.GetName(typeof(ObjectType), item) == Enum.GetName(typeof(ObjectType), ObjFilter))
                    {
                        dropDownTypeItem.DropDownItems.Add(Menu_AppendItem(menu, "" + Enum.GetName(typeof(ObjectType), item), MenuItemClick, true, true));
                    }
                    else
                    {
                        dropDownTypeItem.DropDownItems.Add(Menu_AppendItem(menu, "" + Enum.GetName(typeof(ObjectType), item), MenuItemClick, true, false));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                DisplayRunTimeMessage(ex);
                return false;
            }

        }

        private void MenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // cast the sender object to a toolstrip menu item
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                // unselect all sibling menu items
                if (GH_Utils.SetAllMenuItemsCheck(GH_Utils.GetAllMenuItems(item.Owner), false))
                {
                    // Only text that parses as an ObjectType changes the filter. Other clicks
                    // still clear the sibling checks and expire the solution.
                    if (Enum.IsDefined(typeof(ObjectType), item.Text))
                    {
                        item.Checked = true;
                        ObjFilter = (ObjectType)Enum.Parse(typeof(ObjectType), item.Text);
                    }

                    // expire solution
                    ExpireSolution(true);
                }
            }
            catch (Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Writes ObjFilter as a BinaryFormatter byte array under the key "ObjType", then lets the
        /// base class write the rest. Read expects this key and format.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // initialzie binary formatter
            var formatter = new BinaryFormatter();

            // create a memory stream
            var stream = new MemoryStream();

            // serialize to stream
            formatter.Serialize(stream, ObjFilter);

            // get byte array
            var buffer = stream.ToArray();

            // serialize to the writer
            writer.SetByteArray("ObjType", buffer);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {

            // A document without the key leaves ObjFilter at its current value.
            if (reader.ItemExists("ObjType"))
            {
                // create memory stream
                var stream = new MemoryStream();

                // initialzie binary formatter, restricted to the object type enum
                var formatter = new BinaryFormatter();
                // The binder is set before deserializing so that type resolution goes through
                // ObjectTypeBinder.
                formatter.Binder = new ObjectTypeBinder();

                var buffer = reader.GetByteArray("ObjType");

                // write to stream
                stream.Write(buffer, 0, buffer.Length);

                // set position to start
                stream.Seek(0, SeekOrigin.Begin);

                // The cast assumes the payload holds an ObjectType. If the binder rejects a type,
                // its SerializationException escapes Read.
                ObjFilter = (ObjectType)formatter.Deserialize(stream);
            }


            return base.Read(reader);
        }

        // only allows the object type enum to be read from stored data
        private sealed class ObjectTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves only the full name of ObjectType and throws for any other type name. The
            /// assembly name is not checked.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ObjectType).FullName)
                {
                    return typeof(ObjectType);
                }

                throw new SerializationException("Unexpected type in stored object filter.");
            }
        }
    }
}
