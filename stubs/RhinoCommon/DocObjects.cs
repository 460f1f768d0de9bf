// Plain stand-in for Rhino's RhinoCommon (namespaces Rhino.DocObjects and Rhino.DocObjects.Tables):
// document objects, their attributes and groups, and the object and group tables of a document.
using System.Collections;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public enum ObjectType { None = 0, Point, Curve, Surface, Brep, Mesh, InstanceDefinition, InstanceReference, BrepLoop, MeshFace, SubD }

    public class ObjectAttributes
    {
        public string Name { get; set; }
    }

    public class RhinoObject
    {
        public Guid Id { get; set; }
        public GeometryBase Geometry { get; set; }
        public ObjectType ObjectType { get; set; }
        public ObjectAttributes Attributes { get; set; } = new ObjectAttributes();
    }

    public class CurveObject : RhinoObject
    {
        public Curve CurveGeometry => Geometry as Curve;
    }

    public class MeshObject : RhinoObject
    {
        public Mesh MeshGeometry => Geometry as Mesh;
    }

    public class InstanceObject : RhinoObject
    {
        public InstanceObject() => ObjectType = ObjectType.InstanceReference;
        public InstanceDefinition InstanceDefinition { get; set; }
        // Host side sets where the instance is placed.
        public Transform InstanceXform { get; set; }
    }

    public class InstanceDefinition
    {
        private readonly RhinoObject[] objects;
        public InstanceDefinition(IEnumerable<RhinoObject> objects) => this.objects = objects.ToArray();
        public RhinoObject[] GetObjects() => (RhinoObject[])objects.Clone();
    }

    public class Group
    {
        internal Group(Guid id, int index, Guid[] members) { Id = id; Index = index; Members = members; }
        public Guid Id { get; }
        public int Index { get; }
        internal Guid[] Members { get; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly List<RhinoObject> objects = new();

        public Guid Add(GeometryBase g) => Add(g, null);

        public Guid Add(GeometryBase g, ObjectAttributes a)
        {
            RhinoObject o = g switch { Curve => new CurveObject(), Mesh => new MeshObject(), _ => new RhinoObject() };
            o.Id = Guid.NewGuid();
            o.Geometry = g;
            o.ObjectType = g.ObjectType;
            o.Attributes = new ObjectAttributes { Name = a?.Name };
            objects.Add(o);
            return o.Id;
        }

        public RhinoObject Find(Guid id) => objects.Find(o => o.Id == id);

        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GroupTable : IEnumerable<Group>
    {
        private readonly List<Group> groups = new();
        private readonly ObjectTable objects;

        internal GroupTable(ObjectTable objects) => this.objects = objects;

        public int Add(IEnumerable<Guid> objectIds)
        {
            groups.Add(new Group(Guid.NewGuid(), groups.Count, objectIds.ToArray()));
            return groups.Count - 1;
        }

        public Group FindId(Guid id) => groups.Find(g => g.Id == id);

        public RhinoObject[] GroupMembers(int groupIndex) =>
            groups[groupIndex].Members.Select(objects.Find).Where(o => o != null).ToArray();

        public IEnumerator<Group> GetEnumerator() => groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
