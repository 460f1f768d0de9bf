// Plain stand-in for Grasshopper (namespace Grasshopper.Kernel.Types): the goo interfaces, GH_Goo<T>
// and the goo types for text, numbers, booleans, colours, times and Rhino geometry, written from what
// AntFarmGH and the other stand-ins call.
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        IGH_GooProxy EmitProxy();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        object ScriptVariable();
        string ToString();
    }

    public interface IGH_GooProxy
    {
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        bool IsGeometryLoaded { get; }
        void ClearCaches();
        IGH_GeometricGoo DuplicateGeometry();
        BoundingBox GetBoundingBox(Transform xform);
        bool LoadGeometry();
        bool LoadGeometry(RhinoDoc doc);
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { m_value = internal_data; }
        protected GH_Goo(GH_Goo<T> other) { m_value = other.m_value; }

        public virtual T Value { get => m_value; set => m_value = value; }

        public abstract bool IsValid { get; }
        public virtual string IsValidWhyNot => IsValid ? string.Empty : "Invalid " + TypeName;
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public virtual IGH_GooProxy EmitProxy() => null;
        public virtual bool CastFrom(object source) => false;

        public virtual bool CastTo<Q>(out Q target)
        {
            if (this is Q self) { target = self; return true; }
            if (m_value is Q value) { target = value; return true; }
            if (GH_Convert.TryConvert(this, typeof(Q), out object converted)) { target = (Q)converted; return true; }
            target = default;
            return false;
        }

        public virtual object ScriptVariable() => m_value;
        public override string ToString() => m_value == null ? "Null" : m_value.ToString();
        /// <summary>
        /// Write and Read store and load nothing for any goo type here, so persistent values are
        /// not saved. Grasshopper's own types, such as GH_Number and GH_String, write their value.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { m_value = string.Empty; }
        public GH_String(string text) : base(text) { }
        public GH_String(GH_String other) : base(other.m_value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "Represents a list of text";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToString(source, out string text, GH_Conversion.Both)) return false;
            m_value = text;
            return true;
        }
        public override string ToString() => m_value ?? string.Empty;
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double number) : base(number) { }
        public GH_Number(GH_Number other) : base(other.m_value) { }
        public override bool IsValid => !double.IsNaN(m_value);
        public override string TypeName => "Number";
        public override string TypeDescription => "Represents a double precision floating point number";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToDouble(source, out double number, GH_Conversion.Both)) return false;
            m_value = number;
            return true;
        }
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int number) : base(number) { }
        public GH_Integer(GH_Integer other) : base(other.m_value) { }
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "Represents a 32-bit integer";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToInt32(source, out int number, GH_Conversion.Both)) return false;
            m_value = number;
            return true;
        }
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public GH_Boolean(GH_Boolean other) : base(other.m_value) { }
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "Represents a boolean state";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToBoolean(source, out bool value, GH_Conversion.Both)) return false;
            m_value = value;
            return true;
        }
    }

    public class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { m_value = Color.Black; }
        public GH_Colour(Color colour) : base(colour) { }
        public GH_Colour(GH_Colour other) : base(other.m_value) { }
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "Represents an ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToColor(source, out Color colour, GH_Conversion.Both)) return false;
            m_value = colour;
            return true;
        }
        public override string ToString() => m_value.A == 255
            ? $"{m_value.R},{m_value.G},{m_value.B}"
            : $"{m_value.A},{m_value.R},{m_value.G},{m_value.B}";
    }

    public class GH_Time : GH_Goo<DateTime>
    {
        public GH_Time() { }
        public GH_Time(DateTime time) : base(time) { }
        public GH_Time(GH_Time other) : base(other.m_value) { }
        public override bool IsValid => true;
        public override string TypeName => "Time";
        public override string TypeDescription => "Represents a date and time";
        public override IGH_Goo Duplicate() => new GH_Time(m_value);
        public override bool CastFrom(object source)
        {
            if (!GH_Convert.ToDate(source, out DateTime time, GH_Conversion.Both)) return false;
            m_value = time;
            return true;
        }
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
    }

    // Wraps any value that has no goo type of its own, an enum member for instance.
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object data) : base(data) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "Wraps an object that has no goo type of its own";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source)
        {
            m_value = source is GH_ObjectWrapper wrapper ? wrapper.m_value : source;
            return true;
        }
    }

    // Base of the geometry goo: the reference to a Rhino object and the bounding box.
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T internal_data) : base(internal_data) { }

        public Guid ReferenceID { get; set; }
        public bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual bool IsGeometryLoaded => m_value != null;
        public abstract BoundingBox Boundingbox { get; }
        public override bool IsValid => m_value != null;

        public virtual void ClearCaches() { }
        public IGH_GeometricGoo DuplicateGeometry() => (IGH_GeometricGoo)Duplicate();

        public BoundingBox GetBoundingBox(Transform xform)
        {
            var box = Boundingbox;
            box.Transform(xform);
            return box;
        }

        public bool LoadGeometry() => LoadGeometry(RhinoDoc.ActiveDoc);

        public virtual bool LoadGeometry(RhinoDoc doc)
        {
            if (!IsReferencedGeometry) return IsGeometryLoaded;
            var rhinoObject = doc.Objects.Find(ReferenceID);
            return rhinoObject != null && CastFrom(rhinoObject.Geometry);
        }

        // Geometry other than points is not transformed by the stand-in.
        public virtual IGH_GeometricGoo Transform(Transform xform) => null;
        /// <summary>
        /// Morph likewise gives null for every geometric goo here except points and the classes
        /// that override it. Grasshopper's geometry goo return a morphed copy.
        /// </summary>
        public virtual IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;

        protected static BoundingBox BoxAround(Point3d centre, double radius) =>
            new(new Point3d(centre.X - radius, centre.Y - radius, centre.Z - radius),
                new Point3d(centre.X + radius, centre.Y + radius, centre.Z + radius));
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d point) : base(point) { }
        public GH_Point(GH_Point other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override bool IsValid => true;
        public override string TypeName => "Point";
        public override string TypeDescription => "Contains a single 3D point";
        public override BoundingBox Boundingbox => new(m_value, m_value);
        public override IGH_Goo Duplicate() => new GH_Point(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHPoint(source, GH_Conversion.Both, ref target);
        }
        public override IGH_GeometricGoo Transform(Transform xform) => new GH_Point(xform * m_value);
        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Point(xmorph.MorphPoint(m_value));
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", m_value.X, m_value.Y, m_value.Z);
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line line) : base(line) { }
        public GH_Line(GH_Line other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override bool IsValid => m_value.Length > 0;
        public override string TypeName => "Line";
        public override string TypeDescription => "Contains a single line segment";
        public override BoundingBox Boundingbox => new(new[] { m_value.From, m_value.To });
        public override IGH_Goo Duplicate() => new GH_Line(this);
        public override bool CastFrom(object source)
        {
            // From curves, only LineCurve values are taken here. Grasshopper's GH_Line also
            // accepts other curves that are straight.
            if (source is GH_Line line) { m_value = line.m_value; return true; }
            if (source is Line plain) { m_value = plain; return true; }
            if (source is LineCurve curve) { m_value = curve.Line; return true; }
            if (source is GH_Curve { Value: LineCurve goo }) { m_value = goo.Line; return true; }
            return false;
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Line (L:{0})", m_value.Length);
    }

    public class GH_Arc : GH_GeometricGoo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc arc) : base(arc) { }
        public GH_Arc(GH_Arc other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override bool IsValid => m_value.Radius > 0;
        public override string TypeName => "Arc";
        public override string TypeDescription => "Contains a single circular arc";
        public override BoundingBox Boundingbox => BoxAround(m_value.Center, m_value.Radius);
        public override IGH_Goo Duplicate() => new GH_Arc(this);
        public override bool CastFrom(object source)
        {
            // No curve is accepted here, not even an ArcCurve. Grasshopper's arc goo takes an
            // ArcCurve that holds an arc.
            if (source is GH_Arc arc) { m_value = arc.m_value; return true; }
            if (source is Arc plain) { m_value = plain; return true; }
            return false;
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Arc (R:{0})", m_value.Radius);
    }

    public class GH_Circle : GH_GeometricGoo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle circle) : base(circle) { }
        public GH_Circle(GH_Circle other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override bool IsValid => m_value.Radius > 0;
        public override string TypeName => "Circle";
        public override string TypeDescription => "Contains a single circle";
        public override BoundingBox Boundingbox => BoxAround(m_value.Center, m_value.Radius);
        public override IGH_Goo Duplicate() => new GH_Circle(this);
        public override bool CastFrom(object source)
        {
            // No curve is accepted here, not even an ArcCurve. Grasshopper's circle goo takes an
            // ArcCurve that holds a full circle.
            if (source is GH_Circle circle) { m_value = circle.m_value; return true; }
            if (source is Circle plain) { m_value = plain; return true; }
            return false;
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Circle (R:{0})", m_value.Radius);
    }

    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve curve) : base(curve) { }
        /// <summary>
        /// The copy and the original share the same Curve object because the reference is passed
        /// on. The copy constructors of GH_Surface, GH_Brep, GH_Mesh and GH_SubD do the same.
        /// Grasshopper's geometry goo duplicate the Rhino geometry itself.
        /// </summary>
        public GH_Curve(GH_Curve other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        /// <summary>
        /// IsValid is inherited and only checks for null; it does not ask the curve itself. The
        /// Brep, surface, mesh and SubD goo do the same. In Grasshopper, an invalid Rhino object
        /// makes these goo invalid.
        /// </summary>
        public override string TypeName => "Curve";
        public override string TypeDescription => "Contains a single curve";
        public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public override IGH_Goo Duplicate() => new GH_Curve(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHCurve(source, GH_Conversion.Both, ref target);
        }
        public override string ToString() => m_value switch
        {
            null => "Null Curve",
            LineCurve => "Line-like Curve",
            PolylineCurve => "Polyline Curve",
            _ => "Curve",
        };
    }

    // A surface is held as a one-face Brep.
    public class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(GH_Surface other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override string TypeName => "Surface";
        public override string TypeDescription => "Contains a single surface";
        public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public override IGH_Goo Duplicate() => new GH_Surface(this);
        public override bool CastFrom(object source)
        {
            // Any Brep that converts is taken, whatever its number of faces. Grasshopper's
            // GH_Surface accepts only a Brep with a single face.
            var brep = new GH_Brep();
            if (!GH_Convert.ToGHBrep(source, GH_Conversion.Both, ref brep)) return false;
            m_value = brep.Value;
            return true;
        }
        public override string ToString() => m_value == null ? "Null Surface" : "Surface";
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep brep) : base(brep) { }
        public GH_Brep(GH_Brep other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override string TypeName => "Brep";
        public override string TypeDescription => "Contains a single boundary representation";
        public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public override IGH_Goo Duplicate() => new GH_Brep(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHBrep(source, GH_Conversion.Both, ref target);
        }
        public override string ToString() => m_value == null ? "Null Brep" : "Brep";
    }

    public class GH_Box : GH_GeometricGoo<Box>
    {
        public GH_Box() { }
        public GH_Box(Box box) : base(box) { }
        public GH_Box(GH_Box other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override bool IsValid => m_value.BoundingBox.IsValid;
        public override string TypeName => "Box";
        public override string TypeDescription => "Contains a single oriented box";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_Goo Duplicate() => new GH_Box(this);
        public override bool CastFrom(object source)
        {
            if (source is GH_Box box) { m_value = box.m_value; return true; }
            if (source is Box plain) { m_value = plain; return true; }
            if (source is BoundingBox bbox) { m_value = new Box(bbox); return true; }
            return false;
        }
        public override string ToString() => "Box";
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh mesh) : base(mesh) { }
        public GH_Mesh(GH_Mesh other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override string TypeName => "Mesh";
        public override string TypeDescription => "Contains a single mesh";
        public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public override IGH_Goo Duplicate() => new GH_Mesh(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHMesh(source, GH_Conversion.Both, ref target);
        }
        public override string ToString() => m_value == null ? "Null Mesh" : $"Mesh (V:{m_value.Vertices.Count})";
    }

    // The stand-in has no mesh face type of its own: a face is held as the mesh it belongs to.
    public class GH_MeshFace : GH_Goo<Mesh>
    {
        public GH_MeshFace() { }
        public GH_MeshFace(Mesh face) : base(face) { }
        public GH_MeshFace(GH_MeshFace other) : base(other.m_value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Mesh Face";
        public override string TypeDescription => "Contains a single mesh face";
        public override IGH_Goo Duplicate() => new GH_MeshFace(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHMeshFace(source, GH_Conversion.Both, ref target);
        }
        public override bool CastTo<Q>(out Q target)
        {
            if (m_value != null && typeof(Q).IsAssignableFrom(typeof(GH_Mesh)))
            {
                target = (Q)(object)new GH_Mesh(m_value);
                return true;
            }
            return base.CastTo(out target);
        }
        public override string ToString() => m_value == null ? "Null Mesh Face" : "Mesh Face";
    }

    public class GH_SubD : GH_GeometricGoo<SubD>
    {
        public GH_SubD() { }
        public GH_SubD(SubD subd) : base(subd) { }
        public GH_SubD(GH_SubD other) : base(other.m_value) { ReferenceID = other.ReferenceID; }
        public override string TypeName => "SubD";
        public override string TypeDescription => "Contains a single SubD";
        public override BoundingBox Boundingbox => m_value?.GetBoundingBox(true) ?? BoundingBox.Empty;
        public override IGH_Goo Duplicate() => new GH_SubD(this);
        public override bool CastFrom(object source)
        {
            var target = this;
            return GH_Convert.ToGHSubD(source, GH_Conversion.Both, ref target);
        }
        public override string ToString() => m_value == null ? "Null SubD" : "SubD";
    }

    public class GH_GeometryGroup : GH_GeometricGoo<List<IGH_GeometricGoo>>
    {
        public GH_GeometryGroup() { m_value = new List<IGH_GeometricGoo>(); }
        public List<IGH_GeometricGoo> Objects => m_value;
        public override bool IsValid => m_value.Count > 0 && m_value.All(o => o != null && o.IsValid);
        public override string TypeName => "Group";
        public override string TypeDescription => "Contains a collection of geometric objects";
        public override BoundingBox Boundingbox =>
            m_value.Where(o => o != null).Aggregate(BoundingBox.Empty, (box, o) => BoundingBox.Union(box, o.Boundingbox));
        public override IGH_Goo Duplicate()
        {
            var group = new GH_GeometryGroup { ReferenceID = ReferenceID };
            group.Objects.AddRange(m_value.Select(o => o?.DuplicateGeometry()));
            return group;
        }
        // Members the stand-in cannot transform (all but points) stay as they are.
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            for (int i = 0; i < m_value.Count; i++) m_value[i] = m_value[i]?.Transform(xform) ?? m_value[i];
            return this;
        }
        public override string ToString() => $"Group ({m_value.Count} objects)";
    }
}
