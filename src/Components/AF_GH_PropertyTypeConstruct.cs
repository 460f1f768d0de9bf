/*
 * Grasshopper component that turns names or existing property types into AntFarm property types,
 * copying those the API already knows and creating the rest, then applies a base type to each and
 * outputs them in the input's tree layout. The base type comes from one of two modes held in
 * IsMenuSelect. In menu mode a single PropertyBaseType, chosen from the right-click menu and
 * stored by Write and Read, applies to every item. Once the Base Type input is wired, base types
 * come from that input and are matched to names branch by branch. OnParameterChanged switches
 * modes when wires change, MenuItemClick switches back by dropping those wires, and baking commits
 * the property types through the shared context.
 */
using AntFarm.API;
using AntFarm.API.Events;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using AntFarmGH.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Component to construct or edit a Property Type
    /// </summary>
    public class AF_GH_PropertyTypeConstruct : AF_GH_AbstractComponentPropertyType
    {
        #region Members

        /// <summary>
        /// Base type applied to every item in menu mode; starts as String, is replaced by
        /// MenuItemClick, and is stored as a serialized byte array by Write and restored by Read.
        /// </summary>
        internal AF_CD_PropertyBaseType PropertyBaseType = new AF_CD_PropertyBaseType(AntFarm.API.Types.APIPropertyBaseType.String);
        /// <summary>
        /// Selects the SolveInstance branch: true applies PropertyBaseType to all items, false
        /// reads base types from the second input; OnParameterChanged sets it from the wire count
        /// and MenuItemClick forces it back to true.
        /// </summary>
        internal bool IsMenuSelect = true;
        internal bool IsSingular = true;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Creates the component
        /// </summary>
        public AF_GH_PropertyTypeConstruct() : base(
            "AntFarm - New Property Type",
            "AFPTNew",
            "Create a new Property Type in AntFarm",
            GrasshopperCategories.AntFarm.ToString(),
            " " + GrasshopperSubCategories.Attribute.ToString())
        {
            ShouldBake = true;

            // Wiring changes on the inputs drive the switch between menu mode and wired base
            // types.
            Params.ParameterChanged += OnParameterChanged;

            // Listen to API data change event
            AntFarmAPI.DataEventHandler -= OnAPIDataEvent;
            // Recipient state changes reported by the API re-run the solution through
            // OnAPIDataEvent.
            AntFarmAPI.DataEventHandler += OnAPIDataEvent;
        }

        /// <summary>
        /// Event Handler for API Data Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAPIDataEvent(object sender, APIEventArgs e)
        {
            // Only recipient activation, deactivation and closing cause a recompute; every other
            // API event type is ignored here.
            if (e.EventType == APIEventType.AF_RecipientActive
                || e.EventType == APIEventType.AF_RecipientInactive
                || e.EventType == APIEventType.AF_RecipientClose)
            {
                // Passing true asks Grasshopper for a new solution, so the outputs refresh without
                // any user action.
                ExpireSolution(true);
            }
        }

        /// <summary>
        /// Method to ensure Selection when no Input is made
        /// </summary>
        public void OnParameterChanged(object sender, GH_ParamServerEventArgs e)
        {
            if (e.ParameterSide == GH_ParameterSide.Input)
            {
                // Index 1 is the Base Type input: with zero sources the menu choice applies, and
                // with one or more the base types are read per item from the wire.
                if (e.ParameterIndex == 1)
                {
                    if (e.Parameter.SourceCount == 0)
                    {
                        IsMenuSelect = true;
                    }
                    else
                    {
                        IsMenuSelect = false;
                    }
                }
                // Redraws the component after any input-side change, even one on the first input,
                // so the display follows the current state.
                OnDisplayExpired(true);
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                // ReturnCompId is static and returns the same value, so the id can be read without
                // a component instance.
                return ReturnCompId();
            }
        }

        internal static Guid ReturnCompId()
        {
            return new Guid("E32021A5-288E-48AB-B548-4F3ECCB1FF03");
        }

        #endregion Properties

        #region Scripting Methods

        /// <summary>
        /// This Method Creates and Sets a Custom Attribute
        /// </summary>
        public override void CreateAttributes()
        {
            // Replaces Grasshopper's default attributes with AF_CA_PropertyType, which receives
            // this component.
            m_attributes = new AF_CA_PropertyType(this);
        }

        /// <summary>
        /// Register Inputs
        /// </summary>
        /// <param name="pManager"> Input Parameter Manager</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access keeps branch paths so the output can reuse them; items may be plain
            // strings or existing AF_CD_PropertyType values.
            pManager.AddGenericParameter("Property Type", "PT", "AntFarm Property Type or DataSetName", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Base Type", "BT", "AntFarm Property Base Type", GH_ParamAccess.tree);
            // Optional so the component still solves with Base Type unwired, which is the menu
            // mode.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Register Outputs
        /// </summary>
        /// <param name="pManager"> Output Parameter Manager</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output tree carries CurrentUsedPropertyTypes, whose branches take the same paths
            // as the Property Type input.
            pManager.AddParameter(new AF_CD_PropertyTypeParameter(), "Property Type", "PT", "AntFarm Property Type", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Method to solve the Instance in a managable way
        /// </summary>
        /// <param name="DA">Data Access Object</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                if (IsMenuSelect)
                {
                    // If the name tree cannot be read, the loop is skipped but the output is still
                    // set from CurrentUsedPropertyTypes below.
                    if (DA.GetDataTree(0, out GH_Structure<IGH_Goo> nameTree))
                    {
                        // Check Structure Validity
                        GH_Utils.CheckUniqueNameByBranch(nameTree, "Property Type");

                        for (int i = 0; i < nameTree.PathCount; i++)
                        {
                            GH_Path path = nameTree.get_Path(i);
                            List<IGH_Goo> names = nameTree.get_DataList(path);
                            List<AF_CD_PropertyType> list = new List<AF_CD_PropertyType>();

                            foreach (IGH_Goo goo in names)
                            {
                                AF_CD_PropertyType propertyType;
                                if (goo is GH_String nameString)
                                {
                                    // The list of known names is fetched from the API once per
                                    // item; a known name is copied, and an unknown one becomes a
                                    // new property type with the menu base type.
                                    if (AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), true).Contains(nameString.Value))
                                    {
                                        propertyType = AF_GH_Context.PropertyTypeCopy(nameString.Value, this);
                                    }
                                    else
                                    {
                                        propertyType = AF_GH_Context.PropertyTypeCreate(nameString.Value, PropertyBaseType, this);
                                    }
                                }
                                else if (goo is AF_CD_PropertyType type)
                                {
                                    // An existing property type input is always copied by its API
                                    // name, never created anew.
                                    propertyType = AF_GH_Context.PropertyTypeCopy(type.APIPropertyType.Name, this);
                                }
                                else
                                {
                                    // Any other goo, such as a number, aborts the whole solve; the
                                    // catch below turns it into a runtime message and the output
                                    // is not set.
                                    throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for 'Property Type' is of wrong type.");
                                }

                                // Update Property
                                propertyType.Update(PropertyBaseType);

                                // The item is added after Update, so copies of existing types also
                                // carry the menu base type.
                                list.Add(propertyType);
                            }

                            // Each branch is appended under its original path, keeping the input's
                            // tree shape.
                            CurrentUsedPropertyTypes.AppendRange(list, path);
                        }
                    }
                }
                else
                {
                    // In wired mode, without names there is nothing to pair base types with, so
                    // the solve ends without setting the output.
                    if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> nameTree))
                    {
                        return;
                    }
                    // The read result is not checked; the matching below decides whether the base
                    // type tree fits the names.
                    DA.GetDataTree(1, out GH_Structure<IGH_Goo> baseTypeTree);

                    // Check Structure Validity
                    GH_Utils.CheckUniqueNameByBranch(nameTree, "Property Type");

                    for (int i = 0; i < nameTree.PathCount; i++)
                    {
                        GH_Path path = nameTree.get_Path(i);
                        List<IGH_Goo> names = nameTree.get_DataList(path);
                        List<AF_CD_PropertyType> list = new List<AF_CD_PropertyType>();
                        List<IGH_Goo> baseTypes = new List<IGH_Goo>();

                        // Base types are broadcast to fit the names, for example names branch
                        // {0;1} with three items and a base type tree lacking {0;1} but holding
                        // exactly one item in total gets that item three times; with any other
                        // total the call throws.
                        if (!baseTypeTree.PathExists(path))
                        {
                            if (baseTypeTree.DataCount == 1)
                            {
                                for (int k = 0; k < names.Count; k++)
                                {
                                    // true makes get_FirstItem skip null entries when picking the
                                    // item to repeat.
                                    baseTypes.Add(baseTypeTree.get_FirstItem(true));
                                }
                            }
                            else
                            {
                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input not matching.");
                            }
                        }
                        else
                        {
                            baseTypes = baseTypeTree.get_DataList(path);
                            // For a matching path, counts must agree or the branch must hold one
                            // base type: names [A,B,C] with [Int] become [Int,Int,Int], while
                            // [Int,Text] throws.
                            if (baseTypes.Count != names.Count)
                            {
                                if (baseTypes.Count == 1)
                                {
                                    IGH_Goo branchBaseType = baseTypes[0];
                                    baseTypes = new List<IGH_Goo>();
                                    for (int k = 0; k < names.Count; k++)
                                    {
                                        baseTypes.Add(branchBaseType);
                                    }
                                }
                                else
                                {
                                    throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input not matching.");
                                }
                            }
                        }

                        for (int j = 0; j < names.Count; j++)
                        {
                            AF_CD_PropertyType propertyType;
                            AF_CD_PropertyBaseType baseType;
                            // Each name is paired with baseTypes[j] at the same index, which the
                            // matching above guarantees exists.
                            switch (names[j])
                            {
                                case GH_String nameString:

                                    // A known name is copied, and the wired base type is applied
                                    // afterwards through Update.
                                    if (AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), true).Contains(nameString.Value))
                                    {
                                        switch (baseTypes[j])
                                        {
                                            case GH_String baseTypeString:

                                                // Text is parsed to the base type enum ignoring
                                                // case, so "string" and "String" both match; text
                                                // that does not parse throws.
                                                if (Enum.TryParse(baseTypeString.Value, true, out AntFarm.API.Types.APIPropertyBaseType propertyBaseType))
                                                {
                                                    baseType = new AF_CD_PropertyBaseType(propertyBaseType);
                                                    propertyType = AF_GH_Context.PropertyTypeCopy(nameString.Value, this);
                                                }
                                                else
                                                {
                                                    throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type could not be parsed.");
                                                }

                                                break;

                                            case AF_CD_PropertyBaseType inputBaseType:

                                                baseType = inputBaseType;
                                                propertyType = AF_GH_Context.PropertyTypeCopy(nameString.Value, this);

                                                break;

                                            default:

                                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type of wrong type.");
                                        }
                                    }
                                    else
                                    {
                                        // An unknown name creates a new property type directly
                                        // with the parsed or supplied base type.
                                        switch (baseTypes[j])
                                        {
                                            case GH_String baseTypeString:

                                                if (Enum.TryParse(baseTypeString.Value, true, out AntFarm.API.Types.APIPropertyBaseType propertyBaseType))
                                                {
                                                    baseType = new AF_CD_PropertyBaseType(propertyBaseType);
                                                    propertyType = AF_GH_Context.PropertyTypeCreate(nameString.Value, new AF_CD_PropertyBaseType(propertyBaseType), this);
                                                }
                                                else
                                                {
                                                    throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type could not be parsed.");
                                                }

                                                break;

                                            case AF_CD_PropertyBaseType inputBaseType:

                                                baseType = inputBaseType;
                                                propertyType = AF_GH_Context.PropertyTypeCreate(nameString.Value, baseType, this);

                                                break;

                                            default:

                                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type of wrong type.");
                                        }
                                    }

                                    break;

                                case AF_CD_PropertyType inputType:

                                    // An existing property type input is copied by its API name
                                    // whichever base type accompanies it; the base type is applied
                                    // by Update below.
                                    switch (baseTypes[j])
                                    {
                                        case GH_String baseTypeString:

                                            if (Enum.TryParse(baseTypeString.Value, true, out AntFarm.API.Types.APIPropertyBaseType propertyBaseType))
                                            {
                                                baseType = new AF_CD_PropertyBaseType(propertyBaseType);
                                                propertyType = AF_GH_Context.PropertyTypeCopy(inputType.APIPropertyType.Name, this);
                                            }
                                            else
                                            {
                                                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type could not be parsed.");
                                            }

                                            break;

                                        case AF_CD_PropertyBaseType inputBaseType:

                                            baseType = inputBaseType;
                                            propertyType = AF_GH_Context.PropertyTypeCopy(inputType.APIPropertyType.Name, this);

                                            break;

                                        default:

                                            throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input for Base Type of wrong type.");
                                    }

                                    break;

                                default:

                                    throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Input of wrong type.");
                            }

                            // Update Property
                            propertyType.Update(baseType);

                            list.Add(propertyType);
                        }

                        // Appending under the input path keeps outputs aligned with the name tree
                        // branch for branch.
                        CurrentUsedPropertyTypes.AppendRange(list, path);
                    }
                }

                // Set Stucture
                DA.SetDataTree(0, CurrentUsedPropertyTypes);
            }
            catch (AF_CD_Exception ex)
            {
                // Both handlers show the exception as a runtime message instead of letting it
                // escape, and skip setting the output.
                DisplayRunTimeMessage(ex);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

        /// <summary>
        /// Method to append right-click menu
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            // Base type entries are added only when the base menu was built; the method returns
            // true in both cases.
            if (base.AppendMenuItems(menu))
            {
                Menu_AppendSeparator(menu);
                // One checkable item per enum value, labelled with its name; the value equal to
                // PropertyBaseType.BaseType is added checked so the menu shows the active choice.
                foreach (AntFarm.API.Types.APIPropertyBaseType propertyBaseType in Enum.GetValues(typeof(AntFarm.API.Types.APIPropertyBaseType)))
                {
                    ToolStripMenuItem menuItem;
                    if (Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType) == Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), PropertyBaseType.BaseType))
                    {
                        menuItem = Menu_AppendItem(menu, Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType), MenuItemClick, true, true);
                    }
                    else
                    {
                        menuItem = Menu_AppendItem(menu, Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType), MenuItemClick, true);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds one checkable item per base type enum value, reporting any exception as a runtime
        /// message.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            try
            {
                foreach (AntFarm.API.Types.APIPropertyBaseType propertyBaseType in Enum.GetValues(typeof(AntFarm.API.Types.APIPropertyBaseType)))
                {
                    ToolStripMenuItem menuItem;
                    if (Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType) == Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), PropertyBaseType))
                    {
                        menuItem = Menu_AppendItem(menu, Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType), MenuItemClick, true, true);
                    }
                    else
                    {
                        menuItem = Menu_AppendItem(menu, Enum.GetName(typeof(AntFarm.API.Types.APIPropertyBaseType), propertyBaseType), MenuItemClick, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        /// <summary>
        /// EventHandler for ContextMenu
        /// </summary>
        /// <param name="sender"> Sender Object </param>
        /// <param name="e"> Event args </param>
        private void MenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Every item in the owning menu is unchecked first, and only if that succeeds is
                // the clicked item checked and the choice applied.
                if (sender is ToolStripMenuItem menuItem)
                {
                    // Uncheck all Menu Items and Check the selected one
                    if (GH_Utils.SetAllMenuItemsCheck(GH_Utils.GetAllMenuItems(menuItem.Owner), false))
                    {
                        menuItem.Checked = true;
                        // IsDefined compares the text case-sensitively, so only exact enum names
                        // reach the parse; any other text leaves PropertyBaseType unchanged, and a
                        // failed parse falls back to String.
                        if (Enum.IsDefined(typeof(AntFarm.API.Types.APIPropertyBaseType), menuItem.Text))
                        {
                            if (Enum.TryParse(menuItem.Text, true, out AntFarm.API.Types.APIPropertyBaseType newBaseType))
                            {
                                PropertyBaseType = new AF_CD_PropertyBaseType(newBaseType);
                            }
                            else
                            {
                                PropertyBaseType = new AF_CD_PropertyBaseType(AntFarm.API.Types.APIPropertyBaseType.String);
                            }
                        }

                        // Choosing from the menu always returns the component to menu mode.
                        IsMenuSelect = true;

                        // The handler is detached while wires are removed so the removals below
                        // don't reach OnParameterChanged; IsMenuSelect has already been set.
                        Params.ParameterChanged -= OnParameterChanged;

                        GH_ComponentParamServer server = Params;
                        // Sources are copied to a list first because RemoveSource changes the
                        // collection being iterated.
                        List<IGH_Param> sourcesParam = server.Input[1].Sources.ToList();

                        foreach (IGH_Param param in sourcesParam)
                        {
                            server.Input[1].RemoveSource(param);
                        }

                        Params.ParameterChanged += OnParameterChanged;

                        // Update the Solution
                        ExpireSolution(true);

                        // Update UI from Component
                        for (int i = 0; i < CurrentUsedPropertyTypes.PathCount; i++)
                        {
                            // After the solution is expired, each current property type refreshes
                            // its display through SelectionUpdateUI.
                            GH_Path path = CurrentUsedPropertyTypes.get_Path(i);
                            foreach (AF_CD_PropertyType propertyType in CurrentUsedPropertyTypes.get_DataList(path))
                            {
                                propertyType.SelectionUpdateUI();
                            }
                        }
                    }
                }
            }
            catch (AntFarm.API.APIException ex)
            {
                // API, AntFarm and any other exceptions from the click are all reported as runtime
                // messages rather than propagated to the menu.
                DisplayRunTimeMessage(ex);
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

        /// <summary>
        /// Gets the Icon for the Component
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PropertyTypeConstruct;
            }
        }

        /// <summary>
        /// Gets the Exposure of the Component
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        #endregion Scripting Methods

        #region Context Save and Load

        /// <summary>
        /// Method to write component context file
        /// </summary>
        /// <param name="writer">Writer object.</param>
        /// <returns>True on success; otherwise false.</returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The menu base type is stored as a binary-serialized AF_CD_PropertyBaseType under the
            // key "PropertyBaseType", which Read looks up under the same key.
            BinaryFormatter formatter = new();
            System.IO.MemoryStream ms = new();

            formatter.Serialize(ms, PropertyBaseType);
            byte[] serialisedData = ms.ToArray();
            writer.SetByteArray("PropertyBaseType", serialisedData);

            // The base class writes the rest of the component state after the custom field.
            return base.Write(writer);
        }

        /// <summary>
        /// Method to read component context file
        /// </summary>
        /// <param name="reader">Reader object.</param>
        /// <returns>True on success; otherwise false.</returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Files without the key keep the current base type, which is String for a new
            // instance.
            if (reader.ItemExists("PropertyBaseType"))
            {
                System.IO.MemoryStream ms = new();
                // The binder rejects any type but the base type, so stored bytes cannot
                // instantiate other classes.
                BinaryFormatter formatter = new() { Binder = new PropertyBaseTypeBinder() };
                byte[] data = reader.GetByteArray("PropertyBaseType");
                ms.Write(data, 0, data.Length);
                // The stream is rewound because writing left its position at the end, where
                // Deserialize would find no data.
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                PropertyBaseType = (AF_CD_PropertyBaseType)formatter.Deserialize(ms);
            }

            return base.Read(reader);
        }

        // only allows the property base type and its enum to be read from stored data
        private sealed class PropertyBaseTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Matching uses the full type name only and ignores assemblyName; any other type
            /// throws SerializationException, which makes Deserialize in Read fail.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(AF_CD_PropertyBaseType).FullName)
                {
                    return typeof(AF_CD_PropertyBaseType);
                }
                if (typeName == typeof(AntFarm.API.Types.APIPropertyBaseType).FullName)
                {
                    return typeof(AntFarm.API.Types.APIPropertyBaseType);
                }

                throw new SerializationException("Unexpected type in stored property base type.");
            }
        }

        #endregion Context Save and Load

        #region Rhino Bake

        /// <summary>
        /// Method to bake component into Rhino
        /// </summary>
        /// <param name="doc">Rhino Document.</param>
        /// <param name="att">Object Attributes.</param>
        /// <param name="obj_ids">List of Id's to return if baked successful.</param>
        public override void BakeGeometry(Rhino.RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            try
            {
                // Committing happens only when the base class reports that the component can bake,
                // and only AF_CD_Exception is caught here.
                if (CanBake)
                {
                    AF_GH_Context.PropertyTypeCommit(this);
                }
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion Rhino Bake
    }
}
