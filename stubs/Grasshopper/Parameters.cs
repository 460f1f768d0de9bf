// Plain stand-in for Grasshopper (namespace Grasshopper.Kernel.Parameters): the parameters behind the
// param managers' Add*Parameter calls, plus Param_Point for a host to feed points.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Data", "D", "Contains a collection of generic data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("639663e9-70fd-42df-aa7c-7e7c3dfb0234");
        protected override GH_GetterResult Prompt_Singular(ref IGH_Goo value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_Goo> values) => GH_GetterResult.cancel;
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("7fe1835e-c986-46fa-a525-c47abe85d00e");
        protected override GH_GetterResult Prompt_Singular(ref GH_String value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_String> values) => GH_GetterResult.cancel;
    }

    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("650939d3-a9ce-469f-82de-2723ab2c9868");
        protected override GH_GetterResult Prompt_Singular(ref GH_Number value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Number> values) => GH_GetterResult.cancel;
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integer numbers", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("485aadff-dd92-4742-8173-3bafae16c0b5");
        protected override GH_GetterResult Prompt_Singular(ref GH_Integer value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Integer> values) => GH_GetterResult.cancel;
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("dbafb442-816f-4bef-96f5-a55f79183b6a");
        protected override GH_GetterResult Prompt_Singular(ref GH_Boolean value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Boolean> values) => GH_GetterResult.cancel;
    }

    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Contains a collection of RGB colours", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("63424c1e-fd1e-444e-a24e-6b8cc92c1338");
        protected override GH_GetterResult Prompt_Singular(ref GH_Colour value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Colour> values) => GH_GetterResult.cancel;
    }

    public class Param_Geometry : GH_PersistentGeometryParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }
        public override Guid ComponentGuid => new("3cfa7303-b230-42ef-8eee-7f70e7981953");
        protected override GH_GetterResult Prompt_Singular(ref IGH_GeometricGoo value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_GeometricGoo> values) => GH_GetterResult.cancel;
    }

    public class Param_Point : GH_PersistentGeometryParam<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry") { }
        public override Guid ComponentGuid => new("3df522f4-4362-4e9b-bca9-976be738ef19");
        protected override GH_GetterResult Prompt_Singular(ref GH_Point value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Point> values) => GH_GetterResult.cancel;
    }
}
