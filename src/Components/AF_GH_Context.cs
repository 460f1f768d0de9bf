/*
 * Keeps process-wide bookkeeping between Grasshopper components and the AntFarm data sets,
 * categories and property types they fetch, copy or create. On Rhino's idle event, it turns
 * everything the components have committed into one schema commit. Get, Copy and Create calls wrap
 * the API object and register the calling component under that object's Id. TryDelete calls
 * unregister the component and remove the object once no component uses it. Commit calls move a
 * component's current items into bake queues; after a successful schema commit, all registrations
 * and queues are dropped and every registered component is expired. All state is static, so every
 * component in the process shares it.
 */
using AntFarm.API;
using AntFarm.API.Types;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel.Types;

namespace AntFarmGH.Components
{
    /// <summary>
    /// Holds only static state and members. Its static constructor attaches the idle handler the
    /// first time the type is used.
    /// </summary>
    public sealed class AF_GH_Context
    {
        /// <summary>
        /// Maps an API data set Id to the components using it. Each component instance appears at
        /// most once per Id, compared by InstanceGuid. DatasetTryDelete drops the Id once its list
        /// becomes empty.
        /// </summary>
        private static Dictionary<Guid, List<AF_GH_AbstractComponentDataSet>> ComponentDataSetMappings = new();
        /// <summary>
        /// Same rule as the data set map, for categories keyed by the API category Id.
        /// </summary>
        private static Dictionary<Guid, List<AF_GH_AbstractComponentCategory>> ComponentCategoryMappings = new();
        /// <summary>
        /// Same rule as the data set map, for property types keyed by the API property type Id.
        /// </summary>
        private static Dictionary<Guid, List<AF_GH_AbstractComponentPropertyType>> ComponentPropertyTypeMappings = new();

        /// <summary>
        /// Set when a Commit call fails with an ArgumentException. The next idle tick only clears
        /// it and commits nothing, leaving the queues as they are.
        /// </summary>
        static bool RollBackBake = false;
        /// <summary>
        /// Bake queues keyed by Id, filled by the Commit methods. They are emptied after a
        /// successful commit or after an APIException in OnIdle. Adding an Id already present makes
        /// Dictionary.Add throw.
        /// </summary>
        static Dictionary<Guid, AF_CD_PropertyType> BakePropertyTypes = new();
        static Dictionary<Guid, AF_CD_Category> BakeCategories = new();
        static Dictionary<Guid, AF_CD_DataSet> BakeDataSets = new();

        /// <summary>
        /// Runs once, on first use of the type, so the idle handler is attached once per process;
        /// it is not detached anywhere here.
        /// </summary>
        static AF_GH_Context()
        {
            Rhino.RhinoApp.Idle += OnIdle;
        }

