// Plain stand-in for Grasshopper (namespace Grasshopper.Kernel): document objects, parameters,
// components, the document that solves them, data access and the loading, bake and preview types,
// written from what AntFarmGH calls plus what a host needs to drive it.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_ParameterSide { Input, Output }
    public enum GH_GetterResult { success, cancel, accept }
    public enum GH_LoadingInstruction { Proceed, Abort }
    public enum GH_LibraryLicense { unset, opensource, free, commercial }

    [Flags]
    public enum GH_Conversion { Primary = 1, Secondary = 2, Both = Primary | Secondary }

    [Flags]
    public enum GH_Exposure
    {
        primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64, septenary = 128, obscure = 65536,
    }

    public class GH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subcategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => string.Empty;
        public virtual Bitmap Icon => null;
        public virtual string Description => string.Empty;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;
        public virtual string Version => string.Empty;
        public virtual string AssemblyVersion => string.Empty;
        public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
        public virtual GH_LibraryLicense AssemblyLicense => GH_LibraryLicense.unset;
    }

    public abstract class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public class GH_SolutionExpiredEventArgs : EventArgs
    {
        public GH_SolutionExpiredEventArgs(bool recompute) { Recompute = recompute; }
        public bool Recompute { get; }
    }

    public interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid ComponentGuid { get; }
        Guid InstanceGuid { get; }
        GH_Exposure Exposure { get; }
        IGH_Attributes Attributes { get; }
        event GH_DocumentObject.SolutionExpiredEventHandler SolutionExpired;
        void ExpireSolution(bool recompute);
        void CreateAttributes();
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface IGH_Param : IGH_DocumentObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        IGH_Structure VolatileData { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        DisplayMaterial ShadeMaterial { get; }
        DisplayMaterial ShadeMaterial_Selected { get; }
    }

    // Host side: preview arguments for a display pipeline.
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display) { Display = display; }
        public DisplayPipeline Display { get; }
        public Color WireColour { get; set; } = Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected { get; set; } = Color.FromArgb(30, 210, 10);
        public DisplayMaterial ShadeMaterial { get; set; } = new DisplayMaterial(Color.FromArgb(150, 0, 0));
        public DisplayMaterial ShadeMaterial_Selected { get; set; } = new DisplayMaterial(Color.FromArgb(30, 210, 10));
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        public delegate void SolutionExpiredEventHandler(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e);

        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }

        protected GH_DocumentObject(GH_InstanceDescription tag)
            : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory) { }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public abstract Guid ComponentGuid { get; }
        public Guid InstanceGuid { get; } = Guid.NewGuid();
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;

        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
        }

        public abstract void CreateAttributes();

        internal GH_Document Document { get; set; }

        public event SolutionExpiredEventHandler SolutionExpired;
        protected void OnSolutionExpired(bool recompute) => SolutionExpired?.Invoke(this, new GH_SolutionExpiredEventArgs(recompute));

        public abstract void ExpireSolution(bool recompute);

        // The stand-in canvas draws nothing, so there is nothing to redraw.
        public virtual void OnDisplayExpired(bool redraw) { }

        public virtual void RemovedFromDocument(GH_Document document) { }

        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalMenuItems(menu);
            return true;
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        /// <summary>
        /// Writes and reads nothing and always reports success. The library's versions store and
        /// restore the object's identity fields, such as its names and instance id. Here a read
        /// never restores an InstanceGuid, so every object keeps the new Guid it was given on
        /// construction.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, enabled, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }
    }

    // Shared by components and parameters: runtime messages, enabled state and expiry.
    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly List<(GH_RuntimeMessageLevel level, string text)> messages = new();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        protected GH_ActiveObject(GH_InstanceDescription tag) : base(tag) { }

        public bool Locked { get; set; }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!messages.Contains((level, text))) messages.Add((level, text));
        }

        // Host side: the texts of the messages of one level, in the order they were added.
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.Where(m => m.level == level).Select(m => m.text).ToList();

        internal void ClearRuntimeMessages() => messages.Clear();

        internal bool Expired { get; set; } = true;
        internal virtual GH_ActiveObject TopLevel => this;
        internal abstract IEnumerable<GH_ActiveObject> Upstream();
        internal abstract IEnumerable<GH_ActiveObject> Downstream();
        internal abstract void ClearData();
        internal abstract void Solve();

        // Clears the messages and data of this object and everything downstream and raises their
        // SolutionExpired; with recompute the document solves (again after a running solution).
        public override void ExpireSolution(bool recompute)
        {
            if (TopLevel != this)
            {
                TopLevel.ExpireSolution(recompute);
                return;
            }
            ExpireDownstream(this, recompute, new HashSet<GH_ActiveObject> { this });
            if (recompute) Document?.NewSolution(false);
        }

        private static void ExpireDownstream(GH_ActiveObject obj, bool recompute, HashSet<GH_ActiveObject> visited)
        {
            obj.ExpireCore(recompute);
            foreach (var next in obj.Downstream())
                if (!next.Expired && visited.Add(next)) ExpireDownstream(next, false, visited);
        }

        internal void ExpireCore(bool recompute)
        {
            Expired = true;
            ClearRuntimeMessages();
            ClearData();
            OnSolutionExpired(recompute);
        }
    }

    // What the solver needs from a parameter whatever its goo type.
    internal interface IGH_ParamInternal
    {
        GH_Component Owner { get; set; }
        GH_ParameterSide Side { get; set; }
        List<IGH_Param> RecipientList { get; }
        List<IGH_Param> SourceList { get; }
        void Collect(GH_ActiveObject reportTo);
        void ClearData();
        void AddOutput(GH_Path path, IEnumerable items, GH_ActiveObject reportTo);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamInternal where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> sources = new();
        private readonly List<IGH_Param> recipients = new();

        protected GH_Param(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { CreateAttributes(); }

        protected GH_Param(GH_InstanceDescription tag) : base(tag) { CreateAttributes(); }

        public GH_ParamAccess Access { get; set; } = GH_ParamAccess.item;
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources => sources.AsReadOnly();
        public IList<IGH_Param> Recipients => recipients.AsReadOnly();
        public int SourceCount => sources.Count;
        public IGH_Structure VolatileData => m_data;

        protected virtual T InstantiateT() => GH_Convert.Instantiate<T>();

        public override void CreateAttributes() => m_attributes = new GH_FloatingParamAttributes(this);

        // A new wire: the owner's ParameterChanged is raised and the solution expires.
        public void AddSource(IGH_Param source)
        {
            if (source == null || source == this || sources.Contains(source)) return;
            sources.Add(source);
            (source as IGH_ParamInternal)?.RecipientList.Add(this);
            WiresChanged();
        }

        public void RemoveSource(IGH_Param source)
        {
            if (!sources.Remove(source)) return;
            (source as IGH_ParamInternal)?.RecipientList.Remove(this);
            WiresChanged();
        }

        private void WiresChanged()
        {
            if (owner != null && side == GH_ParameterSide.Input)
                owner.Params.OnParameterChanged(GH_ParameterSide.Input, owner.Params.Input.IndexOf(this), this);
            ExpireSolution(false);
        }

        private GH_Component owner;
        private GH_ParameterSide side;
        GH_Component IGH_ParamInternal.Owner { get => owner; set => owner = value; }
        GH_ParameterSide IGH_ParamInternal.Side { get => side; set => side = value; }
        List<IGH_Param> IGH_ParamInternal.RecipientList => recipients;
        List<IGH_Param> IGH_ParamInternal.SourceList => sources;

        internal override GH_ActiveObject TopLevel => (GH_ActiveObject)owner ?? this;
        internal override IEnumerable<GH_ActiveObject> Upstream() => sources.OfType<GH_ActiveObject>().Select(s => s.TopLevel);
        internal override IEnumerable<GH_ActiveObject> Downstream() => recipients.OfType<GH_ActiveObject>().Select(r => r.TopLevel);
        internal override void ClearData() => m_data.Clear();
        internal override void Solve() => ((IGH_ParamInternal)this).Collect(this);

        private T CastOrReport(object item, GH_ActiveObject reportTo)
        {
            if (GH_Convert.CastGoo(item, InstantiateT, out T result, out string error)) return result;
            reportTo.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
            return null;
        }

        // Sources' data, or the persistent data when there is no source, cast to T.
        void IGH_ParamInternal.Collect(GH_ActiveObject reportTo)
        {
            m_data.Clear();
            if (sources.Count == 0)
            {
                CollectPersistentData(reportTo);
                return;
            }
            foreach (var source in sources)
            {
                var data = source.VolatileData;
                foreach (var path in data.Paths)
                {
                    var branch = m_data.EnsurePath(path);
                    foreach (var item in data.get_Branch(path)) branch.Add(CastOrReport(item, reportTo));
                }
            }
        }

        internal virtual void CollectPersistentData(GH_ActiveObject reportTo) { }

        void IGH_ParamInternal.ClearData() => m_data.Clear();

        void IGH_ParamInternal.AddOutput(GH_Path path, IEnumerable items, GH_ActiveObject reportTo)
        {
            var branch = m_data.EnsurePath(path);
            foreach (var item in items) branch.Add(CastOrReport(item, reportTo));
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag) { }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        // Host side: replaces the persistent data with these values in branch {0}; plain values go
        // through GH_Convert.ToGoo, others through a new item's CastFrom.
        public void SetPersistentData(params object[] values)
        {
            SetPersistentDataCore(values);
            ExpireSolution(false);
        }

        internal void SetPersistentDataCore(object[] values)
        {
            PersistentData.Clear();
            var branch = PersistentData.EnsurePath(new GH_Path(0));
            foreach (var value in values ?? new object[] { null })
            {
                if (!GH_Convert.CastGoo(value, InstantiateT, out T goo, out string error)) throw new InvalidCastException(error);
                branch.Add(goo);
            }
        }

        internal override void CollectPersistentData(GH_ActiveObject reportTo)
        {
            foreach (var path in PersistentData.Paths) m_data.AppendRange(PersistentData.get_DataList(path), path);
        }

        protected abstract GH_GetterResult Prompt_Singular(ref T value);
        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);
    }

    public abstract class GH_PersistentGeometryParam<T> : GH_PersistentParam<T> where T : class, IGH_GeometricGoo
    {
        protected GH_PersistentGeometryParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        protected GH_PersistentGeometryParam(GH_InstanceDescription tag) : base(tag) { }
    }

    public class GH_ParamServerEventArgs : EventArgs
    {
        public GH_ParamServerEventArgs(GH_ParameterSide side, int index, IGH_Param parameter)
        {
            ParameterSide = side; ParameterIndex = index; Parameter = parameter;
        }
        public GH_ParameterSide ParameterSide { get; }
        public int ParameterIndex { get; }
        public IGH_Param Parameter { get; }
    }

    public class GH_ComponentParamServer
    {
        public delegate void ParameterChangedEventHandler(object sender, GH_ParamServerEventArgs e);

        public GH_ComponentParamServer(GH_Component owner) { Owner = owner; }

        public GH_Component Owner { get; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public event ParameterChangedEventHandler ParameterChanged;

        internal void OnParameterChanged(GH_ParameterSide side, int index, IGH_Param parameter) =>
            ParameterChanged?.Invoke(this, new GH_ParamServerEventArgs(side, index, parameter));
    }

    public interface IGH_DataAccess
    {
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
        bool SetDataTree(int paramIndex, IGH_DataTree tree);
    }

    public abstract class GH_Component : GH_ActiveObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
            CreateAttributes();
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        public virtual bool IsBakeCapable =>
            Params.Output.Any(o => o.VolatileData.AllData(true).Any(g => g is IGH_GeometricGoo || g is IGH_BakeAwareData));

        // Bakes the geometry in every output.
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            var utility = new GH_BakeUtility(Document);
            foreach (var item in Params.Output.SelectMany(o => o.VolatileData.AllData(true)))
            {
                if (item is IGH_BakeAwareData aware)
                {
                    if (aware.BakeGeometry(doc, att, out Guid id)) obj_ids.Add(id);
                }
                else if (item is IGH_GeometricGoo goo) utility.BakeObject(goo, att, doc);
            }
            obj_ids.AddRange(utility.BakedIds);
        }

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendPreviewItem(menu);
            Menu_AppendEnableItem(menu);
            Menu_AppendBakeItem(menu);
            Menu_AppendSeparator(menu);
            AppendAdditionalMenuItems(menu);
            Menu_AppendRuntimeMessages(menu);
            Menu_AppendObjectHelp(menu);
            return true;
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public ToolStripMenuItem Menu_AppendPreviewItem(ToolStripDropDown menu) =>
            Menu_AppendItem(menu, "Preview", (s, e) => { Hidden = !Hidden; OnDisplayExpired(true); }, true, !Hidden);

        public ToolStripMenuItem Menu_AppendEnableItem(ToolStripDropDown menu) =>
            Menu_AppendItem(menu, "Enabled", (s, e) => { Locked = !Locked; ExpireSolution(true); }, true, !Locked);

        public ToolStripMenuItem Menu_AppendBakeItem(ToolStripDropDown menu) =>
            Menu_AppendItem(menu, "Bake...", (s, e) => BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>()), IsBakeCapable);

        public ToolStripMenuItem Menu_AppendRuntimeMessages(ToolStripDropDown menu)
        {
            var item = Menu_AppendItem(menu, "Runtime messages");
            foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (var text in RuntimeMessages(level))
                    item.DropDownItems.Add(new ToolStripMenuItem($"{level}: {text}"));
            item.Enabled = item.DropDownItems.Count > 0;
            return item;
        }

        // There is no help window in the stand-in: the item does nothing.
        public ToolStripMenuItem Menu_AppendObjectHelp(ToolStripDropDown menu) => Menu_AppendItem(menu, "Help...");

        internal override IEnumerable<GH_ActiveObject> Upstream() =>
            Params.Input.SelectMany(p => p.Sources).OfType<GH_ActiveObject>().Select(s => s.TopLevel);

        internal override IEnumerable<GH_ActiveObject> Downstream() =>
            Params.Output.SelectMany(p => p.Recipients).OfType<GH_ActiveObject>().Select(r => r.TopLevel);

        internal override void ClearData()
        {
            foreach (IGH_ParamInternal p in Params.Input.Concat(Params.Output)) p.ClearData();
        }

        // Collects the inputs, then runs SolveInstance once per branch of the list-access inputs.
        internal override void Solve()
        {
            foreach (IGH_ParamInternal p in Params.Input) p.Collect(this);
            foreach (IGH_ParamInternal p in Params.Output) p.ClearData();
            if (Locked) return;
            bool missing = false;
            foreach (var p in Params.Input.Where(p => !p.Optional && p.VolatileData.DataCount == 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                missing = true;
            }
            if (missing) return;
            // The input that is not tree-access and has the most branches drives the loop, and
            // SolveInstance runs once per branch; GetDataList reads branch Iteration of each
            // input, clamped to that input's last branch. For example, inputs with 3 and 1
            // branches give 3 calls, and the second input gives its only branch each time. The
            // library also runs item-access inputs item by item and matches data across inputs by
            // path and longest list, which this stub does not do.
            var driver = Params.Input.Where(p => p.Access != GH_ParamAccess.tree)
                .OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
            int count = Math.Max(1, driver?.VolatileData.PathCount ?? 0);
            for (int i = 0; i < count; i++)
            {
                var path = driver != null && driver.VolatileData.PathCount > 0 ? driver.VolatileData.get_Path(i) : new GH_Path(0);
                try
                {
                    SolveInstance(new GH_DataAccess(this, i, path));
                }
                catch (Exception ex)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message);
                }
            }
        }

        public abstract class GH_ParamManager
        {
            private readonly GH_Component owner;
            private readonly GH_ParameterSide side;

            internal GH_ParamManager(GH_Component owner, GH_ParameterSide side) { this.owner = owner; this.side = side; }

            private List<IGH_Param> List => side == GH_ParameterSide.Input ? owner.Params.Input : owner.Params.Output;
            public IGH_Param this[int index] => List[index];

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                if (parameter is IGH_ParamInternal inner)
                {
                    inner.Owner = owner;
                    inner.Side = side;
                }
                List.Add(parameter);
                return List.Count - 1;
            }

            public int RegisterParam(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(parameter, name, nickname, description, access);

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_String(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Number(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Integer(), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Boolean(), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Colour(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                AddParameter(new Param_Geometry(), name, nickname, description, access);
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner, GH_ParameterSide.Input) { }

            // The default becomes the parameter's persistent data, used while it has no source.
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default)
            {
                var parameter = new Param_Boolean();
                parameter.SetPersistentDataCore(new object[] { @default });
                return AddParameter(parameter, name, nickname, description, access);
            }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner, GH_ParameterSide.Output) { }
        }
    }

    // One SolveInstance call: list inputs read the branch of this iteration, trees read everything,
    // outputs written as lists go to this iteration's path.
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;
        private readonly GH_Path path;

        public GH_DataAccess(GH_Component component, int iteration, GH_Path path)
        {
            this.component = component;
            Iteration = iteration;
            this.path = path;
        }

        public int Iteration { get; }

        private IGH_Param Input(int index) =>
            index >= 0 && index < component.Params.Input.Count ? component.Params.Input[index] : null;

        private IGH_ParamInternal Output(int index) =>
            index >= 0 && index < component.Params.Output.Count ? (IGH_ParamInternal)component.Params.Output[index] : null;

        public bool GetDataList<T>(int index, List<T> list)
        {
            list.Clear();
            var data = Input(index)?.VolatileData;
            if (data == null || data.PathCount == 0) return false;
            var branch = data.get_Branch(Math.Min(Iteration, data.PathCount - 1));
            if (branch.Count == 0) return false;
            bool goo = typeof(IGH_Goo).IsAssignableFrom(typeof(T));
            foreach (var item in branch)
            {
                if (item == null)
                {
                    if (default(T) == null) list.Add(default);
                    continue;
                }
                T value;
                string error = null;
                bool ok = goo
                    ? GH_Convert.CastGoo(item, GH_Convert.Instantiate<T>, out value, out error)
                    : ToPlain(item, out value);
                if (ok) list.Add(value);
                else component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    error ?? $"Data conversion failed from {((IGH_Goo)item).TypeName} to {typeof(T).Name}");
            }
            return true;
        }

        private static bool ToPlain<T>(object item, out T value)
        {
            if (item is T direct) { value = direct; return true; }
            if (item is IGH_Goo goo && goo.CastTo(out value)) return true;
            if (GH_Convert.TryConvert(item, typeof(T), out object converted)) { value = (T)converted; return true; }
            value = default;
            return false;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            var data = Input(index)?.VolatileData;
            if (data == null || data.DataCount == 0) return false;
            foreach (var p in data.Paths)
            {
                var branch = tree.EnsurePath(p);
                foreach (var item in data.get_Branch(p))
                {
                    if (GH_Convert.CastGoo(item, GH_Convert.Instantiate<T>, out T value, out string error)) branch.Add(value);
                    else
                    {
                        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                        branch.Add(default);
                    }
                }
            }
            return true;
        }

        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            var output = Output(paramIndex);
            if (output == null || data == null) return false;
            output.AddOutput(path, data, component);
            return true;
        }

        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            var output = Output(paramIndex);
            if (output == null || tree == null) return false;
            foreach (var p in tree.Paths) output.AddOutput(p, tree.get_Branch(p), component);
            return true;
        }

        public bool SetDataTree(int paramIndex, IGH_DataTree tree)
        {
            var output = Output(paramIndex);
            if (output == null || tree == null) return false;
            foreach (var p in tree.Paths) output.AddOutput(p, tree.get_Branch(p), component);
            return true;
        }
    }

    // Holds the objects and solves them: every expired object after its sources.
    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> objects = new();
        private bool solving;
        private bool again;

        public IList<IGH_DocumentObject> Objects => objects.AsReadOnly();

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (obj is not GH_DocumentObject docObject || objects.Contains(obj)) return false;
            objects.Add(obj);
            docObject.Document = this;
            if (update) obj.ExpireSolution(true);
            return true;
        }

        // Disconnects the object, then calls its RemovedFromDocument.
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!objects.Remove(obj)) return false;
            var own = obj is GH_Component component
                ? component.Params.Input.Concat(component.Params.Output).ToList()
                : obj is IGH_Param param ? new List<IGH_Param> { param } : new List<IGH_Param>();
            foreach (var p in own)
            {
                foreach (var recipient in p.Recipients.ToList()) recipient.RemoveSource(p);
                if (p is IGH_ParamInternal inner)
                {
                    foreach (var source in inner.SourceList) (source as IGH_ParamInternal)?.RecipientList.Remove(p);
                    inner.SourceList.Clear();
                }
            }
            var docObject = (GH_DocumentObject)obj;
            docObject.Document = null;
            docObject.RemovedFromDocument(this);
            if (update) NewSolution(false);
            return true;
        }

        // Asked while a solution runs, it solves again after it instead of nesting.
        public void NewSolution(bool expireAllObjects)
        {
            if (expireAllObjects)
                foreach (var obj in objects.OfType<GH_ActiveObject>().ToList()) obj.ExpireCore(false);
            if (solving)
            {
                again = true;
                return;
            }
            solving = true;
            try
            {
                int passes = 0;
                do
                {
                    again = false;
                    var visited = new HashSet<GH_ActiveObject>();
                    foreach (var obj in objects.OfType<GH_ActiveObject>().ToList()) Solve(obj, visited);
                }
                while (again && ++passes < 50);
            }
            finally
            {
                solving = false;
            }
        }

        private static void Solve(GH_ActiveObject obj, HashSet<GH_ActiveObject> visited)
        {
            if (!obj.Expired || !visited.Add(obj)) return;
            foreach (var upstream in obj.Upstream().ToList()) Solve(upstream, visited);
            obj.Expired = false;
            obj.Solve();
        }
    }
}
