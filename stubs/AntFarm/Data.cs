// Working replacement of the AntFarm core (AntFarm.API), written for the AntFarmGH plug-in:
// geometric attribute values measured on Rhino objects, and the in-memory SQLite database.
using System.Data;
using AntFarm.API.Types;
using Mono.Data.Sqlite;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace AntFarm.API
{
    internal static class Measures
    {
        // A double, or null where the object's geometry has no such measure.
        internal static object Measure(RhinoObject rhinoObject, APIGeometricAttributeType type)
        {
            GeometryBase geometry = rhinoObject?.Geometry;
            if (geometry == null) return null;
            switch (type)
            {
                case APIGeometricAttributeType.CenterX:
                case APIGeometricAttributeType.CenterY:
                case APIGeometricAttributeType.CenterZ:
                    BoundingBox box = geometry.GetBoundingBox(true);
                    if (!box.IsValid) return null;
                    Point3d c = box.Center;
                    return type == APIGeometricAttributeType.CenterX ? c.X : type == APIGeometricAttributeType.CenterY ? c.Y : c.Z;
                case APIGeometricAttributeType.Length:
                    return geometry is Curve curve ? curve.GetLength() : null;
                case APIGeometricAttributeType.Perimeter:
                    return geometry is Curve closed && closed.IsClosed ? closed.GetLength() : null;
                case APIGeometricAttributeType.Area:
                    if (geometry is PolylineCurve polyline && polyline.IsClosed) return PlanarArea(polyline);
                    return geometry is Brep brep ? brep.GetArea() : null;
                case APIGeometricAttributeType.Volume:
                    return geometry is Brep solid ? solid.GetVolume() : null;
                default:
                    return null;
            }
        }

        // Shoelace in the polygon's own plane: half the length of the Newell normal; null when not planar.
        private static object PlanarArea(PolylineCurve polyline)
        {
            var points = new List<Point3d>();
            for (int i = 0; i < polyline.PointCount; i++) points.Add(polyline.Point(i));
            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) == 0) points.RemoveAt(points.Count - 1);
            if (points.Count < 3) return null;

            double nx = 0, ny = 0, nz = 0, cx = 0, cy = 0, cz = 0;
            for (int i = 0; i < points.Count; i++)
            {
                Point3d a = points[i], b = points[(i + 1) % points.Count];
                nx += (a.Y - b.Y) * (a.Z + b.Z);
                ny += (a.Z - b.Z) * (a.X + b.X);
                nz += (a.X - b.X) * (a.Y + b.Y);
                cx += a.X; cy += a.Y; cz += a.Z;
            }
            double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
            if (length == 0) return 0.0;
            cx /= points.Count; cy /= points.Count; cz /= points.Count;

            double size = points.Max(p => p.DistanceTo(points[0]));
            foreach (Point3d p in points)
            {
                double distance = ((p.X - cx) * nx + (p.Y - cy) * ny + (p.Z - cz) * nz) / length;
                if (Math.Abs(distance) > 1e-9 * Math.Max(1.0, size)) return null;
            }
            return length / 2;
        }
    }

    internal static class Sql
    {
        private static SqliteConnection connection;

        // One in-memory database per process, kept open.
        private static SqliteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new SqliteConnection("Data Source=:memory:");
                    connection.Open();
                }
                return connection;
            }
        }

        internal static string Quote(string identifier) => "\"" + (identifier ?? "").Replace("\"", "\"\"") + "\"";

        // Replaces each data set's table: ComponentId, then a column per attribute. All or nothing.
        internal static void WriteTables(List<APIDataSet> dataSets)
        {
            if (dataSets.Count == 0) return;
            try
            {
                using SqliteTransaction transaction = Connection.BeginTransaction();
                foreach (APIDataSet dataSet in dataSets) WriteTable(dataSet, transaction);
                transaction.Commit();
            }
            catch (SqliteException ex)
            {
                throw new APIException(APIExceptionCode.Failed, ex.Message, ex);
            }
        }

        private static void WriteTable(APIDataSet dataSet, SqliteTransaction transaction)
        {
            List<APIAttribute> attributes = dataSet.GetAttributes();
            string table = Quote(dataSet.Name);
            var columns = new List<string> { "\"ComponentId\" TEXT" };
            columns.AddRange(attributes.Select(a => (Quote(a.Name) + " " + ColumnType(a.AttributeType)).TrimEnd()));
            Execute(transaction, $"DROP TABLE IF EXISTS {table}");
            Execute(transaction, $"CREATE TABLE {table} ({string.Join(", ", columns)})");

            string insert = $"INSERT INTO {table} VALUES ({string.Join(", ", Enumerable.Range(0, attributes.Count + 1).Select(i => "@p" + i))})";
            foreach (APIRecord record in dataSet.GetRecords().Values)
            {
                using var command = new SqliteCommand(insert, Connection, transaction);
                command.Parameters.AddWithValue("@p0", record.ComponentId.ToString());
                for (int i = 0; i < attributes.Count; i++)
                {
                    record.Values.TryGetValue(attributes[i], out object value);
                    command.Parameters.AddWithValue("@p" + (i + 1), ToSql(value));
                }
                command.ExecuteNonQuery();
            }
        }

        private static string ColumnType(APIAttributeType type)
        {
            switch (type)
            {
                case APIAttributeType.Integer: return "INTEGER";
                case APIAttributeType.Boolean: return "BOOLEAN";
                case APIAttributeType.Number:
                case APIAttributeType.Custom:
                case APIAttributeType.Geometric: return "DOUBLE"; // REAL affinity; read back as double
                case APIAttributeType.Text:
                case APIAttributeType.Time:
                case APIAttributeType.Category: return "TEXT";
                default: return "";
            }
        }

        // Elements by name, colours as #AARRGGBB, times as ISO text.
        private static object ToSql(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case APIElement element: return element.Name;
                case APIColour colour: return colour.ToString();
                case System.Drawing.Color colour: return new APIColour(colour).ToString();
                case DateTime time: return time.ToString("yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                case float single: return (double)single;
                case Guid id: return id.ToString();
                default: return value;
            }
        }

        private static void Execute(SqliteTransaction transaction, string sql)
        {
            using var command = new SqliteCommand(sql, Connection, transaction);
            command.ExecuteNonQuery();
        }

        // Runs any SQL; the first result set with columns becomes the table.
        internal static DataTable Query(string sql)
        {
            try
            {
                using var command = new SqliteCommand(sql, Connection);
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.FieldCount == 0 && reader.NextResult()) { }

                var table = new DataTable("Result");
                var rows = new List<object[]>();
                int count = reader.FieldCount;
                while (count > 0 && reader.Read())
                {
                    var row = new object[count];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                for (int i = 0; i < count; i++)
                {
                    // The column takes the one type its values share, else object.
                    List<Type> types = rows.Select(r => r[i]).Where(v => v != null && v != DBNull.Value).Select(v => v.GetType()).Distinct().ToList();
                    string name = reader.GetName(i);
                    string unique = name;
                    for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                    table.Columns.Add(unique, types.Count == 1 ? types[0] : typeof(object));
                }
                foreach (object[] row in rows) table.Rows.Add(row);
                return table;
            }
            catch (SqliteException ex)
            {
                throw new APIException(APIExceptionCode.Failed, ex.Message, ex);
            }
        }
    }
}
