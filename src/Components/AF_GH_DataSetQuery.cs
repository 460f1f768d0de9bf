/*
 * Runs SQL statements typed into the component against the AntFarm SQLite database and returns
 * each result row as a separate tree branch. SolveInstance gets a key from Constants, sends each
 * non-empty statement to AntFarmAPI.QueryExecute, and files row t of statement i under path {i;t}.
 * The context menu keeps two pieces of state, an attribute type and a geometric sub-type.
 * AppendMenuItems reads them to decide which entries are checked, and MenuItemClick writes them
 * and then expires the solution so the component recomputes.
 */
using System;
using System.Collections.Generic;
using AntFarm.API;
using AntFarm.API.Types;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components
{
    public class AF_GH_DataSetQuery : AF_GH_AbstractComponent
    {
        /// <summary>
        /// Attribute type picked in the context menu. It starts as None, MenuItemClick sets it, and
        /// AppendMenuItems compares against it to check the matching entry.
        /// </summary>
        APIAttributeType atterType = APIAttributeType.None;
        /// <summary>
        /// Geometric sub-type picked in the menu. It is reset to Undefined whenever a top-level
        /// attribute entry is clicked, so it only holds a real value after a Geometric submenu
        /// click.
        /// </summary>
        APIGeometricAttributeType geoAtterType;

        public AF_GH_DataSetQuery()
          : base("AntFarm - SQL Query", "AFQuery",
              "Query AntFarm SQLite DataBase with any SQL statement",
              GrasshopperCategories.AntFarm.ToString(),
              "  " + GrasshopperSubCategories.DataSet.ToString())
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // List access lets several statements run in one solve, and each statement gets its
            // own first path index in the output.
            pManager.AddTextParameter("Query", "Q", "SQLite Query", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is a tree because each result row becomes its own branch.
            pManager.AddGenericParameter("Result", "R", "Query result", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            try
            {
                // Initialize variables
                List<string> query = new List<string>();

                // Check for error.
                if (!DA.GetDataList(0, query)) return;

                // Columns of a row stay together in one branch, with values in the row's column
                // order.
                Grasshopper.DataTree<object> res = new Grasshopper.DataTree<object>();

                // get Key
                Guid key = Constants.GetKey();

                for (int i = 0; i < query.Count; i++)
                {
                    // An empty entry yields no branches, but its index i is still used up, so
                    // later statements keep their positions. For example, the inputs "", "SELECT
                    // ..." produce branches {1;t} only.
                    if (query[i] != string.Empty)
                    {
                        // Call API 
                        var data = AntFarmAPI.QueryExecute(key, query[i]);


                        // Row t of statement i goes to path {i;t}. For example, the third row of
                        // the second statement lands in {1;2}, and a statement that returns no
                        // rows adds no branch.
                        for (int t = 0; t < data.Rows.Count; t++)
                        {
                            res.AddRange(data.Rows[t].ItemArray, new GH_Path(i, t));
                        }
                    }
                }

                // A failed write only raises an error message; it does not throw.
                if (!DA.SetDataTree(0, res))
                {
                    // Runtime Message.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error while writing output.");
                }



            }
            catch (APIException ex)
            {
                // Only APIException is caught here, so any other exception from the query or the
                // tree building escapes SolveInstance.
                DisplayRunTimeMessage(ex);
            }



        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.DataSetQuery;
            }
        }

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }

        internal static Guid ReturnCompId()
        {
            // This fixed GUID identifies the component in saved Grasshopper definitions, so
            // changing it breaks existing files.
            return new Guid("F15A1FBF-5F91-472F-B28F-4BDC18A0487E");
        }

        public override bool AppendMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            try
            {
                // Adds one checkable top-level entry per APIAttributeType value. An entry is
                // checked when its name equals the stored atterType.
                foreach (APIAttributeType item in Enum.GetValues(typeof(APIAttributeType)))
                {
                    System.Windows.Forms.ToolStripMenuItem attr;
                    if (Enum.GetName(typeof(APIAttributeType), item) == Enum.GetName(typeof(APIAttributeType), atterType))
                    {
                        attr = Menu_AppendItem(menu, "" + Enum.GetName(typeof(APIAttributeType), item), MenuItemClick, true, true);
                    }
                    else
                    {
                        attr = Menu_AppendItem(menu, "" + Enum.GetName(typeof(APIAttributeType), item), MenuItemClick, true, false);
                    }


                    switch (item)
                    {
                        // Geometric gets a submenu with every geometric sub-type except Undefined.
                        // The entry matching geoAtterType is checked, and all entries share the
                        // same click handler.
                        case APIAttributeType.Geometric:
                            foreach (APIGeometricAttributeType itemGeometric in Enum.GetValues(typeof(APIGeometricAttributeType)))
                            {
                                if (itemGeometric != APIGeometricAttributeType.Undefined)
                                {
                                    var attrG = new System.Windows.Forms.ToolStripMenuItem(Enum.GetName(typeof(APIGeometricAttributeType), itemGeometric), null, new EventHandler(MenuItemClick));

                                    if (Enum.GetName(typeof(APIGeometricAttributeType), itemGeometric) == Enum.GetName(typeof(APIGeometricAttributeType), geoAtterType))
                                    {
                                        attrG.Checked = true;
                                    }
                                    else
                                    {
                                        attrG.Checked = false;
                                    }

                                    attr.DropDownItems.Add(attrG);
                                }
                            }

                            break;
                        // Referenced and every other attribute type get no submenu.
                        case APIAttributeType.Referenced:
                            
                            
                            break;
                        default:
                            break;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // A failure while building the menu is shown as a runtime message, and returning
                // false reports that items were not appended.
                DisplayRunTimeMessage(ex);
                return false;
            }

        }

        /// <summary>
        /// Both top-level and submenu clicks arrive here. The clicked item's text is parsed back
        /// into an enum value, so the menu texts must stay equal to the enum names.
        /// </summary>
        private void MenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // cast the sender object to a toolstrip menu item
                System.Windows.Forms.ToolStripMenuItem item = sender as System.Windows.Forms.ToolStripMenuItem;
                // unselect all sibling menu items
                if (GH_Utils.SetAllMenuItemsCheck(GH_Utils.GetAllMenuItems(item.Owner), false))
                {
                    // The clicked item is checked only after its siblings were unchecked
                    // successfully.
                    item.Checked = true;

                    // The attribute enum is tried first, so a name defined in both enums is read
                    // as an attribute type. Every attribute branch sets atterType and resets
                    // geoAtterType to Undefined.
                    if (Enum.IsDefined(typeof(APIAttributeType), item.Text))
                    {
                        APIAttributeType atter = (APIAttributeType)Enum.Parse(typeof(APIAttributeType), item.Text);
                        switch (atter)
                        {
                            case APIAttributeType.Geometric:
                                atterType = atter;
                                geoAtterType = APIGeometricAttributeType.Undefined;
                                break;
                            case APIAttributeType.Referenced:
                                atterType = atter;
                                geoAtterType = APIGeometricAttributeType.Undefined;
                                break;

                            default:

                                atterType = atter;
                                geoAtterType = APIGeometricAttributeType.Undefined;
                                break;
                        }
                        
                    }
                    else if (Enum.IsDefined(typeof(APIGeometricAttributeType), item.Text))
                    {
                        // A geometric sub-type can only be chosen under the Geometric entry, so
                        // picking one also forces atterType to Geometric.
                        APIGeometricAttributeType atterG = (APIGeometricAttributeType)Enum.Parse(typeof(APIGeometricAttributeType), item.Text);

                        atterType = APIAttributeType.Geometric;
                        geoAtterType = atterG;
                    }


                    // expire solution
                    ExpireSolution(true);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the handler is reported as a runtime message rather than thrown.
                DisplayRunTimeMessage(ex);
            }
        }

        /// <summary>
        /// Shown in the primary section of the DataSet subcategory.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
    }
}
