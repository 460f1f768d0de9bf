// Working replacement of the AntFarm core (AntFarm.API), written for the AntFarmGH plug-in:
// the working objects (property types, categories, data sets), their parts, and the schema that commits them.
using System.Drawing;
using AntFarm.API.Types;
using Rhino.DocObjects;

namespace AntFarm.API
{
    /// Base of the objects a client edits. The store keeps snapshots; a working object only reaches
    /// it through APISchema.Commit.
    public abstract class APIItem<T> where T : APIItem<T>
    {
        internal APIItem(Guid id, string name) { Id = id; Name = name; }

        public Guid Id { get; }
        public string Name { get; private set; }
        // Host side: loaded for editing and not yet checked in / discarded by Delete.
        public bool IsCheckedOut { get; internal set; }
        public bool IsDeleted { get; private set; }

        // The entry it came from, or its state when made.
        internal T Origin;

        internal abstract string Kind { get; }
        internal abstract T Empty(Guid id);
        protected abstract void CopyContent(T source);

        internal void Assign(T source) { Name = source.Name; CopyContent(source); }

        internal T Snapshot(Guid id)
        {
            T copy = Empty(id);
            copy.Assign((T)this);
            return copy;
        }

        public void Rollback()
        {
            if (Origin != null) Assign(Origin);
        }

        public void Delete()
        {
            IsDeleted = true;
            IsCheckedOut = false;
        }

        public void CommitUIUpdate() => AntFarmAPI.RecordUI(Kind, Name);

        public override string ToString() => $"{Kind}:{Name}";
    }

    public class APIPropertyType : APIItem<APIPropertyType>
    {
        internal APIPropertyType(Guid id, string name, APIPropertyBaseType baseType) : base(id, name) { BaseType = baseType; }

        public APIPropertyBaseType BaseType { get; private set; }

        public void UpdateBaseType(APIPropertyBaseType baseType) => BaseType = baseType;

        public void UpdateDisplayColour() => AntFarmAPI.RecordUI(Kind + "DisplayColour", Name);

        internal override string Kind => "PropertyType";
        internal override APIPropertyType Empty(Guid id) => new APIPropertyType(id, null, default);
        protected override void CopyContent(APIPropertyType source) => BaseType = source.BaseType;
    }

    public class APIProperty
    {
        internal APIProperty(string name, APIPropertyType propertyType, object value)
        {
            Id = Guid.NewGuid();
            Name = name;
            PropertyType = propertyType;
            Value = value;
        }

        public Guid Id { get; }
        public string Name { get; }
        public APIPropertyType PropertyType { get; }
        // Held as the base type's value: bool, APIColour, DateTime, double, int or string (or null).
        public object Value { get; }
    }

    public class APIElement
    {
        internal APIElement(string name, IEnumerable<APIProperty> properties, APIColour colour)
        {
            Id = Guid.NewGuid();
            Name = name;
            Colour = colour?.Copy();
            Properties = properties.ToDictionary(p => p.Id);
        }

        public Guid Id { get; }
        public string Name { get; }
        public APIColour Colour { get; }
        // Keyed by property id, in the order given.
        public Dictionary<Guid, APIProperty> Properties { get; }

        public override string ToString() => Name;
    }

    public class APICategory : APIItem<APICategory>
    {
        private List<APIElement> elements = new();

        internal APICategory(Guid id, string name, Color colour) : base(id, name) { Colour = colour; }

        public Color Colour { get; private set; }

        public List<APIElement> GetElements() => new(elements);

        public void UpdateElements(List<APIElement> newElements) => elements = new List<APIElement>(newElements);

        public void UpdateColour(APIColour colour) => Colour = colour.ToDrawingColor();

        public void UpdateDisplayBackgroundColour() => AntFarmAPI.RecordUI(Kind + "BackgroundColour", Name);

        internal override string Kind => "Category";
        internal override APICategory Empty(Guid id) => new APICategory(id, null, Color.Empty);
        protected override void CopyContent(APICategory source)
        {
            Colour = source.Colour;
            elements = new List<APIElement>(source.elements);
        }
    }

    public class APIAttribute
    {
        internal APIAttribute(Guid id, string name, APIAttributeType type, APIGeometricAttributeType geometric, APICategory category)
        {
            Id = id;
            Name = name;
            AttributeType = type;
            GeometricAttribute = geometric;
            Category = category;
        }

        public Guid Id { get; }
        public string Name { get; }
        public APIAttributeType AttributeType { get; }
        public APIGeometricAttributeType GeometricAttribute { get; }
        public APICategory Category { get; }

        // Same id, with a detached copy of its category.
        internal APIAttribute Snapshot() =>
            new(Id, Name, AttributeType, GeometricAttribute, Category?.Snapshot(Category.Id));

        public override string ToString() => $"{Name}:{AttributeType}";
    }

