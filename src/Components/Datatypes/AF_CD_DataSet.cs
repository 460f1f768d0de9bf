/*
 * Wraps an AntFarm API data set for Grasshopper and keeps three tables keyed by component id: the
 * API records (Records), the converted Grasshopper values (Values) and the referenced Rhino
 * geometry (Geometry). The full constructor maps the API attributes first, then fetches the
 * records and turns each one that resolves to a Rhino object or group into a Geometry entry and a
 * Values row. Update swaps in new tables and pushes them back at once: Synchronize writes
 * attributes, each row, the records and the settings, and then CommitUIUpdate runs. Bake moves a
 * record and its row to the new object id. Errors surface as AF_CD_Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AntFarm.API;
using AntFarmGH.Properties;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.DocObjects;
using Rhino;
using Types = AntFarm.API.Types;
namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_DataSet : IGH_Goo, GH_ISerializable
    {
        /// <summary>
        /// Keyed by component id. Synchronize looks up Records[key] for every Values key, and Bake
        /// re-keys both dictionaries together, so the two key sets must stay aligned.
        /// </summary>
        private Dictionary<Guid, APIRecord> Records;

        #region Properties

        internal string Name
        {
            get
            {
                return APIDataSet.Name;
            }
        }

        internal Guid Id
        {
            get
            {
                return APIDataSet.Id;
            }
        }

        internal APIDataSet APIDataSet
        {
            get;
            private set;
        }

        internal AF_CD_DataSetSettings Settings
        {
            get;
            private set;
        }

        internal List<AF_CD_Attribute> Attributes
        {
            get;
            private set;
        }

        /// <summary>
        /// One row per kept record, keyed by its component id. Entries follow the order in which
        /// that record's Values dictionary enumerates, and a slot is null where the value was
        /// missing or could not be mapped.
        /// </summary>
        internal Dictionary<Guid, List<IGH_Goo>> Values
        {
            get;
            private set;
        }

        internal List<AF_CD_Geometry> Geometry
        {
            get;
            private set;
        }

        internal ObjectAttributes BakeAttributes { get; set; }
        internal RhinoDoc BakeDocument { get; set; }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves every property and Records null. Name, Id, ToString, Synchronize and Bake all
        /// dereference them, so only instances built by the other constructor can use those
        /// members.
        /// </summary>
        public AF_CD_DataSet()
        {
        }

        /// <summary>
        /// Values and Geometry must exist before DoRecordMapping runs, because it clears them
        /// instead of creating them. An APIException is wrapped in AF_CD_Exception, and an existing
        /// AF_CD_Exception passes through unchanged.
        /// </summary>
        public AF_CD_DataSet(APIDataSet dataSet, AF_CD_DataSetSettings settings)
        {
            try
            {
                APIDataSet = dataSet;
                Attributes = new List<AF_CD_Attribute>();
                Values = new Dictionary<Guid, List<IGH_Goo>>();
                Geometry = new List<AF_CD_Geometry>();
                Settings = settings;
                // Create mapped attributes
                DoAttributeMapping(dataSet.GetAttributes());
                // Get records
                Records = dataSet.GetRecords();
                // Maps a snapshot list of the record values. Records keeps the full dictionary,
                // including any records that DoRecordMapping later skips.
                DoRecordMapping(Records.Values.ToList());
            }
            catch (AF_CD_Exception)
            {
                // Rethrow
                throw;
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the caller's objects by reference, without copying, and then writes them to the
        /// API at once. Any later change the caller makes to these collections also changes this
        /// data set.
        /// </summary>
        internal void Update(List<AF_CD_Attribute> attributes, List<AF_CD_Geometry> geometry, Dictionary<Guid, List<IGH_Goo>> values, Dictionary<Guid, APIRecord> records)
        {
            Attributes = attributes;
            Values = values;
            Geometry = geometry;
            Records = records;
            SelectionUpdateUI();
        }

        /// <summary>
        /// The data is written first and the UI commit follows. ArgumentNullException and
        /// KeyNotFoundException are already wrapped inside Synchronize, so the catches here mainly
        /// cover APIException from the commit.
        /// </summary>
        internal void SelectionUpdateUI()
        {
            try
            {
                Synchronize();
                APIDataSet.CommitUIUpdate();
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (AF_CD_Exception)
            {
                // Rethrow
                throw;
            }
        }

        internal void Remove()
        {
            try
            {
                APIDataSet.Delete();
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Builds a fresh list rather than appending, so calling this again replaces the attributes
        /// instead of duplicating them.
        /// </summary>
        internal void DoAttributeMapping(List<APIAttribute> attributes)
        {
            try
            {
                Attributes = new List<AF_CD_Attribute>();
                foreach (APIAttribute att in attributes)
                {
                    Attributes.Add(new AF_CD_Attribute(att));
                }
            }
            catch (AF_CD_Exception)
            {
                // Rethrow
                throw;
            }
        }

        /// <summary>
        /// A record is kept only if its component id resolves to a Rhino object that converts to
        /// non-null goo, or else to a group. Every other record gets no Geometry entry and no
        /// Values row. Any exception, including a conversion overflow, becomes AF_CD_Exception with
        /// code Failed and the original message.
        /// </summary>
        internal void DoRecordMapping(List<APIRecord> records)
        {
            try
            {
                Values.Clear();
                Geometry.Clear();
                foreach (APIRecord record in records)
                {
                    bool proceed = false;
                    // Map geometry and add values
                    if (AntFarmAPI.TryGetRhinoObject(record.ComponentId, out RhinoObject rhinoObject))
                    {
                        if (GH_Utils.ConvertRhinoObjectToGeometricGoo(rhinoObject, out IGH_GeometricGoo goo))
                        {
                            if (goo != null)
                            {
                                // Setting ReferenceID ties the goo to the document object under
                                // the same id that keys both tables.
                                goo.ReferenceID = record.ComponentId;
                                Geometry.Add(new AF_CD_Geometry(record.ComponentId, goo));
                                proceed = true;
                            }
                        }
                    }
                    else if (AntFarmAPI.TryGetGroup(record.ComponentId, out Rhino.DocObjects.Group rhinoGroup))
                    {
                        GH_GeometryGroup ghGroup = GH_Utils.ConvertGroupToGHGroup(rhinoGroup);
                        ghGroup.ReferenceID = record.ComponentId;
                        Geometry.Add(new AF_CD_Geometry(record.ComponentId, ghGroup));
                        proceed = true;
                    }
                    // Map values to value table
                    if (proceed)
                    {
                        // The index advances for every value, even a null or unmapped one, so slot
                        // n always holds the record's nth value.
                        int i = 0;
                        // The array starts as all nulls, and any slot that no branch assigns stays
                        // null.
                        IGH_Goo[] vals = new IGH_Goo[record.Values.Count];
                        foreach (KeyValuePair<APIAttribute, object> val in record.Values)
                        {
                            // A null or DBNull value counts as missing and leaves its slot null.
                            if (val.Value != null && val.Value != DBNull.Value)
                            {
                                // Primitive values are converted according to the attribute's type
                                // with InvariantCulture. For example, a Number attribute holding
                                // the string "3.5" becomes GH_Number 3.5 under any UI culture, and
                                // an int 7 becomes 7.0.
                                if (val.Value is IConvertible cnv)
                                {
                                    switch (val.Key.AttributeType)
                                    {
                                        case Types.APIAttributeType.Boolean:
                                            vals[i] = new GH_Boolean(cnv.ToBoolean(System.Globalization.CultureInfo.InvariantCulture));
                                            break;
                                        case Types.APIAttributeType.Category:
                                            // A Category slot is filled only when the value is an
                                            // APIElement; otherwise it stays null.
                                            if (val.Value is APIElement el)
                                            {
                                                if (el != null)
                                                {
                                                    vals[i] = new AF_CD_Element(el);
                                                }
                                                else
                                                {
                                                    vals[i] = null;
                                                }
                                            }
                                            break;
                                        case Types.APIAttributeType.Custom:
                                        case Types.APIAttributeType.Number:
                                            vals[i] = new GH_Number(cnv.ToDouble(System.Globalization.CultureInfo.InvariantCulture));
                                            break;
                                        case Types.APIAttributeType.Geometric:
                                            // Only these geometric kinds become numbers, and any
                                            // other geometric attribute leaves its slot null.
                                            switch (val.Key.GeometricAttribute)
                                            {
                                                case Types.APIGeometricAttributeType.Length:
                                                case Types.APIGeometricAttributeType.Area:
                                                case Types.APIGeometricAttributeType.Volume:
                                                case Types.APIGeometricAttributeType.Perimeter:
                                                case Types.APIGeometricAttributeType.CenterX:
                                                case Types.APIGeometricAttributeType.CenterY:
                                                case Types.APIGeometricAttributeType.CenterZ:
                                                    vals[i] = new GH_Number(cnv.ToDouble(System.Globalization.CultureInfo.InvariantCulture));
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        case Types.APIAttributeType.Integer:
                                            // IConvertible.ToInt32 rounds a double to the nearest
                                            // even integer, so 2.5 becomes 2 and 3.5 becomes 4. An
                                            // out-of-range value throws OverflowException, which
                                            // the outer catch wraps.
                                            vals[i] = new GH_Integer(cnv.ToInt32(System.Globalization.CultureInfo.InvariantCulture));
                                            break;
                                        case Types.APIAttributeType.Text:
                                            vals[i] = new GH_String(cnv.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                            break;
                                        case Types.APIAttributeType.Time:
                                            vals[i] = new GH_Time(cnv.ToDateTime(System.Globalization.CultureInfo.InvariantCulture));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // A non-convertible value passes through by its runtime type,
                                    // whatever the attribute type is. A value of any type not
                                    // listed here leaves its slot null.
                                    if (val.Value is GH_Boolean boolean)
                                    {
                                        vals[i] = boolean;
                                    }
                                    else if (val.Value is APIElement element)
                                    {
                                        if (element != null)
                                        {
                                            vals[i] = new AF_CD_Element(element);
                                        }
                                        else
                                        {
                                            vals[i] = null;
                                        }
                                    }
                                    else if (val.Value is GH_Number number)
                                    {
                                        vals[i] = number;
                                    }
                                    else if (val.Value is GH_Integer integer)
                                    {
                                        vals[i] = integer;
                                    }
                                    else if (val.Value is GH_String text)
                                    {
                                        vals[i] = text;
                                    }
                                    else if (val.Value is GH_Time time)
                                    {
                                        vals[i] = time;
                                    }
                                }
                            }
                            ++i;
                        }
                        // A second record with the same ComponentId makes Add throw
                        // ArgumentException, which is reported as Failed.
                        Values.Add(record.ComponentId, vals.ToList());
                    }
                }
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, ex.Message, ex);
            }
        }

        /// <summary>
        /// Writes in a fixed order: the attribute list, then each row into its record, then the
        /// records, then the settings. A row whose id is missing from Records raises
        /// KeyNotFoundException, which becomes AF_CD_Exception.
        /// </summary>
        internal void Synchronize()
        {
            try
            {
                APIDataSet.UpdateAttributes(Attributes.Select(p => p.APIAttribute).ToList());

                foreach (KeyValuePair<Guid, List<IGH_Goo>> kvp in Values)
                {
                    // Each row is converted together with the current Attributes list before it is
                    // stored in the record.
                    Records[kvp.Key].UpdateValues(GH_Utils.GetValues(kvp.Value, Attributes));
                }

                APIDataSet.UpdateRecords(Records, false);
                APIDataSet.ApplySettings(GetAPIDataSetSettings());
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Passes HasUserStrings from Settings on, as ToAPIDataSetSettings does.
        /// </summary>
        private APIDataSetSettings GetAPIDataSetSettings()
        {
            return AntFarmAPI.DataSetSettingsNew(Constants.GetKey(), Settings.ObjectFilter, Settings.IsClosed.Value, new APIColour(Settings.Colour), Settings.RowHeight.Value, Settings.HasUserStrings.Value);
        }

        /// <summary>
        /// Baking gives the objects new ids, so each record and its Values entry are re-keyed under
        /// the new id (the geometry takes it when baked) and keep their values.
        /// </summary>
        internal void Bake(RhinoDoc doc, ObjectAttributes att)
        {
            // Only geometry that bakes successfully is re-keyed. For example, if object A bakes as
            // B, then Records[A] and Values[A] move to key B. Failed bakes keep their old id.
            foreach (AF_CD_Geometry geo in Geometry)
            {
                Guid previousId = geo.Id;
                if (geo.BakeGeometry(doc, att, out Guid newId))
                {
                    // The record is read before it is removed, so its values can be copied into
                    // the new record.
                    APIRecord record = Records[previousId];
                    if (Records.Remove(previousId))
                    {
                        Records.Add(newId, AntFarmAPI.RecordNew(newId, record.Values));
                        List<IGH_Goo> values = Values[previousId];
                        Values.Remove(previousId);
                        Values.Add(newId, values);
                    }
                }
            }
            // All re-keyed records are pushed to the API in a single call after the loop.
            APIDataSet.UpdateRecords(Records, false);
        }
        #endregion

        #region Interfaces

        /// <summary>
        /// Always reports valid, and IsValidWhyNot is empty to match.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public string TypeName
        {
            get
            {
                return "AntFarm DataSet";
            }
        }

        public string TypeDescription
        {
            get
            {
                return "AntFarm DataSet";
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Every Grasshopper copy therefore shares Records, Values and Geometry, so a change made
        /// through one copy is visible in all of them.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            // Like a ref
            return this;
        }

        public override string ToString()
        {
            // Produces text such as "AntFarm DataSet|DataSetName:Rooms|Attributes:3|Records:12".
            return "AntFarm DataSet|DataSetName:"+ Name + "|Attributes:" + Attributes.Count.ToString()+"|Records:" + Records.Count.ToString();
        }

        #region Bakers
        public IGH_GooProxy EmitProxy()
        {
            return null;
        }

        /// <summary>
        /// Any cast into this type returns false, which rejects every value that is not already an
        /// AF_CD_DataSet.
        /// </summary>
        public bool CastFrom(object source)
        {
            return false;
        }

        /// <summary>
        /// No conversion out of this type is offered, and target is set to its default.
        /// </summary>
        public bool CastTo<T>(out T target)
        {
            target = default(T);
            return false;
        }

        public object ScriptVariable()
        {
            return this;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Both Write and Read return false, so nothing is stored in or restored from a document.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            return false;
        }

        public bool Read(GH_IReader reader)
        {
            return false;
        }
        #endregion
        #endregion
    }
}
