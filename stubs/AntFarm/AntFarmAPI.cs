// Working replacement of the AntFarm core (AntFarm.API), written for the AntFarmGH plug-in:
// the AntFarmAPI entry points - clients, the store of committed items, working objects, events,
// SQL queries, Rhino document reads and the record of what the (not rebuilt) AntFarm window was told.
using System.Data;
using AntFarm.API.Events;
using AntFarm.API.Types;
using Rhino.DocObjects;

namespace AntFarm.API
{
    public static class AntFarmAPI
    {
        private sealed class Client
        {
            public string Name;
            public APIColour Colour;
        }

        // Committed snapshots by name; Names in the order first committed.
        private sealed class Store<T> where T : APIItem<T>
        {
            private readonly Dictionary<string, T> entries = new();
            private readonly List<string> names = new();

            public List<string> Names => new(names);
            public bool Contains(string name) => name != null && entries.ContainsKey(name);
            public T Find(string name) => Contains(name) ? entries[name] : null;

            // Returns true when the name was not stored before.
            public bool Put(T entry)
            {
                bool isNew = !entries.ContainsKey(entry.Name);
                if (isNew) names.Add(entry.Name);
                entries[entry.Name] = entry;
                return isNew;
            }
        }

        private static readonly object Sync = new();
        private static readonly Dictionary<Guid, Client> Clients = new();
        private static readonly Store<APIPropertyType> PropertyTypes = new();
        private static readonly Store<APICategory> Categories = new();
        private static readonly Store<APIDataSet> DataSets = new();
        private static readonly Dictionary<string, string> lastCommittedUI = new();
        private static readonly Dictionary<string, string> lastSelected = new();

        public static event APIEvent.APIEventHandler DataEventHandler;

        #region Clients

        public static Guid PluginRegister(string name, APIColour colour)
        {
            lock (Sync)
            {
                Guid key = Guid.NewGuid();
                Clients[key] = new Client { Name = name, Colour = colour?.Copy() };
                return key;
            }
        }

        public static void ClientColourChange(Guid key, APIColour colour)
        {
            lock (Sync) ClientOf(key).Colour = colour?.Copy();
        }

        // Host side.
        public static APIColour ClientColour(Guid key)
        {
            lock (Sync) return ClientOf(key).Colour?.Copy();
        }

        private static Client ClientOf(Guid key) =>
            Clients.TryGetValue(key, out Client client) ? client : throw Failed($"Client key '{key}' is not registered.");

        private static void Check(Guid key)
        {
            lock (Sync) ClientOf(key);
        }

        #endregion

        #region Names and working objects

        public static List<string> PropertyTypeGetNames(Guid key, bool refreshCache) { Check(key); lock (Sync) return PropertyTypes.Names; }
        public static List<string> CategoryGetNames(Guid key, bool refreshCache) { Check(key); lock (Sync) return Categories.Names; }
        public static List<string> DataSetGetNames(Guid key, bool refreshCache) { Check(key); lock (Sync) return DataSets.Names; }

        public static APIPropertyType PropertyTypeNew(Guid key, string name, APIPropertyBaseType baseType) =>
            Made(key, name, new APIPropertyType(Guid.NewGuid(), name, baseType));

        public static APICategory CategoryNew(Guid key, string name, APIColour colour) =>
            Made(key, name, new APICategory(Guid.NewGuid(), name, colour.ToDrawingColor()));

        public static APIDataSet DataSetNew(Guid key, string name, APIDataSetSettings settings) =>
            Made(key, name, new APIDataSet(Guid.NewGuid(), name, settings));

        public static APIPropertyType PropertyTypeGet(Guid key, string name, bool copy = false) => Load(key, PropertyTypes, "Property type", name, copy);
        public static APICategory CategoryGet(Guid key, string name, bool copy = false) => Load(key, Categories, "Category", name, copy);
        public static APIDataSet DataSetGet(Guid key, string name, bool copy = false) => Load(key, DataSets, "Data set", name, copy);

