using AntFarm.API.Types;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Xunit;

namespace AntFarmGH.Tests
{
    public class AttributeTests
    {
        [Fact]
        public void NewAttributeTypeFromTheMenuShowsAndKeepsTheChoice()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_AttributeTypeConstruct());
            // Each menu click replaces the single output item with a type of the clicked kind.
            type.Click("Text");
            Assert.Equal(APIAttributeType.Text, Assert.Single(type.Out<AF_CD_AttributeType>(0)).AttributeType);

            type.Click("Area");
            ((GH_ComponentAttributes)type.Attributes).RenderToCanvas(Instances.ActiveCanvas, GH_CanvasChannel.Objects);
            // The Message is read only after the attributes are drawn on the active canvas; a
            // geometric choice shows as "Geo - " plus its name.
            Assert.Equal("Geo - Area", type.Message);
            Assert.Equal(APIGeometricAttributeType.Area, Assert.Single(type.Out<AF_CD_AttributeType>(0)).GeometricAttributeType);

            // The menu choice must survive a write and read into a fresh component, and the read
            // copy has no output until a solution runs.
            var chunk = new GH_Chunk();
            type.Write(chunk);
            var read = doc.Add(new AF_GH_AttributeTypeConstruct());
            read.Read(chunk);
            doc.NewSolution(false);
            var kept = Assert.Single(read.Out<AF_CD_AttributeType>(0));
            Assert.Equal((APIAttributeType.Geometric, APIGeometricAttributeType.Area), (kept.AttributeType, kept.GeometricAttributeType));
        }

        [Fact]
        public void NewAttributeTypeReadsTextAndReportsUnknownText()
        {
            var doc = Harness.NewDocument();
            var type = doc.Add(new AF_GH_AttributeTypeConstruct());
            // Type text is matched without case, so "number" gives Number; an unknown word gives
            // an error and no item.
            doc.Feed(type, 0, "number", "Bogus");
            doc.NewSolution(true);

            Assert.Equal(APIAttributeType.Number, Assert.Single(type.Out<AF_CD_AttributeType>(0)).AttributeType);
            Assert.Equal("'Bogus' is not a valid AntFarm Attribute Type", Assert.Single(type.Errors()));
        }

        [Fact]
        public void CategoryOnNewAttributeTypeMakesCategoryAttributes()
        {
            var name = Harness.Unique("Cat");
            var doc = Harness.NewDocument();
            var category = doc.Add(new AF_GH_CategoryConstruct());
            doc.Feed(category, 0, name);
            var type = doc.Add(new AF_GH_AttributeTypeConstruct());
            // A category wired into New Attribute Type makes a Category type, and an attribute
            // given that type carries the category.
            Harness.Wire(category, 0, type, 0);
            var attribute = doc.Add(new AF_GH_AttributeConstruct());
            doc.Feed(attribute, 0, "Room");
            Harness.Wire(type, 0, attribute, 1);
            doc.NewSolution(true);

            var made = Assert.Single(attribute.Out<AF_CD_Attribute>(0));
            Assert.Equal(APIAttributeType.Category, made.AttributeType);
            Assert.Equal(name, made.APIAttribute.Category.Name);
        }

        /// <summary>New Attribute fed three names with a text type, a type from New Attribute Type and a category.</summary>
        static (AF_GH_AttributeConstruct Attribute, string Category) ThreeAttributes(GH_Document doc)
        {
            // The fed text and the two wires on input 1 pair with the three names in that order:
            // Text, then Area, then the category.
            var name = Harness.Unique("Cat");
            var category = doc.Add(new AF_GH_CategoryConstruct());
            doc.Feed(category, 0, name);
            var area = doc.Add(new AF_GH_AttributeTypeConstruct());
            area.Click("Area");
            var attribute = doc.Add(new AF_GH_AttributeConstruct());
            doc.Feed(attribute, 0, "Name", "Size", "Kind");
            doc.Feed(attribute, 1, "Text");
            Harness.Wire(area, 0, attribute, 1);
            Harness.Wire(category, 0, attribute, 1);
            doc.NewSolution(true);
            return (attribute, name);
        }

        [Fact]
        public void NewAttributeTakesTextTypesTypeObjectsAndCategories()
        {
            var (attribute, category) = ThreeAttributes(Harness.NewDocument());

            Assert.Equal(new[]
            {
                "AntFarm Attribute|DataSetName:Name|Type:Text",
                "AntFarm Attribute|DataSetName:Size|Type:Geometric|GeoType:Area",
                $"AntFarm Attribute|DataSetName:Kind|Type:Category|Category DataSetName:{category}",
            }, attribute.Out<AF_CD_Attribute>(0).Select(a => a.ToString()));
            Assert.Empty(attribute.Errors());
        }

        [Fact]
        public void ExpiringNewAttributeForgetsItsAttributes()
        {
            var (attribute, _) = ThreeAttributes(Harness.NewDocument());
            // Expiring the component clears the attributes it kept from its last solution.
            Assert.Equal(3, attribute.CurrentUsedAttributes.Count);

            attribute.ExpireSolution(false);

            Assert.Empty(attribute.CurrentUsedAttributes);
        }

        [Fact]
        public void NewAttributeReportsCategoryTextRepeatedNamesAndCountMismatch()
        {
            // On each of these errors the output stays empty and exactly one error is raised.
            string Error(object[] names, object[] types)
            {
                var doc = Harness.NewDocument();
                var attribute = doc.Add(new AF_GH_AttributeConstruct());
                doc.Feed(attribute, 0, names);
                doc.Feed(attribute, 1, types);
                doc.NewSolution(true);
                Assert.Empty(attribute.Tree(0).AllData(true));
                return Assert.Single(attribute.Errors());
            }

            // Category types need a category object, so the text "category" alone is refused.
            Assert.Equal("Attributes of type category can not be associated via string input.", Error(new[] { "Room" }, new[] { "category" }));
            Assert.Equal("Input 'Attribute' has duplicate items.", Error(new[] { "Room", "Room" }, new[] { "Text", "Text" }));
            // Two names with one type is a mismatch, and the single type is not repeated.
            Assert.Equal("Input count mismatch.", Error(new[] { "Room", "Size" }, new[] { "Text" }));
        }

        [Fact]
        public void AntFarmDataRefusesCastsFromOtherDataAndAnAttributeDuplicatesIntoACopy()
        {
            // No AntFarm data type takes a cast from a plain number.
            foreach (IGH_Goo goo in new IGH_Goo[] { new AF_CD_Attribute(), new AF_CD_AttributeType(), new AF_CD_Category(), new AF_CD_DataSet(), new AF_CD_Property(), new AF_CD_PropertyBaseType() })
                Assert.False(goo.CastFrom(new GH_Number(1)));

            var room = new AF_CD_Attribute(AntFarm.API.AntFarmAPI.AttributeNew(Constants.GetKey(), "Room", APIAttributeType.Text));
            // Duplicate gives an independent copy: changing the copy's type leaves the original as
            // Text.
            var copy = (AF_CD_Attribute)room.Duplicate();
            copy.ChangeAtterType(new AF_CD_Attribute(AntFarm.API.AntFarmAPI.AttributeNew(Constants.GetKey(), "Size", APIAttributeType.Number)));
            Assert.Equal((APIAttributeType.Text, APIAttributeType.Number), (room.AttributeType, copy.AttributeType));
        }

        [Fact]
        public void GetAttributeGivesNamesAndTypes()
        {
            var doc = Harness.NewDocument();
            var (attribute, category) = ThreeAttributes(doc);
            var get = doc.Add(new AF_GH_AttributeDeconstruct());
            Harness.Wire(attribute, 0, get, 0);
            // Only the new Get Attribute needs solving, so the other objects are not expired.
            doc.NewSolution(false);

            Assert.Equal(new[] { "Name", "Size", "Kind" }, get.Out<GH_String>(0).Select(s => s.Value));
            var types = get.Out<AF_CD_AttributeType>(1);
            // Types come out in name order, and each keeps its geometric kind or its category.
            Assert.Equal("Text Geometric Category", string.Join(" ", types.Select(t => t.AttributeType)));
            Assert.Equal(APIGeometricAttributeType.Area, types[1].GeometricAttributeType);
            Assert.Equal(category, types[2].Category.Name);
            Assert.Empty(get.Errors());
        }
    }
}
