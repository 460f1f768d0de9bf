/*
 * Checks the New Element and Get Element components. Each test builds a Grasshopper document,
 * feeds constant inputs into an element constructor and runs a solution. It then reads the output
 * tree or the runtime errors. Names come in on input 0, properties on input 1 and colours on input
 * 2. The tests pin down how names are checked within a branch and how property branches are
 * matched to elements by path. They also check that Get Element's outputs, wired back into a new
 * constructor, rebuild the same elements.
 */
using System.Drawing;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel.Data;
using Xunit;

namespace AntFarmGH.Tests
{
    public class ElementTests
    {
        [Fact]
        public void NewElementBuildsElementsWithPropertiesAndColours()
        {
            var doc = Harness.NewDocument();
            // Assert.Single unwraps the one property and also fails the test if MakeProperties
            // gives more or fewer than one.
            var area = Assert.Single(PropertyTests.MakeProperties("Area"));
            var element = doc.Add(new AF_GH_ElementConstruct());
            // The two names and two colours pair up by index, while the one property is shared:
            // each element must hold that same instance, which is why Assert.Same is used below
            // rather than equality.
            doc.Feed(element, 0, "Kitchen", "Bath");
            doc.Feed(element, 1, area);
            doc.Feed(element, 2, Color.Red, Color.Blue);
            doc.NewSolution(true);

            var made = element.Out<AF_CD_Element>(0);
            Assert.Equal(new[] { "Kitchen", "Bath" }, made.Select(e => e.Name));
            Assert.All(made, e => Assert.Same(area, Assert.Single(e.Properties)));
            // Colours are compared by their ARGB value, so a named colour such as Color.Red
            // matches an unnamed colour with the same channels.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Blue.ToArgb() }, made.Select(e => e.Colour.Value.ToArgb()));
            Assert.Empty(element.Errors());
        }

        [Fact]
        public void NewElementNamesMustBeGivenAndUniqueWithinABranch()
        {
            var doc = Harness.NewDocument();
            // Adds a fresh constructor fed with the given branches, then solves without forcing
            // every object to expire. It returns the errors followed by the made names, so one
            // array shows either the failure or the result.
            string[] Made(params (GH_Path, object[])[] names)
            {
                var element = doc.Add(new AF_GH_ElementConstruct());
                doc.FeedTree(element, 0, names);
                doc.NewSolution(false);
                return element.Errors().Concat(element.Out<AF_CD_Element>(0).Select(e => e.Name)).ToArray();
            }

            // An empty name gives an error and no element.
            Assert.Equal(new[] { "Element with empty name can not be constructed." }, Made((new GH_Path(0), new object[] { "" })));
            // Two equal names in one branch are refused as duplicates.
            Assert.Equal(new[] { "Input 'Element' has duplicate items." }, Made((new GH_Path(0), new object[] { "Hall", "Hall" })));
            // Duplicates count only within one branch: the same name on paths {0} and {1} yields
            // two elements.
            Assert.Equal(new[] { "Hall", "Hall" }, Made((new GH_Path(0), new object[] { "Hall" }), (new GH_Path(1), new object[] { "Hall" })));
        }

        [Fact]
        public void NewElementTakesPropertyBranchPathIndexAndRejectsRepeatedProperties()
        {
            var doc = Harness.NewDocument();
            var (a, b) = (PropertyTests.MakeProperties("A")[0], PropertyTests.MakeProperties("B")[0]);
            var element = doc.Add(new AF_GH_ElementConstruct());
            doc.Feed(element, 0, "Kitchen", "Bath", "Hall");
            // The property branches are given out of order. Element i takes the branch whose path
            // ends in i: {0;0} goes to Kitchen and {0;1} to Bath. Hall, at index 2, has no {0;2}
            // branch and so gets no property.
            doc.FeedTree(element, 1, (new GH_Path(0, 1), new object[] { b }), (new GH_Path(0, 0), new object[] { a }));
            var repeated = doc.Add(new AF_GH_ElementConstruct());
            doc.Feed(repeated, 0, "Kitchen");
            // Two separately made properties both named A arrive in one branch, and the
            // constructor reports them as duplicates on this input.
            doc.Feed(repeated, 1, a, PropertyTests.MakeProperties("A")[0]);
            doc.NewSolution(true);

            var made = element.Out<AF_CD_Element>(0);
            Assert.Same(a, Assert.Single(made[0].Properties));
            Assert.Same(b, Assert.Single(made[1].Properties));
            Assert.Empty(made[2].Properties);
            Assert.Equal(new[] { "Input has duplicate items." }, repeated.Errors());
        }

