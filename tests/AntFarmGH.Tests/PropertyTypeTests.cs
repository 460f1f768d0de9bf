/*
 * Checks New Property Type, Get Property Type and List Property Types. It covers the base type a
 * type gets from its menu, from text input or from another type's base type, and how that is
 * stored in AntFarm and read back. It also checks that the base type survives GH_Chunk
 * serialization and is applied per branch. The last test runs in a new application domain through
 * Harness.InNewDomain, so the store starts empty there.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using AntFarm.API;
using AntFarm.API.Types;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace AntFarmGH.Tests
{
    public class PropertyTypeTests
    {
        [Fact]
        public void NewPropertyTypeStoresTheBaseTypeFromMenuOrInput()
        {
            var doc = Harness.NewDocument();
            var list = doc.Add(new AF_GH_PropertyTypeList());
            var byMenu = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(byMenu, 0, Harness.Unique("Storeys"));
            var byText = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(byText, 0, Harness.Unique("Height"));
            doc.Feed(byText, 1, "Float");
            var get = doc.Add(new AF_GH_PropertyTypeDeconstruct());
            Harness.Wire(byMenu, 0, get, 0);
            var byBaseType = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(byBaseType, 0, Harness.Unique("Rooms"));
            // Get's output 2, the base type of byMenu, feeds byBaseType's base-type input, so
            // byBaseType follows whatever byMenu holds.
            Harness.Wire(get, 2, byBaseType, 1);
            // The menu choice is made before solving, so byMenu is Int and byBaseType receives Int
            // through the wire.
            byMenu.Click("Int");
            doc.NewSolution(true);

            var chosen = new[] { byMenu, byText, byBaseType }
                .Select(c => (Assert.Single(c.Out<AF_CD_PropertyType>(0)).Name, c)).ToList();
            foreach (var (_, component) in chosen)
                component.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
            Rhino.RhinoApp.RaiseIdle();

            var stored = chosen.Select(n => AntFarmAPI.PropertyTypeGet(Constants.GetKey(), n.Name).BaseType).ToArray();
            // Expected: Int from the menu, Float from the text, and Int carried over the wire.
            Assert.Equal(new[] { APIPropertyBaseType.Int, APIPropertyBaseType.Float, APIPropertyBaseType.Int }, stored);
            // Assert.Subset takes the superset first: every chosen name must be among the stored
            // names, and likewise among the List Property Types output.
            Assert.Subset(new HashSet<string>(AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), true)),
                new HashSet<string>(chosen.Select(n => n.Name)));
            Assert.Subset(new HashSet<string>(list.Out<AF_CD_PropertyType>(0).Select(t => t.Name)),
                new HashSet<string>(chosen.Select(n => n.Name)));

            // Writing and then reading a chunk carries the menu's base type to a fresh component
            // that is in no document.
            var chunk = new GH_Chunk();
            byMenu.Write(chunk);
            var read = new AF_GH_PropertyTypeConstruct();
            read.Read(chunk);
            Assert.Equal(APIPropertyBaseType.Int, read.PropertyBaseType.BaseType);

            // Stored bytes of any other type are refused, not made.
            var stream = new MemoryStream();
            // A BinaryFormatter payload of a List<string> is placed under the PropertyBaseType
            // key. Reading it must throw a SerializationException.
            new BinaryFormatter().Serialize(stream, new List<string> { "Int" });
            var other = new GH_Chunk();
            other.SetByteArray("PropertyBaseType", stream.ToArray());
            Assert.Throws<SerializationException>(() => new AF_GH_PropertyTypeConstruct().Read(other));
        }

        [Fact]
        public void NewPropertyTypeGivesEachBranchItsOwnSingleBaseType()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.FeedTree(type, 0, (new GH_Path(0), new object[] { Harness.Unique("A") }), (new GH_Path(1), new object[] { Harness.Unique("B"), Harness.Unique("C") }));
            // Branch {1} holds two names but only one base-type text; both names take Float.
            doc.FeedTree(type, 1, (new GH_Path(0), new object[] { "Int" }), (new GH_Path(1), new object[] { "Float" }));
            doc.NewSolution(true);

            Assert.Equal(new[] { APIPropertyBaseType.Int, APIPropertyBaseType.Float, APIPropertyBaseType.Float },
                type.Out<AF_CD_PropertyType>(0).Select(t => t.PropertyBaseType.BaseType).ToArray());
        }

        [Fact]
        public void GetPropertyTypeGivesNamesAndBaseTypesByBranch()
        {
            var doc = Harness.NewDocument();
            var (a, b, c) = (Harness.Unique("A"), Harness.Unique("B"), Harness.Unique("C"));
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.FeedTree(type, 0, (new GH_Path(0), new object[] { a, b }), (new GH_Path(1), new object[] { c }));
            // DateTime, chosen from the menu, applies to all three names across both branches.
            type.Click("DateTime");
            var get = doc.Add(new AF_GH_PropertyTypeDeconstruct());
            Harness.Wire(type, 0, get, 0);
            doc.NewSolution(true);

            Assert.Equal(new object[] { a, b }, get.Tree(1).get_Branch(new GH_Path(0)).Cast<object>().Select(s => s.ToString()));
            Assert.Equal(new object[] { c }, get.Tree(1).get_Branch(new GH_Path(1)).Cast<object>().Select(s => s.ToString()));
            Assert.All(get.Out<AF_CD_PropertyBaseType>(2), t => Assert.Equal(APIPropertyBaseType.DateTime, t.BaseType));
            // A count of 3 shows one base-type item per name, not one per branch.
            Assert.Equal(3, get.Tree(2).DataCount);

            // Text that is no property type comes in as a null item: the good ones are passed on and
            // recorded, and the next expiry releases them without reaching the null.
            var mixed = doc.Add(new AF_GH_PropertyTypeDeconstruct());
            // The text's source is attached before the wire, so the null it becomes is the first
            // of the four items on input 0.
            doc.Feed(mixed, 0, "oops");
            Harness.Wire(type, 0, mixed, 0);
            doc.NewSolution(true);
            Assert.Equal(new object[] { a, b, c }, mixed.Out<GH_String>(1).Select(s => s.Value));
            Assert.Equal(new[] { true, false, false, false }, mixed.Tree(0).AllData(false).Cast<object>().Select(t => t == null).ToArray());
            // Only the three good types are recorded, not the null.
            Assert.Equal(3, mixed.CurrentUsedPropertyTypes.DataCount);
            // Nothing is checked after this call; an exception from it would fail the test.
            mixed.ExpireSolution(true);
        }

        /// <summary>
        /// The check is kept in a separate static method so that it can be handed across as a
        /// CrossAppDomainDelegate.
        /// </summary>
        [Fact]
        public void ListPropertyTypesReportsAnEmptyStore() => Harness.InNewDomain(ListInEmptyStore);

        private static void ListInEmptyStore()
        {
            var doc = new GH_Document();
            var list = new AF_GH_PropertyTypeList();
            doc.AddObject(list, false);
            doc.NewSolution(true);
            // With nothing in the store, the list must report exactly this one error.
            Assert.Equal(new[] { "No Property Types in AntFarm!" }, list.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