    public class APIRecord
    {
        internal APIRecord(Guid componentId, Dictionary<APIAttribute, object> values)
        {
            ComponentId = componentId;
            Values = values == null ? new() : new Dictionary<APIAttribute, object>(values);
        }

        public Guid ComponentId { get; }
        public Dictionary<APIAttribute, object> Values { get; private set; }

        public void UpdateValues(Dictionary<APIAttribute, object> values) => Values = new Dictionary<APIAttribute, object>(values);

        // The value held for an attribute: by the attribute itself, else by its id; null when unset.
        internal object ValueOf(APIAttribute attribute)
        {
            if (!Values.TryGetValue(attribute, out object value))
                value = Values.FirstOrDefault(kv => kv.Key != null && kv.Key.Id == attribute.Id).Value;
            return value == DBNull.Value ? null : value;
        }

        internal APIRecord Copy() => new(ComponentId, Values);
    }

    public class APIDataSetSettings
    {
        internal APIDataSetSettings(ObjectType objectFilter, bool isClosed, APIColour colour, int rowHeight, bool hasUserStrings)
        {
            ObjectFilter = objectFilter;
            IsClosed = isClosed;
            Colour = colour?.Copy();
            RowHeight = rowHeight;
            HasUserStrings = hasUserStrings;
        }

        public ObjectType ObjectFilter { get; }
        public bool IsClosed { get; }
        public APIColour Colour { get; }
        public int RowHeight { get; }
        public bool HasUserStrings { get; }

        internal APIDataSetSettings Copy() => new(ObjectFilter, IsClosed, Colour, RowHeight, HasUserStrings);
    }

    public class APIDataSet : APIItem<APIDataSet>
    {
        private List<APIAttribute> attributes = new();
        private Dictionary<Guid, APIRecord> records = new();

        internal APIDataSet(Guid id, string name, APIDataSetSettings settings) : base(id, name) { Settings = settings?.Copy(); }

        public APIDataSetSettings Settings { get; private set; }

        public List<APIAttribute> GetAttributes() => new(attributes);

        /// One value per attribute of the data set, in attribute order; geometric ones measured on the
        /// record's Rhino object.
        public Dictionary<Guid, APIRecord> GetRecords()
        {
            var result = new Dictionary<Guid, APIRecord>();
            foreach (APIRecord record in records.Values)
            {
                RhinoObject rhinoObject = Rhino.RhinoDoc.ActiveDoc.Objects.Find(record.ComponentId);
                var values = new Dictionary<APIAttribute, object>();
                foreach (APIAttribute attribute in attributes)
                {
                    values[attribute] = attribute.AttributeType == APIAttributeType.Geometric
                        ? Measures.Measure(rhinoObject, attribute.GeometricAttribute)
                        : record.ValueOf(attribute);
                }
                result[record.ComponentId] = new APIRecord(record.ComponentId, values);
            }
            return result;
        }

        public void UpdateAttributes(List<APIAttribute> newAttributes) => attributes = new List<APIAttribute>(newAttributes);

        /// merge false replaces every record; true adds or replaces only the records given.
        public void UpdateRecords(Dictionary<Guid, APIRecord> newRecords, bool merge)
        {
            if (!merge) records = new Dictionary<Guid, APIRecord>();
            foreach (APIRecord record in newRecords.Values)
                records[record.ComponentId] = record.Copy();
        }

        public void ApplySettings(APIDataSetSettings settings) => Settings = settings.Copy();

        internal override string Kind => "DataSet";
        internal override APIDataSet Empty(Guid id) => new APIDataSet(id, null, null);
        protected override void CopyContent(APIDataSet source)
        {
            Settings = source.Settings?.Copy();
            attributes = source.attributes.Select(a => a.Snapshot()).ToList();
            records = source.records.Values.ToDictionary(r => r.ComponentId, r => r.Copy());
        }
    }

    public class APISchema
    {
        internal readonly List<APIDataSet> DataSets = new();
        internal readonly List<APICategory> Categories = new();
        internal readonly List<APIPropertyType> PropertyTypes = new();

        internal APISchema() { }

        public void DataSetAdd(APIDataSet dataSet) => Add(DataSets, dataSet);
        public void CategoryAdd(APICategory category) => Add(Categories, category);
        public void PropertyTypesAdd(APIPropertyType propertyType) => Add(PropertyTypes, propertyType);

        /// Writes every collected object into the store under its name, then raises one data event
        /// per object. checkIn: the committed objects are no longer checked out.
        public void Commit(bool checkIn) => AntFarmAPI.Commit(this, checkIn);

        // One entry per name: a later object of the same name takes the earlier one's place.
        private static void Add<T>(List<T> items, T item) where T : APIItem<T>
        {
            int index = items.FindIndex(i => i.Name == item.Name);
            if (index < 0) items.Add(item);
            else items[index] = item;
        }
    }
}
