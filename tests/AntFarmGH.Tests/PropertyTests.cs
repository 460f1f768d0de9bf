/*
 * Exercises New Property and Get Property together with New Property Type. It covers conversion of
 * values to a type's base type, matching of property types to names by branch, and the errors for
 * bad values or conflicting types. Most tests wire a type into a property constructor's input 1,
 * feed names on input 0 and values on input 2, solve, and read outputs or errors. Some bake a type
 * so AntFarm's store holds it, then read it through AntFarmAPI with Constants.GetKey.
 * MakeProperties also supplies ready properties to ElementTests.
 */
using System.Drawing;
using AntFarm.API;
using AntFarm.API.Types;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace AntFarmGH.Tests
{
    public class PropertyTests
    {
        /// <summary>Properties of those names, each of its own String type, made by New Property Type and New Property.</summary>
        internal static List<AF_CD_Property> MakeProperties(params string[] names)
        {
            // Uses its own GH_Document rather than the canvas one, so the helper adds nothing to
            // the calling test's document.
            var doc = new GH_Document();
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            // Each name gets its own unique type name, so the properties never share a type and
            // repeated calls do not collide in AntFarm's store. Names and types are each fed as
            // one branch, so property i pairs with type i.
            doc.Feed(type, 0, names.Select(n => (object)Harness.Unique("T")).ToArray());
            var property = doc.Add(new AF_GH_PropertyConstruct());
            doc.Feed(property, 0, names);
            Harness.Wire(type, 0, property, 1);
            doc.NewSolution(true);
            return property.Out<AF_CD_Property>(0);
        }

        [Fact]
        public void NewPropertyConvertsValuesToTheBaseTypeAndRejectsOthers()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(type, 0, Harness.Unique("Count"));
            // Clicking Int in the context menu sets the base type that New Property then converts
            // values with.
            type.Click("Int");
            AF_GH_PropertyConstruct NewProperty(object value)
            {
                var property = doc.Add(new AF_GH_PropertyConstruct());
                doc.Feed(property, 0, "Doors");
                Harness.Wire(type, 0, property, 1);
                doc.Feed(property, 2, value);
                return property;
            }
            // The value "3" parses as an int and "three" does not. Both use the same type and the
            // same solution, so only the value differs.
            var good = NewProperty("3");
            var bad = NewProperty("three");
            doc.NewSolution(true);

            var made = Assert.Single(good.Out<AF_CD_Property>(0));
            // Both the API value and the Grasshopper value hold the converted integer 3, not the
            // text.
            Assert.Equal(3, made.APIProperty.Value);
            Assert.Equal(3, Assert.IsType<GH_Integer>(made.Value).Value);
            Assert.Empty(good.Errors());
            Assert.Equal(new[] { "Property values casting error." }, bad.Errors());
        }

        [Fact]
        public void NewPropertyConvertsWithTheBaseTypeJustChosenForAStoredType()
        {
            // A unique name means the store holds no earlier type of this name.
            var name = Harness.Unique("Paint");
            var doc = Harness.NewDocument();
            var byMenu = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(byMenu, 0, name);
            doc.NewSolution(true);
            // Baking stores the type in AntFarm. Idle is raised before reading, so work waiting on
            // Rhino's idle event has run. The stored base type is String, as no menu choice was
            // made.
            byMenu.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
            Rhino.RhinoApp.RaiseIdle();
            Assert.Equal(APIPropertyBaseType.String, AntFarmAPI.PropertyTypeGet(Constants.GetKey(), name).BaseType);

            // This second type has the same name but gets Colour on its base-type input, while the
            // store holds String.
            var byInput = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(byInput, 0, name);
            doc.Feed(byInput, 1, "Colour");
            var properties = new[] { byMenu, byInput }.Select(type =>
            {
                var property = doc.Add(new AF_GH_PropertyConstruct());
                doc.Feed(property, 0, "Wall");
                Harness.Wire(type, 0, property, 1);
                doc.Feed(property, 2, Color.Red);
                return property;
            }).ToList();
            doc.NewSolution(true);
            // The first constructor is switched to Colour after the solution. Both properties must
            // end up with colour values, so conversion follows the base type just chosen, not the
            // String held in the store.
            byMenu.Click("Colour");

            Assert.All(properties, p => Assert.Equal(Color.Red.ToArgb(),
                Assert.IsType<GH_Colour>(Assert.Single(p.Out<AF_CD_Property>(0)).Value).Value.ToArgb()));
        }

        [Fact]
        public void GetPropertyGivesNamesTypesAndValuesByBranch()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            // Two branches with one type each, set to Float. The value 1.5 arrives as a number and
            // "2.5" as text, and both must come out as GH_Number.
            doc.FeedTree(type, 0, (new GH_Path(0), new object[] { Harness.Unique("A") }), (new GH_Path(1), new object[] { Harness.Unique("B") }));
            type.Click("Float");
            var property = doc.Add(new AF_GH_PropertyConstruct());
            doc.FeedTree(property, 0, (new GH_Path(0), new object[] { "a" }), (new GH_Path(1), new object[] { "b" }));
            Harness.Wire(type, 0, property, 1);
            doc.FeedTree(property, 2, (new GH_Path(0), new object[] { 1.5 }), (new GH_Path(1), new object[] { "2.5" }));
            var get = doc.Add(new AF_GH_PropertyDeconstruct());
            Harness.Wire(property, 0, get, 0);
            doc.NewSolution(true);

            var types = type.Out<AF_CD_PropertyType>(0);
            // For each path i, Get Property's outputs 1, 2 and 3 (name, type, value) are checked
            // against branch i. types[path] works because each type branch holds one type, in path
            // order.
            foreach (var (path, name, value) in new[] { (0, "a", 1.5), (1, "b", 2.5) })
            {
                Assert.Equal(name, Assert.Single(get.Tree(1).get_Branch(new GH_Path(path))).ToString());
                Assert.Equal(types[path].Name, ((AF_CD_PropertyType)Assert.Single(get.Tree(2).get_Branch(new GH_Path(path)))).Name);
                Assert.Equal(value, ((GH_Number)Assert.Single(get.Tree(3).get_Branch(new GH_Path(path)))).Value);
            }
        }

        [Fact]
        public void NewPropertyWithFewerValueBranchesThanNamesLeavesTheRestWithoutValue()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(type, 0, Harness.Unique("Note"));
            var property = doc.Add(new AF_GH_PropertyConstruct());
            // There are two name branches but only one value: a gets "x", b gets null, and this is
            // not an error.
            doc.FeedTree(property, 0, (new GH_Path(0), new object[] { "a" }), (new GH_Path(1), new object[] { "b" }));
            Harness.Wire(type, 0, property, 1);
            doc.Feed(property, 2, "x");
            doc.NewSolution(true);

            Assert.Equal(new[] { "x", null }, property.Out<AF_CD_Property>(0).Select(p => p.APIProperty.Value as string));
            Assert.Empty(property.Errors());
        }

        /// <summary>
        /// Builds a property constructor with name p on {0} and q on {1}, fed the given type
        /// branches. It returns any errors followed by the type name chosen for each property.
        /// </summary>
        private static string[] TypesFound(GH_Document doc, params (GH_Path, object[])[] types)
        {
            var property = doc.Add(new AF_GH_PropertyConstruct());
            doc.FeedTree(property, 0, (new GH_Path(0), new object[] { "p" }), (new GH_Path(1), new object[] { "q" }));
            doc.FeedTree(property, 1, types);
            doc.NewSolution(false);
            return property.Errors().Concat(property.Out<AF_CD_Property>(0).Select(p => p.PropertyType.Name)).ToArray();
        }

        [Fact]
        public void NewPropertyMatchesTypesBySamePathThenIndexThenSingle()
        {
            var doc = Harness.NewDocument();
            var maker = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.Feed(maker, 0, Harness.Unique("A"), Harness.Unique("B"));
            doc.NewSolution(true);
            var (a, b) = (maker.Out<AF_CD_PropertyType>(0)[0], maker.Out<AF_CD_PropertyType>(0)[1]);

            // The paths {0} and {1} exist on both inputs, so {0} takes b and {1} takes a, whatever
            // order they were fed in.
            Assert.Equal(new[] { b.Name, a.Name }, TypesFound(doc, (new GH_Path(1), new object[] { a }), (new GH_Path(0), new object[] { b })));
            // No path matches, so branches pair by index: the first goes to p, the second to q.
            Assert.Equal(new[] { a.Name, b.Name }, TypesFound(doc, (new GH_Path(7), new object[] { a }), (new GH_Path(8), new object[] { b })));
            // A single branch with a single type serves every name.
            Assert.Equal(new[] { a.Name, a.Name }, TypesFound(doc, (new GH_Path(7), new object[] { a })));
            // One branch holding two types fits none of the rules and is reported as an error.
            Assert.Equal(new[] { "Input 'Property Type' of wrong type or data count mismatch." },
                TypesFound(doc, (new GH_Path(7), new object[] { a, b })));
        }

        [Fact]
        public void PropertyTypesOfOneNameAndIdMustShareTheirBaseType()
        {
            var doc = Harness.NewDocument();
            // The type is created directly through AntFarmAPI as Int and wrapped twice. Update
            // then sets the second wrapper's base type to Float, so both wrappers share a name but
            // not a base type.
            var api = AntFarmAPI.PropertyTypeNew(Constants.GetKey(), Harness.Unique("T"), APIPropertyBaseType.Int);
            var asInt = new AF_CD_PropertyType(api);
            var asFloat = new AF_CD_PropertyType(api);
            asFloat.Update(new AF_CD_PropertyBaseType(APIPropertyBaseType.Float));
            var otherId = new AF_CD_PropertyType(AntFarmAPI.PropertyTypeNew(Constants.GetKey(), api.Name, APIPropertyBaseType.Float));

            // Mixing the Int and Float wrappers of the one API type is refused.
            Assert.Equal(new[] { "PropertyTypes can not be of same name and different type." },
                TypesFound(doc, (new GH_Path(0), new object[] { asInt }), (new GH_Path(1), new object[] { asFloat })));
            // otherId is created separately with the same name and Float. Mixing it with asInt
            // gives no error, and both properties report that name.
            Assert.Equal(new[] { api.Name, api.Name },
                TypesFound(doc, (new GH_Path(0), new object[] { asInt }), (new GH_Path(1), new object[] { otherId })));
        }
    }
}