        public static void PropertyTypeCheckIn(APIPropertyType propertyType) => propertyType.IsCheckedOut = false;
        public static void CategoryCheckIn(APICategory category) => category.IsCheckedOut = false;
        public static void DataSetCheckIn(APIDataSet dataSet) => dataSet.IsCheckedOut = false;

        private static T Made<T>(Guid key, string name, T item) where T : APIItem<T>
        {
            Check(key);
            if (string.IsNullOrWhiteSpace(name)) throw Failed("A name must not be empty.");
            item.Origin = item.Snapshot(item.Id);
            return item;
        }

        private static T Load<T>(Guid key, Store<T> store, string kind, string name, bool copy) where T : APIItem<T>
        {
            Check(key);
            lock (Sync)
            {
                T entry = store.Find(name) ?? throw Failed($"{kind} '{name}' not found.");
                T item = entry.Snapshot(copy ? Guid.NewGuid() : entry.Id);
                item.Origin = entry;
                item.IsCheckedOut = !copy;
                return item;
            }
        }

        #endregion

        #region Parts

        public static APIAttribute AttributeNew(Guid key, string name, APIAttributeType type)
        {
            Check(key);
            return new APIAttribute(Guid.NewGuid(), name, type, APIGeometricAttributeType.Undefined, null);
        }

        public static APIAttribute AttributeNew(Guid key, string name, APIGeometricAttributeType geometricType)
        {
            Check(key);
            return new APIAttribute(Guid.NewGuid(), name, APIAttributeType.Geometric, geometricType, null);
        }

        public static APIAttribute AttributeNew(Guid key, string name, APICategory category)
        {
            Check(key);
            return new APIAttribute(Guid.NewGuid(), name, APIAttributeType.Category, APIGeometricAttributeType.Undefined, category);
        }

        public static APIProperty PropertyNew(Guid key, string name, APIPropertyType propertyType, object value)
        {
            Check(key);
            return new APIProperty(name, propertyType, ToBaseType(name, propertyType.BaseType, value));
        }

        public static APIElement ElementNew(Guid key, string name, List<APIProperty> properties, APIColour colour)
        {
            Check(key);
            return new APIElement(name, properties, colour);
        }

        public static APIRecord RecordNew(Guid componentId, Dictionary<APIAttribute, object> values) => new(componentId, values);

        public static APIDataSetSettings DataSetSettingsNew(Guid key, ObjectType filter, bool isClosed, APIColour colour, int rowHeight, bool hasUserStrings)
        {
            Check(key);
            return new APIDataSetSettings(filter, isClosed, colour, rowHeight, hasUserStrings);
        }

        // A property value as its base type's value; goo is unwrapped first.
        private static object ToBaseType(string name, APIPropertyBaseType baseType, object value)
        {
            value = Unwrap(value);
            if (value == null) return null;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                switch (baseType)
                {
                    case APIPropertyBaseType.Bool: return Convert.ToBoolean(value, culture);
                    case APIPropertyBaseType.DateTime: return Convert.ToDateTime(value, culture);
                    case APIPropertyBaseType.Float: return Convert.ToDouble(value, culture);
                    case APIPropertyBaseType.Int: return Convert.ToInt32(value, culture);
                    case APIPropertyBaseType.String: return Convert.ToString(value, culture);
                    case APIPropertyBaseType.Colour:
                        if (value is APIColour c) return c.Copy();
                        if (value is System.Drawing.Color d) return new APIColour(d);
                        if (value is Eto.Drawing.Color e) return new APIColour(e);
                        break;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
            throw Failed($"Value '{value}' of property '{name}' is not of base type {baseType}.");
        }

        // Grasshopper goo (GH_Goo<T>) carries its value in Value.
        private static object Unwrap(object value)
        {
            if (value is Grasshopper.Kernel.Types.GH_Colour colour) return colour.Value;
            for (Type t = value?.GetType(); t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Grasshopper.Kernel.Types.GH_Goo<>))
                    return t.GetProperty("Value").GetValue(value);
            }
            return value;
        }