        /// <summary>
        /// Runs on every Rhino idle tick and does work only when at least one queue holds
        /// something. Data set dependencies are added first, then the directly queued property
        /// types, then the directly queued categories.
        /// </summary>
        private static void OnIdle(object? sender, EventArgs e)
        {
            // Skips exactly one tick after a failed Commit call. Items already queued remain and
            // are taken up on the following tick.
            if (RollBackBake)
            {
                RollBackBake = false;
            }
            else
            {
                // The non-short-circuit | evaluates all three counts and gives the same result as
                // ||. Example: one queued category with no data sets or property types still
                // starts a commit.
                if (BakePropertyTypes.Count != 0 | BakeCategories.Count != 0 | BakeDataSets.Count != 0)
                {
                    try
                    {
                        // A new schema is built on every tick that has work.
                        APISchema schema = AntFarmAPI.SchemaNew(Constants.GetKey());

                        foreach (AF_CD_DataSet dataSet in BakeDataSets.Values) 
                        {
                            // Baking uses the document and attributes copied from the committing
                            // component in DataSetCommit; only then is the API data set added to
                            // the schema.
                            dataSet.Bake(dataSet.BakeDocument, dataSet.BakeAttributes);
                            schema.DataSetAdd(dataSet.APIDataSet);

                            // Filters the data set's attributes down to the category kind;
                            // attributes of other types add nothing to the schema.
                            IEnumerable<AF_CD_Attribute> categoryAttributes = 
                                from a in dataSet.Attributes
                                where a.AttributeType == APIAttributeType.Category
                                select a;

                            // Only category attributes carry a category. That category, and every
                            // property type used by its elements, must go into the same schema so
                            // the commit includes everything the data set depends on.
                            foreach (AF_CD_Attribute att in categoryAttributes)
                            {
                                // A category attribute may hold no category; such attributes are
                                // skipped.
                                if (att.APIAttribute.Category is not null)
                                {
                                    schema.CategoryAdd(att.APIAttribute.Category);

                                    // Flattens every property of every element in the category
                                    // into its property type. The same type can occur several
                                    // times, and each occurrence is passed to PropertyTypesAdd.
                                    var propertyTypes = from el in att.APIAttribute.Category.GetElements() from p in el.Properties select p.Value.PropertyType;
                                    
                                    foreach (APIPropertyType p in propertyTypes) { schema.PropertyTypesAdd(p); }
                                }
                            }
                        }

                        // Property types committed directly by property type components.
                        foreach (AF_CD_PropertyType p in BakePropertyTypes.Values)
                        {
                            schema.PropertyTypesAdd(p.APIPropertyType);
                        }

                        foreach (AF_CD_Category c in BakeCategories.Values)
                        {
                            schema.CategoryAdd(c.APICategory);
                            // Directly committed categories bring along their elements' property
                            // types, the same way the data set path does.
                            var propertyTypes = from el in c.APICategory.GetElements() from p in el.Properties select p.Value.PropertyType;
                            foreach (APIPropertyType p in propertyTypes) { schema.PropertyTypesAdd(p); }
                        }

                        // All queued data sets, categories and property types go through this
                        // single commit. FlushForCommit runs only if the commit returns without an
                        // APIException. On failure, every component whose item was queued shows
                        // the error and the queues are emptied, so the failed commit (and its bake)
                        // is not repeated on the next idle tick.
                        schema.Commit(true);

                        // Resets every registered component, not only those whose items were part
                        // of this commit.
                        FlushForCommit();

                    }
                    catch (APIException ex)
                    {
                        // Finds components by matching each mapping key against the queue keys,
                        // across all three kinds. Example: if data set Id X is queued and X maps
                        // to [A, B], both A and B get the message, even if only A committed.
                        IEnumerable<AF_GH_AbstractComponent> queued = ComponentDataSetMappings.Where(m => BakeDataSets.ContainsKey(m.Key)).SelectMany(m => m.Value)
                            .Concat<AF_GH_AbstractComponent>(ComponentCategoryMappings.Where(m => BakeCategories.ContainsKey(m.Key)).SelectMany(m => m.Value))
                            .Concat(ComponentPropertyTypeMappings.Where(m => BakePropertyTypes.ContainsKey(m.Key)).SelectMany(m => m.Value));

                        // Distinct stops a component registered under several queued Ids from
                        // getting the message twice.
                        foreach (var component in queued.Distinct().ToList())
                        {
                            component.DisplayRunTimeMessage(ex);
                            // Only the display is expired here; the component's solution is left
                            // as it is.
                            component.OnDisplayExpired(true);
                        }

                        // Clears only the queues. Registrations stay, so components keep their
                        // mappings after a failed commit.
                        BakeDataSets.Clear();
                        BakeCategories.Clear();
                        BakePropertyTypes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Clears every registered component's current-used list in all three mappings. It then
        /// empties the mappings and queues, and only afterwards expires the components.
        /// </summary>
        private static void FlushForCommit()
        {

            List<AF_GH_AbstractComponent> refreshList = new();

            // Distinct stops a component listed under several Ids from being added twice from this
            // mapping.
            foreach (var item in ComponentPropertyTypeMappings.Values.SelectMany(c => c).Distinct().ToList())
            {
                item.CurrentUsedPropertyTypes.Clear();
                refreshList.Add(item);
            }

            foreach (var item in ComponentCategoryMappings.Values.SelectMany(c => c).Distinct().ToList())
            {
                item.CurrentUsedCategories.Clear();
                refreshList.Add(item);
            }

            foreach (var item in ComponentDataSetMappings.Values.SelectMany(c => c).Distinct().ToList())
            {
                item.CurrentUsedDataSets.Clear();
                refreshList.Add(item);
            }

            // The maps are emptied before any component is expired. Solutions triggered by
            // ExpireSolution therefore register into empty maps instead of adding to old entries.
            ComponentPropertyTypeMappings.Clear();
            ComponentCategoryMappings.Clear();
            ComponentDataSetMappings.Clear();

            BakeDataSets.Clear();
            BakeCategories.Clear();
            BakePropertyTypes.Clear();

            foreach (var item in refreshList)
            {
                item.ExpireSolution(true);
            }

        }

        /// <summary>
        /// Fetches an existing data set by name and wraps it with settings built from the API data
        /// set's own settings, then registers the component. Every exception is rethrown as
        /// AF_CD_Exception, including one of that type raised during registration.
        /// </summary>
        internal static AF_CD_DataSet DataSetGet(string name, AF_GH_AbstractComponentDataSet component)
        {
            try
            {
                APIDataSet apiDataSet = AntFarmAPI.DataSetGet(Constants.GetKey(), name);
                AF_CD_DataSet dataset = new(apiDataSet, new AF_CD_DataSetSettings(apiDataSet.Settings));
                DataSetAddToContext(component, dataset);
                return dataset;
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Calls DataSetGet with the extra flag set to true, then applies the caller's settings to
        /// the returned API data set before wrapping it. The wrapper and the API object therefore
        /// start from the same settings. Only AF_CD_Exception and APIException are handled; other
        /// exceptions reach the caller unchanged.
        /// </summary>
        internal static AF_CD_DataSet DataSetCopy(string name, AF_CD_DataSetSettings settings, AF_GH_AbstractComponentDataSet component)
        {
            try
            {
                APIDataSet newDataSet = AntFarmAPI.DataSetGet(Constants.GetKey(), name, true);
                newDataSet.ApplySettings(settings.ToAPIDataSetSettings());
                AF_CD_DataSet dataset = new(newDataSet, settings);
                DataSetAddToContext(component, dataset);
                return dataset;
            }
            catch (AF_CD_Exception) { throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Creates a new data set from the caller's settings and registers the component. An
        /// AF_CD_Exception passes through unwrapped, and any other exception is wrapped.
        /// </summary>
        internal static AF_CD_DataSet DataSetCreate(string name, AF_CD_DataSetSettings settings, AF_GH_AbstractComponentDataSet component)
        {
            try
            {
                APIDataSet newDataSet = AntFarmAPI.DataSetNew(Constants.GetKey(), name, settings.ToAPIDataSetSettings());
                AF_CD_DataSet dataset = new(newDataSet, settings);
                DataSetAddToContext(component, dataset);
                return dataset;
            }
            catch (AF_CD_Exception) { throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }
        /// <summary>
        /// Registers the component under the data set's API Id, creating the list on first use.
        /// Example: registering A, then B, then A again for Id X gives X → [A, B], because the
        /// check compares InstanceGuid.
        /// </summary>
        private static void DataSetAddToContext(AF_GH_AbstractComponentDataSet component, AF_CD_DataSet dataSet)
        {
            try
            {
                if (ComponentDataSetMappings.ContainsKey(dataSet.APIDataSet.Id))
                {
                    if (!ComponentDataSetMappings[dataSet.APIDataSet.Id].Any(c => c.InstanceGuid == component.InstanceGuid))
                    {
                        ComponentDataSetMappings[dataSet.APIDataSet.Id].Add(component);
                    }
                }
                else
                {
                    ComponentDataSetMappings[dataSet.APIDataSet.Id] = new List<AF_GH_AbstractComponentDataSet> { component };
                }
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Unregisters the component from the data set. Returns false if the Id was never
        /// registered, and true otherwise. Exceptions other than those caught below reach the
        /// caller unwrapped.
        /// </summary>
        internal static bool DatasetTryDelete(AF_GH_AbstractComponentDataSet component, AF_CD_DataSet dataSet)
        {
            try
            {
                if (ComponentDataSetMappings.ContainsKey(dataSet.APIDataSet.Id))
                {
                    // List.Remove does nothing if the component is not listed; the count check
                    // below still runs.
                    ComponentDataSetMappings[dataSet.APIDataSet.Id].Remove(component);

                    // The last user is gone, so the data set is removed and its entry dropped.
                    // Dictionary.Remove returns true here, since the key was just found.
                    if (ComponentDataSetMappings[dataSet.APIDataSet.Id].Count == 0)
                    {
                        dataSet.Remove();
                        return ComponentDataSetMappings.Remove(dataSet.APIDataSet.Id);
                    }
                    else
                    {
                        // Other users remain. Changes are rolled back and the data set checked in
                        // only when the leaving component is a construct component and no
                        // construct component is left. Example: X → [C, G], with C a construct;
                        // removing C leaves [G], so X is rolled back and checked in while G keeps
                        // its entry.
                        Guid constructCompId = AF_GH_DataSetConstruct.ReturnCompId();

                        if (component.ComponentGuid == constructCompId)
                        {
                            if (!ComponentDataSetMappings[dataSet.APIDataSet.Id].Any(c => c.ComponentGuid == constructCompId))
                            {
                                dataSet.APIDataSet.Rollback();
                                AntFarmAPI.DataSetCheckIn(dataSet.APIDataSet);
                            }
                        }

                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (AF_CD_Exception) { throw; }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Copies the component's bake document and attributes onto each data set it currently
        /// uses. Each one is then synchronized and queued under the wrapper's Id, and finally the
        /// component's list is cleared.
        /// </summary>
        internal static void DataSetCommit(AF_GH_AbstractComponentDataSet component)
        {
            try
            {
                foreach (AF_CD_DataSet dataSet in component.CurrentUsedDataSets)
                {
                    dataSet.BakeAttributes = component.BakeAttributes;
                    dataSet.BakeDocument = component.BakeDocument;
                    dataSet.Synchronize();
                    // Dictionary.Add throws ArgumentException when this Id is already queued. One
                    // case is two components committing the same data set before the next idle
                    // tick.
                    BakeDataSets.Add(dataSet.Id, dataSet);
                }
                // Reached only if every item was queued. On an exception the list keeps its items,
                // while items added before the failure stay queued.
                component.CurrentUsedDataSets.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (ArgumentException ex)
            {
                // ArgumentNullException derives from ArgumentException and is caught first, so it
                // is wrapped without setting the flag. Any other ArgumentException holds back the
                // next idle commit for one tick.
                RollBackBake = true;
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Same flow as DataSetGet, for categories: fetch by name, wrap, register, and wrap every
        /// exception.
        /// </summary>
        internal static AF_CD_Category CategoryGet(string name, AF_GH_AbstractComponentCategory component)
        {
            try
            {
                APICategory apiCategory = AntFarmAPI.CategoryGet(Constants.GetKey(), name);
                AF_CD_Category category = new(apiCategory);
                CategoryAddToContext(component, category);
                return category;
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Fetches by name with the extra flag set to true, then wraps and registers. Unlike
        /// DataSetCopy, there is no settings step. Exceptions other than AF_CD_Exception and
        /// APIException reach the caller unwrapped.
        /// </summary>
        internal static AF_CD_Category CategoryCopy(string name, AF_GH_AbstractComponentCategory component)
        {
            try
            {
                APICategory newCategory = AntFarmAPI.CategoryGet(Constants.GetKey(), name, true);
                AF_CD_Category category = new(newCategory);
                CategoryAddToContext(component, category);
                return category;
            }
            catch (AF_CD_Exception) { throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Creates a category with an APIColour built from the Grasshopper colour's Value, then
        /// registers the component.
        /// </summary>
        internal static AF_CD_Category CategoryCreate(string name, GH_Colour colour, AF_GH_AbstractComponentCategory component)
        {
            try
            {
                APICategory apiCategory = AntFarmAPI.CategoryNew(Constants.GetKey(), name, new APIColour(colour.Value));
                AF_CD_Category category = new(apiCategory);
                CategoryAddToContext(component, category);
                return category;
            }
            catch (AF_CD_Exception){ throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }
        /// <summary>
        /// Same registration rule as DataSetAddToContext, keyed by the category's API Id.
        /// </summary>
        private static void CategoryAddToContext(AF_GH_AbstractComponentCategory component, AF_CD_Category category)
        {
            try
            {
                if (ComponentCategoryMappings.ContainsKey(category.APICategory.Id))
                {
                    if (!ComponentCategoryMappings[category.APICategory.Id].Any(c => c.InstanceGuid == component.InstanceGuid))
                    {
                        ComponentCategoryMappings[category.APICategory.Id].Add(component);
                    }
                }
                else
                {
                    ComponentCategoryMappings[category.APICategory.Id] = new List<AF_GH_AbstractComponentCategory> { component };
                }
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Mirrors DatasetTryDelete. When the last user leaves, Delete is called on the category,
        /// and the construct check uses the category construct component's Id.
        /// </summary>
        internal static bool CategoryTryDelete(AF_GH_AbstractComponentCategory component, AF_CD_Category category)
        {
            try
            {
                if (ComponentCategoryMappings.ContainsKey(category.APICategory.Id))
                {
                    ComponentCategoryMappings[category.APICategory.Id].Remove(component);

                    if (ComponentCategoryMappings[category.APICategory.Id].Count == 0)
                    {
                        category.Delete();
                        return ComponentCategoryMappings.Remove(category.APICategory.Id);
                    }
                    else
                    {
                        Guid constructCompId = AF_GH_CategoryConstruct.ReturnCompId();

                        if (component.ComponentGuid == constructCompId)
                        {
                            if (!ComponentCategoryMappings[category.APICategory.Id].Any(c => c.ComponentGuid == constructCompId))
                            {
                                category.APICategory.Rollback();
                                AntFarmAPI.CategoryCheckIn(category.APICategory);
                            }
                        }

                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (AF_CD_Exception) { throw; }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Synchronizes each current category and queues it under the wrapper's Id. A duplicate Id
        /// follows the same ArgumentException path as in DataSetCommit.
        /// </summary>
        internal static void CategoryCommit(AF_GH_AbstractComponentCategory component)
        {
            try
            {
                foreach (AF_CD_Category category in component.CurrentUsedCategories)
                {
                    category.Synchronize();
                    BakeCategories.Add(category.Id, category);
                }
                component.CurrentUsedCategories.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (ArgumentException ex)
            {
                RollBackBake = true;
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Fetches a property type by name, wraps it and registers the component; every exception
        /// becomes an AF_CD_Exception.
        /// </summary>
        internal static AF_CD_PropertyType PropertyTypeGet(string name, AF_GH_AbstractComponentPropertyType component)
        {
            try
            {
                APIPropertyType apiPropertyType = AntFarmAPI.PropertyTypeGet(Constants.GetKey(), name);
                AF_CD_PropertyType propertyType = new(apiPropertyType);
                PropertyTypeAddToContext(component, propertyType);
                return propertyType;
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Same registration rule, keyed by the property type's API Id.
        /// </summary>
        private static void PropertyTypeAddToContext(AF_GH_AbstractComponentPropertyType component, AF_CD_PropertyType propertyType)
        {
            try
            {
                if (ComponentPropertyTypeMappings.ContainsKey(propertyType.APIPropertyType.Id))
                {
                    if (!ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id].Any(c => c.InstanceGuid == component.InstanceGuid))
                    {
                        ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id].Add(component);
                    }
                }
                else
                {
                    ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id] = new List<AF_GH_AbstractComponentPropertyType> { component };
                }
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Creates a property type with the given base type and registers the component.
        /// </summary>
        internal static AF_CD_PropertyType PropertyTypeCreate(string name, AF_CD_PropertyBaseType baseType, AF_GH_AbstractComponentPropertyType component)
        {
            try
            {
                APIPropertyType apiPropertyType = AntFarmAPI.PropertyTypeNew(Constants.GetKey(), name, baseType.BaseType);
                AF_CD_PropertyType propertyType = new(apiPropertyType);
                PropertyTypeAddToContext(component, propertyType);
                return propertyType;
            }
            catch (AF_CD_Exception) { throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Fetches by name with the extra flag set to true, then wraps and registers. Only
        /// AF_CD_Exception and APIException are handled.
        /// </summary>
        internal static AF_CD_PropertyType PropertyTypeCopy(string name, AF_GH_AbstractComponentPropertyType component)
        {
            try
            {
                APIPropertyType apiPropertyType = AntFarmAPI.PropertyTypeGet(Constants.GetKey(), name, true);
                AF_CD_PropertyType newPropertyType = new(apiPropertyType);
                PropertyTypeAddToContext(component, newPropertyType);
                return newPropertyType;
            }
            catch (AF_CD_Exception) { throw; }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Mirrors the data set version. When the last user leaves, Remove is called on the
        /// property type, and the comparison uses the property type construct component's Id.
        /// </summary>
        internal static bool PropertyTypeTryDelete(AF_GH_AbstractComponentPropertyType component, AF_CD_PropertyType propertyType)
        {
            try
            {
                if (ComponentPropertyTypeMappings.ContainsKey(propertyType.APIPropertyType.Id))
                {
                    ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id].Remove(component);

                    if (ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id].Count == 0)
                    {
                        propertyType.Remove();
                        return ComponentPropertyTypeMappings.Remove(propertyType.APIPropertyType.Id);
                    }
                    else
                    {
                        Guid constructCompId = AF_GH_PropertyTypeConstruct.ReturnCompId();
                        if (component.ComponentGuid == constructCompId)
                        {
                            if (!ComponentPropertyTypeMappings[propertyType.APIPropertyType.Id].Any(c => c.ComponentGuid == constructCompId))
                            {
                                propertyType.APIPropertyType.Rollback();
                                AntFarmAPI.PropertyTypeCheckIn(propertyType.APIPropertyType);
                            }
                        }

                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
            catch (AF_CD_Exception) { throw; }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Pushes each wrapper's stored base type onto its API object before queuing it, so the
        /// committed schema carries the base type set in the component.
        /// </summary>
        internal static void PropertyTypeCommit(AF_GH_AbstractComponentPropertyType component)
        {
            try
            {
                foreach (AF_CD_PropertyType propertyType in component.CurrentUsedPropertyTypes)
                {
                    propertyType.APIPropertyType.UpdateBaseType(propertyType.PropertyBaseType.BaseType);
                    // Keyed by the API Id, the same key the property type mapping uses, so a
                    // failed commit can find the owning components.
                    BakePropertyTypes.Add(propertyType.APIPropertyType.Id, propertyType);
                }
                component.CurrentUsedPropertyTypes.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (ArgumentException ex)
            {
                RollBackBake = true;
                throw new AF_CD_Exception(ex);
            }
        }

    }
}