        [Fact]
        public void GetElementGivesNamesColoursAndPropertiesPerElement()
        {
            var doc = Harness.NewDocument();
            var (a, b) = (PropertyTests.MakeProperties("A")[0], PropertyTests.MakeProperties("B")[0]);
            var element = doc.Add(new AF_GH_ElementConstruct());
            // There are two name branches, property branches under them ({0;0}, {0;1}, {1;0}) and
            // one colour branch per name branch. Get Element must give names (output 1) and
            // colours (output 3) on the element's branch, and properties (output 2) on that path
            // extended by the element's index.
            doc.FeedTree(element, 0, (new GH_Path(0), new object[] { "Kitchen", "Bath" }), (new GH_Path(1), new object[] { "Hall" }));
            doc.FeedTree(element, 1, (new GH_Path(0, 0), new object[] { a }), (new GH_Path(0, 1), new object[] { b }), (new GH_Path(1, 0), new object[] { a, b }));
            doc.FeedTree(element, 2, (new GH_Path(0), new object[] { Color.Red, Color.Blue }), (new GH_Path(1), new object[] { Color.Green }));
            var get = doc.Add(new AF_GH_ElementDeconstruct());
            Harness.Wire(element, 0, get, 0);
            doc.NewSolution(true);

            Assert.Equal(new[] { "Kitchen", "Bath" }, get.Tree(1).get_Branch(new GH_Path(0)).Cast<object>().Select(n => n.ToString()));
            Assert.Equal(new[] { "Hall" }, get.Tree(1).get_Branch(new GH_Path(1)).Cast<object>().Select(n => n.ToString()));
            Assert.Equal(Color.Green.ToArgb(), ((Grasshopper.Kernel.Types.GH_Colour)Assert.Single(get.Tree(3).get_Branch(new GH_Path(1)))).Value.ToArgb());
            Assert.Equal(new object[] { a }, get.Tree(2).get_Branch(new GH_Path(0, 0)).Cast<object>());
            Assert.Equal(new object[] { b }, get.Tree(2).get_Branch(new GH_Path(0, 1)).Cast<object>());
            Assert.Equal(new object[] { a, b }, get.Tree(2).get_Branch(new GH_Path(1, 0)).Cast<object>());

            // Elements of one branch get their properties back when rebuilt from what Get Element gives.
            var one = doc.Add(new AF_GH_ElementConstruct());
            doc.Feed(one, 0, "Kitchen", "Bath");
            doc.FeedTree(one, 1, (new GH_Path(0, 0), new object[] { a }), (new GH_Path(0, 1), new object[] { b }));
            var getOne = doc.Add(new AF_GH_ElementDeconstruct());
            Harness.Wire(one, 0, getOne, 0);
            var rebuilt = doc.Add(new AF_GH_ElementConstruct());
            // Get Element's names feed the new constructor's names and its per-element property
            // branches feed its properties. The path-by-index matching from the earlier test then
            // pairs each property with its element again.
            Harness.Wire(getOne, 1, rebuilt, 0);
            Harness.Wire(getOne, 2, rebuilt, 1);
            doc.NewSolution(false);
            Assert.Equal(new[] { a, b }, rebuilt.Out<AF_CD_Element>(0).Select(e => Assert.Single(e.Properties)));
        }
    }
}
