/*
 * Checks the data set components. A data set is baked and stored with its values keyed by the ids
 * of the new Rhino objects. Geometry and values are matched to data sets by tree path or by index.
 * Repeated attribute names and a wrong name input are reported as errors. A committed set read
 * back carries computed area values. The list component remarks on an empty store, and the
 * geometry deconstruct keeps branch paths.
 */
using AntFarm.API;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace AntFarmGH.Tests
{
    public class DataSetTests
    {
        static readonly Point3d O = new Point3d(0, 0, 0), P = new Point3d(4, 3, 0), Q = new Point3d(9, 9, 0);

        /// <summary>A New Attribute fed with names and type names, both at {0}.</summary>
        static AF_GH_AttributeConstruct Attributes(GH_Document doc, params string[] namesThenTypes)
        {
            var attributes = doc.Add(new AF_GH_AttributeConstruct());
            int n = namesThenTypes.Length / 2;
            doc.Feed(attributes, 0, namesThenTypes.Take(n).ToArray());
            doc.Feed(attributes, 1, namesThenTypes.Skip(n).ToArray());
            return attributes;
        }

        /// <summary>Each data set's values, geometry by geometry.</summary>
        static List<string> Rows(GH_Component dataSets)
            => dataSets.Out<AF_CD_DataSet>(0).Select(d => string.Join(" ", d.Geometry.Select(g => string.Join(",", d.Values[g.Id])))).ToList();

        /// <summary>
        /// Ids present before the bake are recorded, so that after the idle commit only the newly
        /// added objects are returned.
        /// </summary>
        static List<RhinoObject> Bake(GH_Component component)
        {
            var before = RhinoDoc.ActiveDoc.Objects.Select(o => o.Id).ToList();
            component.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
            RhinoApp.RaiseIdle();
            return RhinoDoc.ActiveDoc.Objects.Where(o => !before.Contains(o.Id)).ToList();
        }

        [Fact]
        public void NewDataSetIsBakedAndStoredUnderTheNewObjectIds()
        {
            var doc = Harness.NewDocument();
            var name = Harness.Unique("Rooms");
            var dataSet = doc.Add(new AF_GH_DataSetConstruct());
            doc.Feed(dataSet, 0, name);
            Harness.Wire(Attributes(doc, "Room", "Text"), 0, dataSet, 2);
            doc.Feed(dataSet, 3, O, P);
            // Two points and one attribute give one data set with one value per point, in the same
            // order.
            doc.Feed(dataSet, 4, "Kitchen", "Bath");
            doc.NewSolution(true);

            var made = Assert.Single(dataSet.Out<AF_CD_DataSet>(0));
            Assert.Equal("Room", Assert.Single(made.Attributes).Name);
            Assert.Equal(new[] { "Kitchen Bath" }, Rows(dataSet));

            var baked = Bake(dataSet);
            // The baked data set keys its values by the new ids too, so it synchronizes again.
            Assert.Equal(baked.Select(o => o.Id).OrderBy(id => id), made.Values.Keys.OrderBy(id => id));
            // The values are keyed by the baked ids, so synchronizing writes records under those
            // ids.
            made.Synchronize();
            var records = AntFarmAPI.DataSetGet(Constants.GetKey(), name).GetRecords();
            Assert.Equal(baked.Select(o => o.Id).OrderBy(id => id), records.Keys.OrderBy(id => id));
            // Each point's location finds its baked object, and that object's record holds the
            // matching room.
            foreach (var (at, room) in new[] { (O, "Kitchen"), (P, "Bath") })
                Assert.Equal(room, records[baked.Single(o => ((Rhino.Geometry.Point)o.Geometry).Location.Equals(at)).Id].Values.Values.Single());
        }

        [Fact]
        public void NewDataSetMatchesGeometryAndValuesByPath()
        {
            var doc = Harness.NewDocument();
            // Two data sets; geometry by the attribute path before the index, values at the path or path+{i}.
            var byPath = doc.Add(new AF_GH_DataSetConstruct());
            doc.Feed(byPath, 0, Harness.Unique("A"), Harness.Unique("B"));
            var attributes = doc.Add(new AF_GH_AttributeConstruct());
            doc.FeedTree(attributes, 0, (new GH_Path(0), new object[] { "Room" }), (new GH_Path(1), new object[] { "Room" }));
            doc.FeedTree(attributes, 1, (new GH_Path(0), new object[] { "Text" }), (new GH_Path(1), new object[] { "Text" }));
            Harness.Wire(attributes, 0, byPath, 2);
            // The {1} branch is fed first, yet Q still goes to the second data set, because
            // geometry is matched by path and not by feed order.
            doc.FeedTree(byPath, 3, (new GH_Path(1), new object[] { Q }), (new GH_Path(0), new object[] { O, P }));
            doc.FeedTree(byPath, 4, (new GH_Path(0, 0), new object[] { "x" }), (new GH_Path(0, 1), new object[] { "y" }), (new GH_Path(1), new object[] { "z" }));
            // One data set; geometry by index, and one value list as long as the attributes goes to every geometry.
            var byIndex = doc.Add(new AF_GH_DataSetConstruct());
            doc.Feed(byIndex, 0, Harness.Unique("C"));
            Harness.Wire(Attributes(doc, "Room", "Note", "Text", "Text"), 0, byIndex, 2);
            doc.FeedTree(byIndex, 3, (new GH_Path(7), new object[] { O, P, Q }));
            doc.Feed(byIndex, 4, "a", "b");

            doc.NewSolution(true);

            Assert.Equal(new[] { "x y", "z" }, Rows(byPath));
            // Branch {7} matches no attribute path. The single data set takes all three points,
            // and each gets the two values.
            Assert.Equal(new[] { "a,b a,b a,b" }, Rows(byIndex));
        }

        [Fact]
        public void NewDataSetRejectsRepeatedAttributeNamesAndWrongDataSetInput()
        {
            var doc = Harness.NewDocument();
            var repeated = doc.Add(new AF_GH_DataSetConstruct());
            var name = Harness.Unique("Twice");
            doc.Feed(repeated, 0, name);
            Harness.Wire(Attributes(doc, "Room", "Text"), 0, repeated, 2);
            // Two attribute components both named Room feed the same input, which gives the
            // repeated-name error below.
            Harness.Wire(Attributes(doc, "Room", "Text"), 0, repeated, 2);
            var wrong = doc.Add(new AF_GH_DataSetConstruct());
            // A number in place of a data set name gives the wrong-input error.
            doc.Feed(wrong, 0, 5);

            doc.NewSolution(true);

            Assert.Equal($"Attributes must be of unique name (DataSet: '{name}').", Assert.Single(repeated.Errors()));
            Assert.Equal("Wrong 'DataSet' input data.", Assert.Single(wrong.Errors()));
        }

        [Fact]
        public void GetDataSetGivesTheCommittedDataSetWithGeometricValues()
        {
            var doc = Harness.NewDocument();
            var name = Harness.Unique("Areas");
            var settings = doc.Add(new AF_GH_DataSetSettingConstruct());
            // Input 3 switches on user strings. The read-back setting below must keep this.
            doc.Feed(settings, 3, true);
            var area = doc.Add(new AF_GH_AttributeTypeConstruct());
            area.Click("Area");
            var attributes = doc.Add(new AF_GH_AttributeConstruct());
            doc.Feed(attributes, 0, "Room", "Area");
            doc.Feed(attributes, 1, "Text");
            Harness.Wire(area, 0, attributes, 1);
            var dataSet = doc.Add(new AF_GH_DataSetConstruct());
            doc.Feed(dataSet, 0, name);
            Harness.Wire(settings, 0, dataSet, 1);
            Harness.Wire(attributes, 0, dataSet, 2);
            // A closed 4 by 4 square has area 16. The 1 by 2 by 3 box has surface area 2·(2+3+6) =
            // 22. These are the Area values expected below.
            var square = new PolylineCurve(new[] { O, new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), O });
            doc.Feed(dataSet, 3, square, new Box(new BoundingBox(O, new Point3d(1, 2, 3))).ToBrep());
            doc.Feed(dataSet, 4, "Square", "Box");
            doc.NewSolution(true);
            Bake(dataSet);

            var list = doc.Add(new AF_GH_DataSetList());
            doc.NewSolution(false);
            var get = doc.Add(new AF_GH_DataSetDeconstruct());
            // The get component is fed the committed data set from the list, found by name, not
            // the construct's output.
            doc.Feed(get, 0, list.Out<AF_CD_DataSet>(0).Single(d => d.Name == name));
            doc.NewSolution(false);

            Assert.Equal(name, get.Out<GH_String>(1).Single().Value);
            Assert.True(get.Out<AF_CD_DataSetSettings>(2).Single().HasUserStrings.Value);
            Assert.Equal(new[] { "Room", "Area" }, get.Out<AF_CD_Attribute>(3).Select(a => a.Name));
            Assert.Equal(2, get.Tree(4).DataCount);
            var values = get.Tree(5);
            // Each geometry has its own branch of Room and Area values. The branches are sorted so
            // the check does not depend on branch order.
            Assert.Equal(new[] { "Box 22", "Square 16" }, values.Paths.Select(p => string.Join(" ", values.get_Branch(p).Cast<object>())).OrderBy(v => v));
        }

        [Fact]
        public void ListDataSetsRemarksOnAnEmptyStore() => Harness.InNewDomain(ListOnEmptyStore);

        static void ListOnEmptyStore()
        {
            var doc = new GH_Document();
            var list = new AF_GH_DataSetList();
            doc.AddObject(list, false);
            doc.NewSolution(true);
            // An empty store gives a remark here, not a warning as the category list does, and no
            // data sets.
            Assert.Equal("No DataSets in AntFarm!", Assert.Single(list.RuntimeMessages(GH_RuntimeMessageLevel.Remark)));
            Assert.Equal(0, list.Tree(0).DataCount);
        }

        [Fact]
        public void DeconstructGeometryKeepsEachBranchPath()
        {
            var doc = Harness.NewDocument();
            var geometry = doc.Add(new AF_GH_AFCDGeometryDeconstruct());
            // Paths {0;2} and {1} hold one and two points. The output must keep these paths and
            // not renumber them.
            doc.FeedTree(geometry, 0, (new GH_Path(0, 2), new object[] { O }), (new GH_Path(1), new object[] { P, Q }));

            doc.NewSolution(true);

            var tree = geometry.Tree(0);
            Assert.Equal(new[] { "{0;2}", "{1}" }, tree.Paths.Select(p => p.ToString()));
            Assert.Equal(O, ((GH_Point)tree.get_Branch(new GH_Path(0, 2))[0]).Value);
            Assert.Equal(new[] { P, Q }, tree.get_Branch(new GH_Path(1)).Cast<GH_Point>().Select(g => g.Value));
        }
    }
}
