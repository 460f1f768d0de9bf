// Plain stand-in for Grasshopper (namespace Grasshopper.Kernel): GH_Convert, which turns plain values,
// goo, text and Rhino objects into one another, and GH_BakeUtility, which adds goo geometry to a
// Rhino document.
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Point = Rhino.Geometry.Point;

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        private static bool Secondary(GH_Conversion type) => (type & GH_Conversion.Secondary) != 0;
        private static bool Primary(GH_Conversion type) => (type & GH_Conversion.Primary) != 0;

        // Goo for any value: goo stays as it is, plain values get their goo, anything else is wrapped.
        public static IGH_Goo ToGoo(object data) => data switch
        {
            null => null,
            IGH_Goo goo => goo,
            string text => new GH_String(text),
            int number => new GH_Integer(number),
            long number => new GH_Integer((int)number),
            short number => new GH_Integer(number),
            byte number => new GH_Integer(number),
            double number => new GH_Number(number),
            float number => new GH_Number(number),
            decimal number => new GH_Number((double)number),
            bool value => new GH_Boolean(value),
            Color colour => new GH_Colour(colour),
            DateTime time => new GH_Time(time),
            _ => (IGH_Goo)ToGeometricGoo(data) ?? new GH_ObjectWrapper(data),
        };

        // Geometry goo for plain geometry, a goo or a Rhino object (then referenced: ReferenceID is its id).
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            if (data is IGH_GeometricGoo goo) return goo;
            var raw = Raw(data, out Guid reference);
            IGH_GeometricGoo result = raw switch
            {
                Point3d point => new GH_Point(point),
                Point point => new GH_Point(point.Location),
                Line line => new GH_Line(line),
                Arc arc => new GH_Arc(arc),
                Circle circle => new GH_Circle(circle),
                Box box => new GH_Box(box),
                Curve curve => new GH_Curve(curve),
                Brep brep => brep.IsSurface ? new GH_Surface(brep) : new GH_Brep(brep),
                Mesh mesh => new GH_Mesh(mesh),
                SubD subd => new GH_SubD(subd),
                _ => null,
            };
            if (result != null) result.ReferenceID = reference;
            return result;
        }

        // The plain value inside a goo or a Rhino object.
        private static object Raw(object data, out Guid reference)
        {
            reference = Guid.Empty;
            if (data is RhinoObject rhinoObject)
            {
                reference = rhinoObject.Id;
                return rhinoObject.Geometry;
            }
            if (data is IGH_GeometricGoo geometric) reference = geometric.ReferenceID;
            return data switch
            {
                GH_Point goo => goo.Value,
                GH_Line goo => goo.Value,
                GH_Arc goo => goo.Value,
                GH_Circle goo => goo.Value,
                GH_Box goo => goo.Value,
                GH_Curve goo => goo.Value,
                GH_Surface goo => goo.Value,
                GH_Brep goo => goo.Value,
                GH_Mesh goo => goo.Value,
                GH_MeshFace goo => goo.Value,
                GH_SubD goo => goo.Value,
                GH_ObjectWrapper goo => goo.Value,
                _ => data,
            };
        }

        /// <summary>
        /// The ToGH methods below pass their conversion_level to nowhere, so in this stub primary
        /// and secondary conversions are treated alike, for example a Box becomes a Brep at either
        /// level. Grasshopper's own GH_Convert takes the conversion level into account.
        /// </summary>
        private static bool SetGeometry<TGoo, TValue>(object data, ref TGoo target, Func<object, (bool, TValue)> convert)
            where TGoo : GH_Goo<TValue>, new()
        {
            var raw = Raw(data, out Guid reference);
            if (ReferenceEquals(raw, data) && data is IGH_Goo goo)
            {
                // Goo of another kind (a plug-in's own) converts itself.
                if (!goo.CastTo(out TGoo converted) || converted == null) return false;
                target ??= new TGoo();
                target.Value = converted.Value;
                if (target is IGH_GeometricGoo g && converted is IGH_GeometricGoo c) g.ReferenceID = c.ReferenceID;
                return true;
            }
            var (ok, value) = convert(raw);
            if (!ok) return false;
            target ??= new TGoo();
            target.Value = value;
            if (target is IGH_GeometricGoo geometric) geometric.ReferenceID = reference;
            return true;
        }

        public static bool ToGHBrep(object data, GH_Conversion conversion_level, ref GH_Brep target) =>
            SetGeometry<GH_Brep, Brep>(data, ref target, raw => raw switch
            {
                Brep brep => (true, brep),
                Box box => (true, box.ToBrep()),
                BoundingBox bbox when bbox.IsValid => (true, new Box(bbox).ToBrep()),
                _ => (false, null),
            });

        public static bool ToGHCurve(object data, GH_Conversion conversion_level, ref GH_Curve target) =>
            SetGeometry<GH_Curve, Curve>(data, ref target, raw => raw switch
            {
                Curve curve => (true, curve),
                Line line => (true, new LineCurve(line)),
                _ => (false, null),
            });

        public static bool ToGHMesh(object data, GH_Conversion conversion_level, ref GH_Mesh target) =>
            SetGeometry<GH_Mesh, Mesh>(data, ref target, raw => raw is Mesh mesh ? (true, mesh) : (false, null));

        public static bool ToGHMeshFace(object data, GH_Conversion conversion_level, ref GH_MeshFace target) =>
            SetGeometry<GH_MeshFace, Mesh>(data, ref target, raw => raw is Mesh mesh ? (true, mesh) : (false, null));

        public static bool ToGHPoint(object data, GH_Conversion conversion_level, ref GH_Point target) =>
            SetGeometry<GH_Point, Point3d>(data, ref target, raw => raw switch
            {
                Point3d point => (true, point),
                Point point => (true, point.Location),
                _ => (false, default),
            });

        public static bool ToGHSubD(object data, GH_Conversion conversion_level, ref GH_SubD target) =>
            SetGeometry<GH_SubD, SubD>(data, ref target, raw => raw is SubD subd ? (true, subd) : (false, null));

        private static object Plain(object data) => data is IGH_Goo goo && !(data is IGH_GeometricGoo) ? goo.ScriptVariable() : data;

        private static bool ParseDouble(string text, out double value) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
            double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);

        public static bool ToBoolean(object data, out bool destination, GH_Conversion conversion_level)
        {
            destination = false;
            switch (Plain(data))
            {
                case bool value when Primary(conversion_level): destination = value; return true;
                case int number when Secondary(conversion_level): destination = number != 0; return true;
                case double number when Secondary(conversion_level): destination = number != 0; return true;
                case string text when Secondary(conversion_level):
                    text = text.Trim();
                    if (bool.TryParse(text, out destination)) return true;
                    switch (text.ToLowerInvariant())
                    {
                        case "yes": case "y": case "1": destination = true; return true;
                        case "no": case "n": case "0": destination = false; return true;
                    }
                    return false;
                default: return false;
            }
        }

        public static bool ToDouble(object data, out double destination, GH_Conversion conversion_level)
        {
            destination = 0;
            switch (Plain(data))
            {
                case double number when Primary(conversion_level): destination = number; return true;
                case float number when Primary(conversion_level): destination = number; return true;
                case int number when Secondary(conversion_level): destination = number; return true;
                case long number when Secondary(conversion_level): destination = number; return true;
                case bool value when Secondary(conversion_level): destination = value ? 1 : 0; return true;
                case string text when Secondary(conversion_level): return ParseDouble(text.Trim(), out destination);
                default: return false;
            }
        }

        public static bool ToInt32(object data, out int destination, GH_Conversion conversion_level)
        {
            destination = 0;
            switch (Plain(data))
            {
                case int number when Primary(conversion_level): destination = number; return true;
                case long number when Secondary(conversion_level) && number >= int.MinValue && number <= int.MaxValue:
                    destination = (int)number; return true;
                case double number when Secondary(conversion_level) && !double.IsNaN(number) && Math.Abs(number) <= int.MaxValue:
                    destination = (int)Math.Round(number); return true;
                case bool value when Secondary(conversion_level): destination = value ? 1 : 0; return true;
                case string text when Secondary(conversion_level):
                    text = text.Trim();
                    if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out destination)) return true;
                    if (ParseDouble(text, out double d) && Math.Abs(d) <= int.MaxValue) { destination = (int)Math.Round(d); return true; }
                    return false;
                default: return false;
            }
        }

        public static bool ToString(object data, out string destination, GH_Conversion conversion_level)
        {
            destination = null;
            var plain = Plain(data);
            if (plain is string text && Primary(conversion_level)) { destination = text; return true; }
            if (plain == null || !Secondary(conversion_level)) return false;
            destination = data is IGH_Goo goo ? goo.ToString() : Convert.ToString(plain, CultureInfo.InvariantCulture);
            return true;
        }

        public static bool ToDate(object data, out DateTime destination, GH_Conversion conversion_level)
        {
            destination = DateTime.MinValue;
            switch (Plain(data))
            {
                case DateTime time when Primary(conversion_level): destination = time; return true;
                case string text when Secondary(conversion_level):
                    return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out destination) ||
                           DateTime.TryParse(text, out destination);
                default: return false;
            }
        }

        public static bool ToColor(object data, out Color destination, GH_Conversion conversion_level)
        {
            destination = Color.Empty;
            switch (Plain(data))
            {
                case Color colour when Primary(conversion_level): destination = colour; return true;
                case int argb when Secondary(conversion_level): destination = Color.FromArgb(argb); return true;
                case string text when Secondary(conversion_level):
                    text = text.Trim();
                    var parts = text.Split(',');
                    if (parts.Length == 3 || parts.Length == 4)
                    {
                        var channels = new int[parts.Length];
                        for (int i = 0; i < parts.Length; i++)
                            if (!int.TryParse(parts[i].Trim(), out channels[i]) || channels[i] < 0 || channels[i] > 255) return false;
                        destination = parts.Length == 3
                            ? Color.FromArgb(channels[0], channels[1], channels[2])
                            : Color.FromArgb(channels[0], channels[1], channels[2], channels[3]);
                        return true;
                    }
                    var named = Color.FromName(text);
                    if (!named.IsKnownColor) return false;
                    destination = named;
                    return true;
                default: return false;
            }
        }

        // Goo CastTo support: a goo value as a plain value or simple goo of another kind.
        internal static bool TryConvert(object data, Type target, out object result)
        {
            result = null;
            const GH_Conversion both = GH_Conversion.Both;
            if (target == typeof(double) && ToDouble(data, out double d, both)) result = d;
            else if (target == typeof(int) && ToInt32(data, out int i, both)) result = i;
            else if (target == typeof(bool) && ToBoolean(data, out bool b, both)) result = b;
            else if (target == typeof(string) && ToString(data, out string s, both)) result = s;
            else if (target == typeof(DateTime) && ToDate(data, out DateTime t, both)) result = t;
            else if (target == typeof(Color) && ToColor(data, out Color c, both)) result = c;
            else if (target == typeof(GH_Number) && ToDouble(data, out d, both)) result = new GH_Number(d);
            else if (target == typeof(GH_Integer) && ToInt32(data, out i, both)) result = new GH_Integer(i);
            else if (target == typeof(GH_Boolean) && ToBoolean(data, out b, both)) result = new GH_Boolean(b);
            else if (target == typeof(GH_String) && ToString(data, out s, both)) result = new GH_String(s);
            else if (target == typeof(GH_Time) && ToDate(data, out t, both)) result = new GH_Time(t);
            else if (target == typeof(GH_Colour) && ToColor(data, out c, both)) result = new GH_Colour(c);
            return result != null;
        }

        // An item as goo of type T, the way a parameter takes it in: an item of the type as it is,
        // plain values through ToGoo, else a new T's CastFrom. Null stays null.
        internal static bool CastGoo<T>(object item, Func<T> instantiate, out T result, out string error)
        {
            result = default;
            error = null;
            if (item == null || item is T) { result = (T)item; return true; }
            var goo = ToGoo(item);
            if (goo is T direct) { result = direct; return true; }
            object source = goo is GH_ObjectWrapper && !(item is IGH_Goo) ? item : goo;
            T fresh = default;
            try
            {
                fresh = instantiate();
                if (fresh is IGH_Goo target && target.CastFrom(source)) { result = fresh; return true; }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            if (goo != null && goo.CastTo(out T converted) && converted != null) { result = converted; return true; }
            string to = fresh is IGH_Goo named ? named.TypeName : typeof(T).Name;
            error = $"Data conversion failed from {goo?.TypeName ?? item.GetType().Name} to {to}";
            return false;
        }

        // A new T for CastFrom, or default when T is abstract or an interface.
        internal static T Instantiate<T>()
        {
            var type = typeof(T);
            if (type.IsAbstract || type.IsInterface || type.GetConstructor(Type.EmptyTypes) == null) return default;
            return (T)Activator.CreateInstance(type);
        }
    }

    public class GH_BakeUtility
    {
        private readonly GH_Document document;

        public GH_BakeUtility(GH_Document document) { this.document = document; }

        public int BakedCount => BakedIds.Count;
        public List<Guid> BakedIds { get; } = new List<Guid>();

        // Adds the goo's geometry (each member of a group) to the Rhino document.
        public bool BakeObject(IGH_GeometricGoo obj, ObjectAttributes att, RhinoDoc doc)
        {
            if (obj == null || doc == null) return false;
            if (obj is GH_GeometryGroup group)
            {
                bool any = false;
                foreach (var member in group.Objects) any |= BakeObject(member, att, doc);
                return any;
            }
            GeometryBase geometry = obj switch
            {
                GH_Point point => new Point(point.Value),
                GH_Line line => new LineCurve(line.Value),
                GH_Curve curve => curve.Value,
                GH_Box box => box.Value.ToBrep(),
                GH_Brep brep => brep.Value,
                GH_Surface surface => surface.Value,
                GH_Mesh mesh => mesh.Value,
                GH_SubD subd => subd.Value,
                _ => null,
            };
            if (geometry == null)
            {
                if (obj is IGH_BakeAwareData aware && aware.BakeGeometry(doc, att, out Guid id) && id != Guid.Empty)
                {
                    BakedIds.Add(id);
                    return true;
                }
                return false;
            }
            BakedIds.Add(att == null ? doc.Objects.Add(geometry) : doc.Objects.Add(geometry, att));
            return true;
        }
    }
}