        #endregion

        #region Schema and commit

        public static APISchema SchemaNew(Guid key)
        {
            Check(key);
            return new APISchema();
        }

        internal static void Commit(APISchema schema, bool checkIn)
        {
            var events = new List<APIEventArgs>();
            lock (Sync)
            {
                // Tables first: an SQL failure leaves the store as it was.
                Sql.WriteTables(schema.DataSets);
                foreach (APIDataSet dataSet in schema.DataSets)
                {
                    Put(DataSets, dataSet, checkIn);
                    events.Add(new APIEventArgs(APIEventType.DatasetSaved, dataSet.Name, dataSet.Id));
                }
                foreach (APICategory category in schema.Categories)
                {
                    bool isNew = Put(Categories, category, checkIn);
                    events.Add(new APIEventArgs(isNew ? APIEventType.CategoryCreated : APIEventType.CategoryUpdated, category.Name, category.Id));
                }
                foreach (APIPropertyType propertyType in schema.PropertyTypes)
                {
                    Put(PropertyTypes, propertyType, checkIn);
                    events.Add(new APIEventArgs(APIEventType.AF_EditEnd, propertyType.Name, propertyType.Id));
                }
                schema.DataSets.Clear();
                schema.Categories.Clear();
                schema.PropertyTypes.Clear();
            }
            foreach (APIEventArgs e in events)
                DataEventHandler?.Invoke(schema, e);
        }

        private static bool Put<T>(Store<T> store, T item, bool checkIn) where T : APIItem<T>
        {
            T entry = item.Snapshot(item.Id);
            bool isNew = store.Put(entry);
            item.Origin = entry;
            if (checkIn) item.IsCheckedOut = false;
            return isNew;
        }

        #endregion

        #region SQL

        public static DataTable QueryExecute(Guid key, string sql)
        {
            Check(key);
            lock (Sync) return Sql.Query(sql);
        }

        #endregion

        #region Rhino document

        public static bool TryGetRhinoObject(Guid id, out RhinoObject rhinoObject)
        {
            rhinoObject = Rhino.RhinoDoc.ActiveDoc.Objects.Find(id);
            return rhinoObject != null;
        }

        public static bool TryGetGroup(Guid id, out Group group)
        {
            group = Rhino.RhinoDoc.ActiveDoc.Groups.FindId(id);
            return group != null;
        }

        public static RhinoObject[] GetRhinoObjectsByGroup(Group group) =>
            Rhino.RhinoDoc.ActiveDoc.Groups.GroupMembers(group.Index) ?? new RhinoObject[0];

        #endregion

        #region AntFarm window (not rebuilt: what it was told is recorded)

        // Host side: kind -> name of the last item committed to the window. Kinds: "PropertyType",
        // "Category", "DataSet" (CommitUIUpdate), "CategoryBackgroundColour", "PropertyTypeDisplayColour".
        public static IReadOnlyDictionary<string, string> LastCommittedUI
        {
            get { lock (Sync) return new Dictionary<string, string>(lastCommittedUI); }
        }

        // Host side: kind ("Category", "DataSet") -> name of the last item selected.
        public static IReadOnlyDictionary<string, string> LastSelected
        {
            get { lock (Sync) return new Dictionary<string, string>(lastSelected); }
        }

        internal static void RecordUI(string kind, string name)
        {
            lock (Sync) lastCommittedUI[kind] = name;
        }

        public static bool CategoryTrySelect(Guid key, string name) => TrySelect(key, Categories, "Category", name);

        public static bool DataSetTrySelectTabItem(Guid key, string name) => TrySelect(key, DataSets, "DataSet", name);

        private static bool TrySelect<T>(Guid key, Store<T> store, string kind, string name) where T : APIItem<T>
        {
            Check(key);
            lock (Sync)
            {
                if (!store.Contains(name)) return false;
                lastSelected[kind] = name;
                return true;
            }
        }

        #endregion

        internal static APIException Failed(string message) => new(APIExceptionCode.Failed, message);
    }
}
