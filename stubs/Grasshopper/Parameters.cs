// Plain stand-in for Grasshopper (namespace Grasshopper.Kernel.Parameters): the parameters behind the
// param managers' Add*Parameter calls, plus Param_Point for a host to feed points.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Data", "D", "Holds Data values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("6184db46-eb75-49c0-8bd0-3eb9221c68bf");
        protected override GH_GetterResult Prompt_Singular(ref IGH_Goo value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_Goo> values) => GH_GetterResult.cancel;
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Holds Text values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("10073ad3-7b9c-4b8a-8193-e0e4281bc206");
        protected override GH_GetterResult Prompt_Singular(ref GH_String value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_String> values) => GH_GetterResult.cancel;
    }

    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Holds Number values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("49a780e0-02b8-4116-bd34-45b5107dff53");
        protected override GH_GetterResult Prompt_Singular(ref GH_Number value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Number> values) => GH_GetterResult.cancel;
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Int", "Holds Integer values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("e74502b7-8565-4575-965a-83916e838ab3");
        protected override GH_GetterResult Prompt_Singular(ref GH_Integer value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Integer> values) => GH_GetterResult.cancel;
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Holds Boolean values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("b6fd45d7-e1f3-4164-9549-ba0b77f882b2");
        protected override GH_GetterResult Prompt_Singular(ref GH_Boolean value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Boolean> values) => GH_GetterResult.cancel;
    }

    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Holds Colour values", "Params", "Primitive") { }
        public override Guid ComponentGuid => new("9bbc4e82-0481-41f2-b255-72ff106fb923");
        protected override GH_GetterResult Prompt_Singular(ref GH_Colour value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Colour> values) => GH_GetterResult.cancel;
    }

    public class Param_Geometry : GH_PersistentGeometryParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Holds Geometry values", "Params", "Geometry") { }
        public override Guid ComponentGuid => new("4e6afd5d-0f27-4b95-b182-d42c74325e49");
        protected override GH_GetterResult Prompt_Singular(ref IGH_GeometricGoo value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<IGH_GeometricGoo> values) => GH_GetterResult.cancel;
    }

    public class Param_Point : GH_PersistentGeometryParam<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Holds Point values", "Params", "Geometry") { }
        public override Guid ComponentGuid => new("060d517c-afc2-4276-995f-08be9faba773");
        /// <summary>
        /// Prompt_Singular and Prompt_Plural in every parameter here return cancel at once without
        /// asking anything. In Grasshopper, setting persistent data from a parameter's menu asks
        /// the user in Rhino, for example to pick points in a viewport.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_Point value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<GH_Point> values) => GH_GetterResult.cancel;
    }
}
