/*
 * Checks the category components against the AntFarm store. A category built from a name, elements
 * and a colour is stored only after it is baked and an idle tick passes. A stored name given again
 * gives a copy under a new id. Element branches pair with categories by branch, and the
 * deconstruct component resolves categories, attributes and attribute types to one category. The
 * list component follows the store, and the uniqueness helpers reject one name used under two ids.
 * Each test builds a Grasshopper document, feeds inputs by index, solves, and reads outputs by
 * index.
 */
using System.Drawing;
using AntFarm.API;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace AntFarmGH.Tests
{
    public class CategoryTests
    {
        [Fact]
        public void NewCategoryIsCreatedOrCopiedAndStoredWhenBakedAndIdle()
        {
            var name = Harness.Unique("Cat");
            var doc = Harness.NewDocument();
            var element = doc.Add(new AF_GH_ElementConstruct());
            doc.Feed(element, 0, "Door");
            var created = doc.Add(new AF_GH_CategoryConstruct());
            doc.Feed(created, 0, name);
            Harness.Wire(element, 0, created, 1);
            doc.Feed(created, 2, Color.Red);
            // Expiring everything solves every component. The category then exists only as an
            // output, which the next assertion checks: it is not yet in the store.
            doc.NewSolution(true);
            var made = Assert.Single(created.Out<AF_CD_Category>(0));
            Assert.DoesNotContain(name, AntFarmAPI.CategoryGetNames(Constants.GetKey(), true));

            // Baking alone does not store the category. The idle tick that follows is what commits
            // it.
            created.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
            RhinoApp.RaiseIdle();

            var stored = AntFarmAPI.CategoryGet(Constants.GetKey(), name);
            // The stored category has the same id as the construct's output, so the item from the
            // solution is the one stored and not a copy.
            Assert.Equal(made.Id, stored.Id);
            Assert.Equal(Color.Red.ToArgb(), stored.Colour.ToArgb());
            Assert.Equal("Door", Assert.Single(stored.GetElements()).Name);

            // A stored name is copied under a new id and keeps its colour when none is given.
            var copied = doc.Add(new AF_GH_CategoryConstruct());
            doc.Feed(copied, 0, name);
            // Only expired objects are solved here, which is the component just added.
            doc.NewSolution(false);
            var copy = Assert.Single(copied.Out<AF_CD_Category>(0));
            Assert.NotEqual(stored.Id, copy.Id);
            // Input 2 is left empty, yet the copy is red. The colour comes from the stored
            // category of that name.
            Assert.Equal(Color.Red.ToArgb(), copy.Colour.Value.ToArgb());
            Assert.Empty(created.Errors());
            Assert.Empty(copied.Errors());

            // As many element branches as categories: each category, whatever its branch, takes its own.
            var elements = doc.Add(new AF_GH_ElementConstruct());
            // Two element branches, {0} with Door and {1} with Window, against two category names
            // in the same two branches.
            doc.FeedTree(elements, 0, (new GH_Path(0), new object[] { "Door" }), (new GH_Path(1), new object[] { "Window" }));
            var byBranch = doc.Add(new AF_GH_CategoryConstruct());
            doc.FeedTree(byBranch, 0, (new GH_Path(0), new object[] { Harness.Unique("A") }), (new GH_Path(1), new object[] { Harness.Unique("B") }));
            Harness.Wire(elements, 0, byBranch, 1);
            doc.NewSolution(false);
            // The category in {0} gets only Door and the one in {1} gets only Window. The elements
            // are not merged into each category.
            Assert.Equal(new[] { "Door", "Window" }, byBranch.Out<AF_CD_Category>(0).Select(c => Assert.Single(c.Elements).Name));
        }

        [Fact]
        public void GetCategoryReadsCategoriesCategoryAttributesAndCategoryTypes()
        {
            var name = Harness.Unique("Cat");
            var doc = Harness.NewDocument();
            var element = doc.Add(new AF_GH_ElementConstruct());
            doc.Feed(element, 0, "Door");
            var category = doc.Add(new AF_GH_CategoryConstruct());
            doc.Feed(category, 0, name);
            Harness.Wire(element, 0, category, 1);
            doc.Feed(category, 2, Color.Blue);
            var attribute = doc.Add(new AF_GH_AttributeConstruct());
            doc.Feed(attribute, 0, "Room");
            Harness.Wire(category, 0, attribute, 1);
            var type = doc.Add(new AF_GH_AttributeTypeConstruct());
            Harness.Wire(category, 0, type, 0);
            var get = doc.Add(new AF_GH_CategoryDeconstruct());
            Harness.Wire(category, 0, get, 0);
            // One input takes three kinds of source: the category, an attribute built from it, and
            // an attribute type built from it.
            Harness.Wire(attribute, 0, get, 0);
            Harness.Wire(type, 0, get, 0);
            doc.NewSolution(true);

            // Every source resolves to the same category, so output 1 repeats its name once per
            // source.
            Assert.Equal(new[] { name, name, name }, get.Out<GH_String>(1).Select(s => s.Value));
            // Output 2 holds one branch of elements per source, three in all.
            Assert.Equal(3, get.Tree(2).PathCount);
            Assert.Equal(new[] { "Door", "Door", "Door" }, get.Out<AF_CD_Element>(2).Select(e => e.APIElement.Name));
            Assert.All(get.Out<GH_Colour>(3), c => Assert.Equal(Color.Blue.ToArgb(), c.Value.ToArgb()));
            Assert.Empty(get.Errors());
        }

        [Fact]
        public void ListCategoriesFollowsTheStore() => Harness.InNewDomain(ListFollowsTheStore);

        // In a new domain the store starts empty; the name cannot collide there.
        static void ListFollowsTheStore()
        {
            var doc = new GH_Document();
            var list = new AF_GH_CategoryList();
            doc.AddObject(list, false);
            doc.NewSolution(true);
            // With nothing stored, the list gives exactly this warning and no categories.
            Assert.Equal("No Categories in AntFarm!", Assert.Single(list.Warnings()));

            var name = new Param_String();
            name.SetPersistentData("Kitchen");
            doc.AddObject(name, false);
            var category = new AF_GH_CategoryConstruct();
            doc.AddObject(category, false);
            // The name reaches the construct through a string parameter's persistent data, without
            // the harness feeding helpers.
            category.Params.Input[0].AddSource(name);
            doc.NewSolution(false);
            category.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
            RhinoApp.RaiseIdle();

            // No new solution is run after the idle tick. The list is expected to have picked up
            // the committed category by itself, and its warning is gone.
            Assert.Equal("Kitchen", Assert.Single(list.Out<AF_CD_Category>(0)).Name);
            Assert.Empty(list.Warnings());
        }

        [Fact]
        public void CategoriesMayRepeatButNotShareANameWithAnotherId()
        {
            var name = Harness.Unique("Cat");
            // Both calls use the same name. The check below expects them to have different ids.
            var a = new AF_CD_Category(AntFarmAPI.CategoryNew(Constants.GetKey(), name, new APIColour(Color.Red)));
            var b = new AF_CD_Category(AntFarmAPI.CategoryNew(Constants.GetKey(), name, new APIColour(Color.Red)));
            const string message = "Categories of same name but different id.";

            // The same category object repeated, directly or through attributes, passes without an
            // exception.
            GH_Utils.CheckUniqueCategory(new List<AF_CD_Category> { a, a });
            GH_Utils.CheckUniqueCategoryInAttributes(new List<AF_CD_Attribute> { new("x", a), new("y", a) });

            // Adding b, which has the same name under another id, throws with this exact message.
            Assert.Equal(message, Assert.Throws<AF_CD_Exception>(
                () => GH_Utils.CheckUniqueCategory(new List<AF_CD_Category> { a, a, b })).Message);
            Assert.Equal(message, Assert.Throws<AF_CD_Exception>(
                () => GH_Utils.CheckUniqueCategoryInAttributes(new List<AF_CD_Attribute> { new("x", a), new("y", a), new("z", b) })).Message);
        }
    }
}
