/*
 * Builds AntFarm DataSets from Grasshopper inputs. Each item of the DataSet input is either a name
 * or an existing DataSet, and it is copied or created through AF_GH_Context. The DataSet is then
 * filled with the attribute, geometry and value branches matched to it by path or by index.
 * GetRecordPairs turns the values of each geometry item into an APIRecord keyed by its component
 * id, and Update writes attributes, geometry, values and records into the DataSet. Built DataSets
 * go to CurrentUsedDataSets and the output, baking commits them through
 * AF_GH_Context.DataSetCommit, and a DataSetRemoved event from the API expires the solution so it
 * runs again.
 */
using AntFarm.API;
using AntFarm.API.Events;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AntFarmGH.Components
{
    [Serializable]
    public class AF_GH_DataSetConstruct : AF_GH_AbstractComponentDataSet
    {
        public AF_GH_DataSetConstruct() :
            base("AntFarm - New DataSet", "AFDSNew", "Create a new DataSet in AntFarm", GrasshopperCategories.AntFarm.ToString(), "  " + GrasshopperSubCategories.DataSet.ToString())
        {
            ShouldBake = true;
            // Removing before adding keeps this instance's handler subscribed once, since
            // delegates with the same target and method compare equal.
            AntFarmAPI.DataEventHandler -= new APIEvent.APIEventHandler(OnAPIDataEvent);
            AntFarmAPI.DataEventHandler += new APIEvent.APIEventHandler(OnAPIDataEvent);
        }


        #region ' Events '

        private void OnAPIDataEvent(object sender, APIEventArgs e)
        {
            // Only removals trigger a rerun; other data events are ignored by this component.
            if (e.EventType == APIEventType.DataSetRemoved)
            {
                // Passing true asks Grasshopper to recompute right away, so the component solves
                // again against the DataSets the API now holds.
                ExpireSolution(true);
            }
        }

        #endregion


        #region ' Input and output '

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("DataSet", "D", "AntFarm DataSet or DataSetName", GH_ParamAccess.list);
            pManager.AddParameter(new AF_CD_DataSetSettingsParameter(), "Setting", "S", "AntFarm DataSet Setting", GH_ParamAccess.list);
            pManager.AddParameter(new AF_CD_AttributeParameter(), "Attribute", "A", "AntFarm Attribute", GH_ParamAccess.tree);
            pManager.AddParameter(new AF_CD_GeometryParameter(), "Geometry", "G", "Geometry stored in AntFarm DataSet", GH_ParamAccess.tree);
            pManager.AddGenericParameter("Values", "V", "Values stored in AntFarm DataSet", GH_ParamAccess.tree);

            // Only the DataSet input is required; the others may be left empty and then give empty
            // trees or lists.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_DataSetParameter(), "DataSet", "D", "AntFarm DataSet", GH_ParamAccess.tree);
            pManager.AddParameter(new AF_CD_GeometryParameter(), "Geometry", "G", "Geometry stored in AntFarm DataSet", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                var datasets = new List<IGH_Goo>();
                var settings = new List<AF_CD_DataSetSettings>();

                // Without DataSet input nothing is built and both outputs stay empty.
                if (!DA.GetDataList(0, datasets))
                    return;
                DA.GetDataList(1, settings);


                DA.GetDataTree(2, out Grasshopper.Kernel.Data.GH_Structure<AF_CD_Attribute> AFTreeAtt);
                DA.GetDataTree(3, out Grasshopper.Kernel.Data.GH_Structure<AF_CD_Geometry> AFTreeGeo);
                DA.GetDataTree(4, out Grasshopper.Kernel.Data.GH_Structure<IGH_Goo> AFTreeVal);


                var attributes = new List<AF_CD_Attribute>();
                for (var i = 0; i < datasets.Count; i++)
                {
                    var setting_use = new AF_CD_DataSetSettings();
                    // Settings pair with DataSets by index, and a missing or null entry falls back
                    // to default settings. For example, three DataSets with one setting give
                    // DataSets 1 and 2 the defaults.
                    if (settings.Count > i && settings[i] != null)
                    {
                        setting_use = settings[i];
                    }


                    AF_CD_DataSet AFDataSet;
                    if (datasets[i] is GH_String goo_ds)
                    {
                        // A name the API already knows is copied under the chosen settings, while
                        // an unknown name creates a new DataSet.
                        if (AntFarmAPI.DataSetGetNames(Constants.GetKey(), true).Contains(goo_ds.Value))
                        {
                            AFDataSet = AF_GH_Context.DataSetCopy(goo_ds.Value, setting_use, this);
                        }
                        else
                        {
                            AFDataSet = AF_GH_Context.DataSetCreate(goo_ds.Value, setting_use, this);
                        }
                    }
                    else if (datasets[i] is AF_CD_DataSet goo_cd_ds)
                    {
                        AFDataSet = AF_GH_Context.DataSetCopy(goo_cd_ds.Name, setting_use, this);
                    }
                    else
                    {
                        // Any other input type aborts the whole solve, and the catch below reports
                        // it as a runtime message.
                        throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Wrong 'DataSet' input data.");
                    }


                    // The branch path for DataSet i defaults to {i}. It is replaced by the i-th
                    // attribute path when the attribute tree has one, and geometry and values are
                    // then looked up by this path.
                    var path = new Grasshopper.Kernel.Data.GH_Path(i);
                    List<AF_CD_Attribute> AFAttributes = new List<AF_CD_Attribute>();
                    if (AFTreeAtt.PathCount > i)
                    {
                        path = AFTreeAtt.Paths[i];
                        AFAttributes = AFTreeAtt.get_DataList(path);
                        // Compares the count of names with the count of distinct names. For
                        // example, attributes named a, b, a give 3 against 2 and throw.
                        if (AFAttributes.Select(a => a.Name).Count() != AFAttributes.Select(a => a.Name).ToList().Distinct().Count())
                        {
                            throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Attributes must be of unique name (DataSet: '" + AFDataSet.Name + "').");
                        }
                        // Attributes from all DataSets are gathered here for the category check
                        // after the loop.
                        attributes.AddRange(AFAttributes);
                    }

                    var pIndex = 0;
                    var AFGeometry = new List<AF_CD_Geometry>();
                    // Geometry is matched in order of preference. First comes the branch at the
                    // same path as the attributes. Next is the i-th branch by position when there
                    // is one geometry branch per DataSet. Last is the i-th branch when both trees
                    // have equal branch counts and that branch is an ancestor of the attribute
                    // path. If none applies, the DataSet gets no geometry.
                    if (AFTreeGeo.PathCount > i && AFTreeGeo.PathExists(path))
                    {
                        AFGeometry = AFTreeGeo.get_DataList(path);
                    }
                    else if (datasets.Count == AFTreeGeo.PathCount)
                    {
                        var p = AFTreeGeo.Paths[i];
                        AFGeometry = AFTreeGeo.get_DataList(p);
                    }
                    else if (AFTreeGeo.PathCount > i && AFTreeGeo.PathCount == AFTreeAtt.PathCount && AFTreeGeo.Paths[i].IsAncestor(path, ref pIndex))
                    {
                        var p = AFTreeGeo.Paths[i];
                        AFGeometry = AFTreeGeo.get_DataList(p);
                    }

                    // Values and records are keyed by geometry Id, so a DataSet without geometry
                    // gets no records even when values are supplied.
                    var AFValues = GetRecordPairs(AFAttributes, AFGeometry, AFTreeVal, path, out var AFRecords);
                    AFDataSet.Update(AFAttributes, AFGeometry, AFValues, AFRecords);

                    // The DataSet output is taken from this list after the loop.
                    CurrentUsedDataSets.Add(AFDataSet);
                }

                // Checks the attributes of every DataSet together; if it throws, no output is set.
                GH_Utils.CheckUniqueCategoryInAttributes(attributes);

                DA.SetDataList(0, CurrentUsedDataSets);
                // The whole geometry input tree is passed out unchanged, including branches no
                // DataSet used.
                DA.SetDataTree(1, AFTreeGeo);
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
            catch (Exception ex)
            {
                // Any other exception, such as a duplicate key raised in GetRecordPairs, is also
                // shown as a runtime message.
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion


        #region ' Other '

        protected override Bitmap Icon => Properties.Resources.DataSetConstruct;

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }
        internal static Guid ReturnCompId()
        {
            // Fixed id that ties saved definitions to this component; changing it stops existing
            // files from finding it.
            return new Guid("f408dc31-c6be-4e1b-b4ae-ac71a1242a21");
        }

        //Baking
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            try
            {
                // The commit runs only when CanBake allows it, and the target document and
                // attributes are stored on the component before it runs.
                if (CanBake)
                {
                    BakeDocument = doc;
                    BakeAttributes = att;
                    AF_GH_Context.DataSetCommit(this);
                }
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        //Save/load
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

        //Exposure            
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        #endregion

        /// <summary>
        /// Get list of values from Branch path belonging to geometry item
        /// </summary>
        private Dictionary<Guid, List<IGH_Goo>> GetRecordPairs(List<AF_CD_Attribute> attributes, List<AF_CD_Geometry> geometry, GH_Structure<IGH_Goo> values, GH_Path path, out Dictionary<Guid, APIRecord> records)
        {
            var val = new Dictionary<Guid, List<IGH_Goo>>();
            records = new Dictionary<Guid, APIRecord>();
            // Each geometry item gets exactly one value list and one record; with no value
            // branches, both are empty.
            for (var i = 0; i < geometry.Count; i++)
            {
                if (values.PathCount > 0)
                {
                    // With a single value branch, a branch holding one item per geometry item
                    // gives item i to geometry i. A branch holding one item per attribute is
                    // shared whole by every geometry item, and any other length gives nothing. For
                    // example, 4 geometry items, 2 attributes and a branch of 2 values give each
                    // geometry item both values. When the geometry and attribute counts are equal,
                    // the per-geometry reading wins.
                    if (values.PathCount == 1)
                    {
                        var p = values.Paths[0];
                        var v = values.get_DataList(p);
                        var v2 = new List<IGH_Goo>();
                        if (v.Count == geometry.Count)
                            v2 = new List<IGH_Goo>() { v[i] };
                        else if (v.Count == attributes.Count)
                            v2 = v;
                        else
                            v2 = new List<IGH_Goo>();

                        // Dictionary.Add throws on a repeated geometry Id, which ends the solve
                        // through the general catch in SolveInstance.
                        val.Add(geometry[i].Id, v2);
                        // GH_Utils.GetValues builds the record's attribute map from the chosen
                        // values and the DataSet's attributes.
                        var record = AntFarmAPI.RecordNew(geometry[i].Id, GH_Utils.GetValues(v2, attributes));
                        records.Add(record.ComponentId, record);
                    }
                    else
                    {
                        List<IGH_Goo> v;
                        // With several value branches, one branch per geometry item is taken by
                        // position. Otherwise the branch at the DataSet's path is shared by all
                        // items, and failing that the branch at the path extended by the item
                        // index is used, e.g. {0;2} for item 2 of path {0}. If none of these
                        // exists, the list is empty.
                        if (geometry.Count == values.PathCount)
                        {
                            var p = values.Paths[i];
                            v = values.get_DataList(p);
                        }
                        else if (values.PathExists(path))
                        {
                            v = values.get_DataList(path);
                        }
                        else
                        {
                            var newPath = path.AppendElement(i);
                            if (values.PathExists(newPath))
                            {
                                v = values.get_DataList(newPath);
                            }
                            else
                            {
                                v = new List<IGH_Goo>();
                            }
                        }

                        val.Add(geometry[i].Id, v);
                        var record = AntFarmAPI.RecordNew(geometry[i].Id, GH_Utils.GetValues(v, attributes));
                        records.Add(record.ComponentId, record);
                    }
                }
                else
                {
                    val.Add(geometry[i].Id, new List<IGH_Goo>());
                    // Without values, the record carries an empty attribute map.
                    var record = AntFarmAPI.RecordNew(geometry[i].Id, new Dictionary<APIAttribute, object>());
                    records.Add(record.ComponentId, record);
                }
            }

            return val;
        }
    }
}
