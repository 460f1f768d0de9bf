/*
 * Tests how GH_Utils converts between Grasshopper goo and AntFarm API values: exception codes to
 * runtime message levels, goo or parsed text to property values, colours back to goo, attribute
 * values read from goo lists, and block instances to geometry. Each test builds its inputs
 * directly, and the attribute-based tests share the Attribute helper.
 */
using System.Drawing;
using AntFarm.API;
using AntFarm.API.Types;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using A = AntFarm.API.Types.APIAttributeType;

namespace AntFarmGH.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Each call creates a new API attribute named after its type and made unique by
        /// Harness.Unique, so a list holding the same type twice still gets two distinct
        /// attributes.
        /// </summary>
        private static AF_CD_Attribute Attribute(APIAttributeType type)
            => new(AntFarmAPI.AttributeNew(Constants.GetKey(), Harness.Unique(type.ToString()), type));

        [Fact]
        public void APIExceptionsKeepTheirMessageAndMapToARuntimeMessageLevel()
        {
            // Expected level for each API code: None and Canceled map to Blank, the three
            // informative codes to Remark, Warning to Warning, and Failed to Error.
            var levels = new Dictionary<APIExceptionCode, GH_RuntimeMessageLevel>
            {
                [APIExceptionCode.None] = GH_RuntimeMessageLevel.Blank,
                [APIExceptionCode.Canceled] = GH_RuntimeMessageLevel.Blank,
                [APIExceptionCode.Success] = GH_RuntimeMessageLevel.Remark,
                [APIExceptionCode.Information] = GH_RuntimeMessageLevel.Remark,
                [APIExceptionCode.Exclamation] = GH_RuntimeMessageLevel.Remark,
                [APIExceptionCode.Warning] = GH_RuntimeMessageLevel.Warning,
                [APIExceptionCode.Failed] = GH_RuntimeMessageLevel.Error,
            };
            var inner = new InvalidOperationException();
            foreach (var pair in levels)
            {
                // The message includes the code, so each iteration checks a distinct message and
                // shows that the wrapper passes it through unchanged.
                var e = new AF_CD_Exception(new APIException(pair.Key, "told " + pair.Key, inner));
                Assert.Equal("told " + pair.Key, e.Message);
                Assert.Same(inner, e.InnerException);
                // AF_CD_Exception exposes its own code enum, so the codes are compared by name
                // rather than by value.
                Assert.Equal(pair.Key.ToString(), e.Code.ToString());
                Assert.Equal(pair.Value, GH_Utils.ConvertAF_CD_ExceptionCodeToGH_RuntimeMessageLevel(e.Code));
            }
        }

        [Fact]
        public void GooToObjectReadsEachBaseTypeFromItsGooOrText()
        {
            var time = new DateTime(2024, 5, 1, 12, 30, 0);
            var colour = Color.FromArgb(128, 200, 10, 20);
            // Each row gives a base type, the input goo and the expected value; base types appear
            // both with matching goo and with text, and a null goo for String is expected to give
            // null.
            foreach (var (type, goo, value) in new (APIPropertyBaseType, IGH_Goo, object)[]
            {
                (APIPropertyBaseType.Bool, new GH_Boolean(true), true),
                (APIPropertyBaseType.Bool, new GH_String("true"), true),
                (APIPropertyBaseType.Colour, new GH_Colour(colour), new APIColour(colour)),
                (APIPropertyBaseType.DateTime, new GH_Time(time), time),
                (APIPropertyBaseType.DateTime, new GH_String("2024-05-01 12:30:00"), time),
                (APIPropertyBaseType.Float, new GH_Number(1.5), 1.5),
                (APIPropertyBaseType.Float, new GH_String("2.5"), 2.5),
                (APIPropertyBaseType.Int, new GH_Integer(3), 3),
                (APIPropertyBaseType.Int, new GH_String("4"), 4),
                (APIPropertyBaseType.String, new GH_String("text"), "text"),
                (APIPropertyBaseType.String, null, null),
            })
                Assert.Equal(value, GH_Utils.IGH_GooToObject(type, goo));
        }

        [Fact]
        public void GooToObjectRejectsGooOfAnotherType()
        {
            // Each goo holds content that does not fit its type; for example, Int given GH_Number
            // 1.5 must throw rather than round.
            foreach (var (type, goo) in new (APIPropertyBaseType, IGH_Goo)[]
            {
                (APIPropertyBaseType.Bool, new GH_Number(1)),
                (APIPropertyBaseType.Colour, new GH_String("red")),
                (APIPropertyBaseType.DateTime, new GH_String("someday")),
                (APIPropertyBaseType.Float, new GH_String("much")),
                (APIPropertyBaseType.Int, new GH_Number(1.5)),
                (APIPropertyBaseType.String, new GH_Integer(1)),
            })
            {
                var e = Assert.Throws<AF_CD_Exception>(() => GH_Utils.IGH_GooToObject(type, goo));
                Assert.Equal("Property values casting error.", e.Message);
                Assert.Equal(AF_CD_ExceptionCode.Failed, e.Code);
            }
        }

        [Fact]
        public void ObjectToGooGivesAnAPIColourAsGHColour()
        {
            var colour = new APIColour(128, 1, 2, 3);
            var goo = Assert.IsType<GH_Colour>(GH_Utils.ObjectToIGH_Goo(APIPropertyBaseType.Colour, colour));
            // Comparing through ToDrawingColor checks that the alpha and all three channels
            // survive the conversion.
            Assert.Equal(colour.ToDrawingColor(), goo.Value);
        }

        [Fact]
        public void GetValuesReadsEachAttributeTypeFromItsGooOrText()
        {
            // The goo lists below are in the same order as these attributes, because GetValues
            // pairs goo with attributes by position.
            var attributes = new[] { A.Text, A.Boolean, A.Number, A.Integer, A.Custom, A.Time, A.Category }.Select(Attribute).ToList();
            var element = new AF_CD_Element(Harness.Unique("Element"), new List<AF_CD_Property>(), new GH_Colour(Color.Red));
            var time = new DateTime(2024, 5, 1);

            var fromGoo = GH_Utils.GetValues(new List<IGH_Goo>
                { new GH_String("a"), new GH_Boolean(true), new GH_Number(1.5), new GH_Integer(2), new GH_Number(2.5), new GH_Time(time), element }, attributes);
            // Custom given GH_Number 2.5 yields the double 2.5, and Category given an element
            // yields that element's APIElement.
            Assert.Equal(new object[] { "a", true, 1.5, 2, 2.5, time, element.APIElement }, attributes.Select(a => fromGoo[a.APIAttribute]));

            // Only six goo for seven attributes, so Category receives nothing and only the first
            // six results are checked.
            var fromText = GH_Utils.GetValues(new List<IGH_Goo>
                { new GH_Integer(7), new GH_String("true"), new GH_String("1.5"), new GH_String("2"), new GH_String("2.5"), new GH_String("2024-05-01") }, attributes);
            // Text given GH_Integer 7 becomes the string "7", and Custom parsed from the text
            // "2.5" yields the float 2.5f rather than a double.
            Assert.Equal(new object[] { "7", true, 1.5, 2, 2.5f, time }, attributes.Take(6).Select(a => fromText[a.APIAttribute]));
        }

        [Fact]
        public void ABlockInstanceGivesItsDefinitionsGeometryWhereTheInstanceIsPlaced()
        {
            // The definition holds one point at (1,2,3), and the instance is translated by 10
            // along X.
            var instance = new InstanceObject
            {
                InstanceDefinition = new InstanceDefinition(new[] { new RhinoObject { Geometry = new Rhino.Geometry.Point(new Point3d(1, 2, 3)), ObjectType = ObjectType.Point } }),
                InstanceXform = Transform.Translation(10, 0, 0),
            };

            Assert.True(GH_Utils.ConvertRhinoObjectToGeometricGoo(instance, out IGH_GeometricGoo goo));
            // The definition point plus the translation gives (11,2,3); the result must be a
            // geometry group holding exactly that one point.
            Assert.Equal(new Point3d(11, 2, 3), Assert.IsType<GH_Point>(Assert.Single(Assert.IsType<GH_GeometryGroup>(goo).Objects)).Value);
        }

        [Fact]
        public void GetValuesLeavesOutWhatCannotConvertAndKeepsNull()
        {
            // Eight attributes against seven goo, so the second Text has no input at all.
            var attributes = new[] { A.Boolean, A.Number, A.Integer, A.Custom, A.Time, A.Category, A.Text, A.Text }.Select(Attribute).ToList();

            // Each of the first six inputs fails for its attribute, for example Integer given
            // GH_Number 1.5; the seventh is null.
            var values = GH_Utils.GetValues(new List<IGH_Goo>
                { new GH_String("maybe"), new GH_String("much"), new GH_Number(1.5), new GH_String("x"), new GH_String("someday"), new GH_String("Element"), null }, attributes);

            // Only the null entry survives, so failed conversions and the attribute without input
            // are both left out.
            var kept = Assert.Single(values);
            Assert.Same(attributes[6].APIAttribute, kept.Key);
            Assert.Null(kept.Value);
        }
    }
}
