/*
 * Checks how AF_GH_Context tracks the categories, data sets and property types that construct
 * components make. Selecting a component pushes its names into AntFarmAPI.LastCommittedUI, and
 * into LastSelected when it holds one item. Expiring a construct deletes items it made, while the
 * last construct releasing a shared item rolls back its changes and checks it in. Baking queues
 * items and the next Rhino idle tick commits them together. A second queueing before that tick is
 * an error and delays the commit by one tick, and a failed commit is reported on its component.
 * Tests that count idle ticks call Settle first, so leftovers from earlier tests do not shift the
 * tick that commits.
 */
using System.Drawing;
using AntFarm.API;
using AntFarm.API.Events;
using AntFarm.API.Types;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace AntFarmGH.Tests
{
    public class ContextTests
    {
        /// <summary>
        /// Every store lookup in these tests uses this key.
        /// </summary>
        private static readonly Guid Key = Constants.GetKey();

        /// <summary>
        /// Baking only queues the items; the commits happen on later RhinoApp.RaiseIdle calls.
        /// </summary>
        private static void Bake(params GH_Component[] components)
        {
            foreach (var component in components)
                component.BakeGeometry(RhinoDoc.ActiveDoc, new ObjectAttributes(), new List<Guid>());
        }

        /// <summary>Lets earlier tests' queues and error flag pass, so the next idle tick commits.</summary>
        private static void Settle()
        {
            RhinoApp.RaiseIdle();
            RhinoApp.RaiseIdle();
        }

        /// <summary>
        /// Every name goes to input 0. Several names give one item per name: the two names in cats
        /// give two categories.
        /// </summary>
        private static T New<T>(GH_Document doc, params object[] names) where T : GH_Component, new()
        {
            var component = doc.Add(new T());
            doc.Feed(component, 0, names);
            return component;
        }

        [Fact]
        public void SelectingComponentsCommitsTheirItemsToTheWindowAndSelectsTheSingleOne()
        {
            Settle();
            var doc = Harness.NewDocument();
            string cat = Harness.Unique("Cat"), set = Harness.Unique("Set"), type = Harness.Unique("Type");
            string[] cats = { Harness.Unique("Cat"), Harness.Unique("Cat") }, sets = { Harness.Unique("Set"), Harness.Unique("Set") };
            var category = New<AF_GH_CategoryConstruct>(doc, cat);
            var categories = New<AF_GH_CategoryConstruct>(doc, cats);
            var dataSet = New<AF_GH_DataSetConstruct>(doc, set);
            var dataSets = New<AF_GH_DataSetConstruct>(doc, sets);
            var propertyType = New<AF_GH_PropertyTypeConstruct>(doc, type);
            doc.NewSolution(true);
            // The property type component is not baked. Its name is still expected in
            // LastCommittedUI once it is selected.
            Bake(category, categories, dataSet, dataSets);
            RhinoApp.RaiseIdle();

            // Each of these components holds two items. Only the second name ends up in
            // LastCommittedUI, and the first is never put in LastSelected.
            categories.Attributes.Selected = true;
            dataSets.Attributes.Selected = true;
            Assert.Equal(cats[1], AntFarmAPI.LastCommittedUI["Category"]);
            Assert.Equal(sets[1], AntFarmAPI.LastCommittedUI["DataSet"]);
            Assert.DoesNotContain(cats[0], AntFarmAPI.LastSelected.Values);
            Assert.DoesNotContain(sets[0], AntFarmAPI.LastSelected.Values);

            // These components hold a single item each, so each item is committed to the window
            // and, for category and data set, also becomes LastSelected.
            category.Attributes.Selected = true;
            dataSet.Attributes.Selected = true;
            propertyType.Attributes.Selected = true;
            Assert.Equal(cat, AntFarmAPI.LastCommittedUI["Category"]);
            Assert.Equal(set, AntFarmAPI.LastCommittedUI["DataSet"]);
            Assert.Equal(type, AntFarmAPI.LastCommittedUI["PropertyType"]);
            Assert.Equal(cat, AntFarmAPI.LastSelected["Category"]);
            Assert.Equal(set, AntFarmAPI.LastSelected["DataSet"]);
        }

        [Fact]
        public void ExpiringAComponentDiscardsTheItemsItMade()
        {
            var doc = Harness.NewDocument();
            var category = New<AF_GH_CategoryConstruct>(doc, Harness.Unique("Cat"));
            var dataSet = New<AF_GH_DataSetConstruct>(doc, Harness.Unique("Set"));
            var propertyType = New<AF_GH_PropertyTypeConstruct>(doc, Harness.Unique("Type"));
            doc.NewSolution(true);
            var c = category.Out<AF_CD_Category>(0).Single().APICategory;
            var d = dataSet.Out<AF_CD_DataSet>(0).Single().APIDataSet;
            var p = propertyType.Out<AF_CD_PropertyType>(0).Single().APIPropertyType;
            Assert.False(c.IsDeleted || d.IsDeleted || p.IsDeleted);

            // ExpireSolution(false) does not re-solve, yet each item the component made is
            // expected to be marked deleted straight away.
            category.ExpireSolution(false);
            dataSet.ExpireSolution(false);
            propertyType.ExpireSolution(false);

            Assert.True(c.IsDeleted);
            Assert.True(d.IsDeleted);
            Assert.True(p.IsDeleted);
        }

        [Fact]
        public void TheLastConstructLettingGoOfAnItemOthersUseRollsItBackAndChecksItIn()
        {
            Settle();
            var doc = Harness.NewDocument();
            string cat = Harness.Unique("Cat"), set = Harness.Unique("Set"), type = Harness.Unique("Type");
            var made = New<AF_GH_CategoryConstruct>(doc, cat);
            // The stored category is red. The rollback later in this test is checked against this
            // colour.
            doc.Feed(made, 2, Color.Red);
            var makers = new GH_Component[] { made, New<AF_GH_DataSetConstruct>(doc, set), New<AF_GH_PropertyTypeConstruct>(doc, type) };
            doc.NewSolution(true);
            Bake(makers);
            RhinoApp.RaiseIdle();
            doc.Add(new AF_GH_CategoryList());
            doc.Add(new AF_GH_DataSetList());
            doc.Add(new AF_GH_PropertyTypeList());
            var first = doc.Add(new AF_GH_CategoryConstruct());
            var second = doc.Add(new AF_GH_CategoryConstruct());
            var setConstruct = doc.Add(new AF_GH_DataSetConstruct());
            var typeConstruct = doc.Add(new AF_GH_PropertyTypeConstruct());
            doc.NewSolution(false);
            // Only the context's Get gives a construct the id the lists use (its own items are copies).
            var category = AF_GH_Context.CategoryGet(cat, first);
            // The second construct also gets the stored category, so two constructs now use it.
            AF_GH_Context.CategoryGet(cat, second);
            // Appending to the used list is what registers the category as in use by each
            // construct.
            first.CurrentUsedCategories.Append(category);
            second.CurrentUsedCategories.Append(category);
            var dataSet = AF_GH_Context.DataSetGet(set, setConstruct);
            setConstruct.CurrentUsedDataSets.Add(dataSet);
            var propertyType = AF_GH_Context.PropertyTypeGet(type, typeConstruct);
            typeConstruct.CurrentUsedPropertyTypes.Append(propertyType);
            // Each item is changed: the category turns blue, the data set gains an attribute, and
            // the property type's base type becomes Int.
            category.Update(category.Elements, new GH_Colour(Color.Blue));
            category.Synchronize();
            dataSet.APIDataSet.UpdateAttributes(new List<APIAttribute> { AntFarmAPI.AttributeNew(Key, "Extra", APIAttributeType.Text) });
            propertyType.APIPropertyType.UpdateBaseType(APIPropertyBaseType.Int);

            // The second construct still holds the category, so it stays checked out and keeps the
            // blue colour.
            first.ExpireSolution(false);
            Assert.True(category.APICategory.IsCheckedOut);
            Assert.Equal(Color.Blue.ToArgb(), category.APICategory.Colour.ToArgb());

            // Once the last user lets go, every change is undone: red again, no attributes, base
            // type back to String. Each item is checked in and, unlike items a construct made
            // itself, is not deleted.
            second.ExpireSolution(false);
            setConstruct.ExpireSolution(false);
            typeConstruct.ExpireSolution(false);
            Assert.Equal(Color.Red.ToArgb(), category.APICategory.Colour.ToArgb());
            Assert.Empty(dataSet.APIDataSet.GetAttributes());
            Assert.Equal(APIPropertyBaseType.String, propertyType.APIPropertyType.BaseType);
            Assert.False(category.APICategory.IsCheckedOut || dataSet.APIDataSet.IsCheckedOut || propertyType.APIPropertyType.IsCheckedOut);
            Assert.False(category.APICategory.IsDeleted || dataSet.APIDataSet.IsDeleted || propertyType.APIPropertyType.IsDeleted);
        }

        [Fact]
        public void BakeQueuesItemsAndTheNextIdleCommitsThemTogetherThenClearsUpAndResolves()
        {
            Settle();
            var doc = Harness.NewDocument();
            string type = Harness.Unique("Type"), cat = Harness.Unique("Cat"), set = Harness.Unique("Set");
            var propertyType = New<AF_GH_PropertyTypeConstruct>(doc, type);
            var category = New<AF_GH_CategoryConstruct>(doc, cat);
            var dataSet = New<AF_GH_DataSetConstruct>(doc, set);
            doc.NewSolution(true);
            var queued = category.Out<AF_CD_Category>(0).Single();
            // One combined commit: when the first item is announced, all three are stored.
            var allStored = new List<bool>();
            // On each data event this records whether all three names are already stored. A commit
            // that stored items one by one would record false for the earlier events.
            APIEvent.APIEventHandler record = (sender, e) => allStored.Add(AntFarmAPI.PropertyTypeGetNames(Key, true).Contains(type)
                && AntFarmAPI.CategoryGetNames(Key, true).Contains(cat) && AntFarmAPI.DataSetGetNames(Key, true).Contains(set));
            AntFarmAPI.DataEventHandler += record;
            try
            {
                // Baking moves each item out of its component's used list into the queue, and
                // nothing is stored yet.
                Bake(propertyType, category, dataSet);
                Assert.Equal(0, propertyType.CurrentUsedPropertyTypes.DataCount);
                Assert.Equal(0, category.CurrentUsedCategories.DataCount);
                Assert.Empty(dataSet.CurrentUsedDataSets);
                Assert.DoesNotContain(cat, AntFarmAPI.CategoryGetNames(Key, true));

                // One idle tick gives three events, and each sees all three names stored. The
                // items are then resolved back into the used lists, one each.
                RhinoApp.RaiseIdle();
                Assert.Equal(new[] { true, true, true }, allStored);
                Assert.Equal(1, propertyType.CurrentUsedPropertyTypes.DataCount);
                Assert.Single(dataSet.CurrentUsedDataSets);

                // A second tick raises no new event. The queued category now belongs to the store,
                // so its construct can no longer delete it.
                RhinoApp.RaiseIdle();
                Assert.Equal(3, allStored.Count);
                Assert.False(AF_GH_Context.CategoryTryDelete(category, queued));
            }
            finally
            {
                // The handler is removed even if an assertion fails, so later tests do not record
                // into this list.
                AntFarmAPI.DataEventHandler -= record;
            }
        }

        [Fact]
        public void QueueingAnItemTwiceBeforeIdleIsAnErrorAndHoldsTheCommitOneTick()
        {
            Settle();
            var doc = Harness.NewDocument();
            var name = Harness.Unique("Type");
            var propertyType = New<AF_GH_PropertyTypeConstruct>(doc, name);
            doc.NewSolution(true);
            var item = propertyType.Out<AF_CD_PropertyType>(0).Single();

            Bake(propertyType);
            // Putting the item back into the used list lets the second bake queue it again, which
            // reports an error on the component.
            propertyType.CurrentUsedPropertyTypes.Append(item);
            Bake(propertyType);
            Assert.NotEmpty(propertyType.Errors());

            // The tick after the error skips the commit; the property type is stored only on the
            // tick after that.
            RhinoApp.RaiseIdle();
            Assert.DoesNotContain(name, AntFarmAPI.PropertyTypeGetNames(Key, true));
            RhinoApp.RaiseIdle();
            Assert.Contains(name, AntFarmAPI.PropertyTypeGetNames(Key, true));
        }

        [Fact]
        public void AFailedCommitIsShownOnItsComponentAndNeitherRetriedNorBakedAgain()
        {
            Settle();
            var doc = Harness.NewDocument();
            var set = Harness.Unique("Set");
            var dataSet = New<AF_GH_DataSetConstruct>(doc, set);
            // SQLite takes column names without case, so the data set's table cannot be written.
            var attributes = New<AF_GH_AttributeConstruct>(doc, "Room", "ROOM");
            doc.Feed(attributes, 1, "Text", "Text");
            Harness.Wire(attributes, 0, dataSet, 2);
            // One point gives the data set a geometry to bake into the Rhino document.
            doc.Feed(dataSet, 3, new Rhino.Geometry.Point3d(1, 2, 3));
            doc.NewSolution(true);
            int objects = RhinoDoc.ActiveDoc.Objects.Count();

            Bake(dataSet);
            RhinoApp.RaiseIdle();
            // A second idle tick would show a retry. The single error below shows there is none.
            RhinoApp.RaiseIdle();

            Assert.Contains("duplicate column", Assert.Single(dataSet.Errors()));
            Assert.DoesNotContain(set, AntFarmAPI.DataSetGetNames(Key, true));
            // Exactly one new object, the point, is in the Rhino document, so the failed commit
            // did not bake it a second time.
            Assert.Equal(objects + 1, RhinoDoc.ActiveDoc.Objects.Count());
        }

        [Fact]
        public void ADataSetCommitsTheCategoryOfItsCategoryAttributeWithItsPropertyTypes()
        {
            Settle();
            var doc = Harness.NewDocument();
            string type = Harness.Unique("Type"), cat = Harness.Unique("Cat"), set = Harness.Unique("Set");
            // The chain runs property type, then property, element, category, attribute, and
            // finally data set. Only the data set is baked below.
            var propertyType = New<AF_GH_PropertyTypeConstruct>(doc, type);
            var property = New<AF_GH_PropertyConstruct>(doc, "Height");
            Harness.Wire(propertyType, 0, property, 1);
            doc.Feed(property, 2, "tall");
            var element = New<AF_GH_ElementConstruct>(doc, "Tower");
            Harness.Wire(property, 0, element, 1);
            var category = New<AF_GH_CategoryConstruct>(doc, cat);
            Harness.Wire(element, 0, category, 1);
            var attribute = New<AF_GH_AttributeConstruct>(doc, "Use");
            Harness.Wire(category, 0, attribute, 1);
            var dataSet = New<AF_GH_DataSetConstruct>(doc, set);
            Harness.Wire(attribute, 0, dataSet, 2);
            doc.NewSolution(true);
            Assert.Empty(dataSet.Errors());

            Bake(dataSet);
            RhinoApp.RaiseIdle();

            // One bake and one tick store the data set together with the category and property
            // type it reaches through that chain.
            Assert.Contains(set, AntFarmAPI.DataSetGetNames(Key, true));
            Assert.Contains(cat, AntFarmAPI.CategoryGetNames(Key, true));
            Assert.Contains(type, AntFarmAPI.PropertyTypeGetNames(Key, true));
        }
    }
}
