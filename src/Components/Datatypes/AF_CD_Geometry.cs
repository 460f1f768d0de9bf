/*
 * Wraps any Grasshopper geometric goo together with a Guid so AntFarm components can carry
 * geometry along with an identity. The Id comes from one of four places: the constructor,
 * CastFrom, LoadGeometry(doc) or BakeGeometry. CastFrom reuses the Rhino reference id of
 * referenced geometry or makes a new Guid. LoadGeometry(doc) copies ReferenceID, and BakeGeometry
 * takes the id of the newly baked object. Bounding box, validity and reference state are read from
 * the wrapped Value, so Value must be set before they are used. Casting out is limited to Brep and
 * Curve goo through Grasshopper's converters.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using Mesh = Rhino.Geometry.Mesh;
using Plane = Rhino.Geometry.Plane;

namespace AntFarmGH.Components.Datatypes
{
    /// <summary>
    /// Value stays null after the parameterless constructor until CastFrom or LoadGeometry assigns
    /// it, and the forwarding properties below read Value without a null check.
    /// </summary>
    public class AF_CD_Geometry : IGH_GeometricGoo, IGH_BakeAwareData
    {
        #region Properties

        /// <summary>
        /// Guid.Empty means no identity has been assigned yet; CastFrom uses that as its cue to
        /// generate one.
        /// </summary>
        public Guid Id { get; private set; }

        public IGH_GeometricGoo Value { get; private set; }

        public BoundingBox Boundingbox => Value.Boundingbox;

        /// <summary>
        /// Reads the wrapped goo's reference id. The setter discards what is assigned, so the
        /// reference changes only when Value is replaced.
        /// </summary>
        public Guid ReferenceID
        {
            get => Value.ReferenceID;
            set { }
        }

        public bool IsReferencedGeometry => Value.IsReferencedGeometry;

        public bool IsGeometryLoaded => Value.IsGeometryLoaded;

        public bool IsValid => Value.IsValid;

        public string IsValidWhyNot => Value.IsValidWhyNot;

        public string TypeName => "AntFarm Geometry Type";
        public string TypeDescription => "AntFarm Geometry Type";

        /// <summary>
        /// Uses the wrapped goo's untransformed bounding box.
        /// </summary>
        public BoundingBox ClippingBox => Value.Boundingbox;

        #endregion Properties

        #region IGH_PreviewData

        public bool Hidden { get; set; }

        /// <summary>
        /// The item draws nothing itself; AF_CD_GeometryParameter draws each item's Value instead.
        /// </summary>
        public bool IsPreviewCapable => false;


        #endregion IGH_PreviewData
        #region Methods

        public AF_CD_Geometry() { }

        public AF_CD_Geometry(Guid id, IGH_GeometricGoo goo)
        {
            Id = id;
            Value = goo;
        }

        /// <summary>
        /// Puts the word "Referenced" in front when the goo points at a Rhino document object, and
        /// appends Value.TypeName after "|Type: ".
        /// </summary>
        public override string ToString()
        {
            if (IsReferencedGeometry)
            {
                return "Referenced Geometry|Type: " + Value.TypeName;
            }
            else
            {
                return "Geometry|Type: " + Value.TypeName;
            }
        }

        /// <summary>
        /// Only geometry that is not already referenced from the Rhino document is baked;
        /// referenced geometry reports its current Id instead of adding a copy.
        /// Instances.ActiveCanvas is dereferenced directly, so a canvas must be open when this
        /// runs.
        /// </summary>
        public bool BakeGeometry(RhinoDoc doc,ObjectAttributes att, out Guid obj_guid)
        {
            if (!IsReferencedGeometry)
            {
                GH_BakeUtility bakeUtility = new GH_BakeUtility(Instances.ActiveCanvas.Document);
                if (bakeUtility.BakeObject(Value, att, doc))
                {
                    // Id is replaced only when exactly one object was baked. If the goo produced
                    // several objects, Id keeps its earlier value.
                    if (bakeUtility.BakedCount == 1)
                    {
                        Id = bakeUtility.BakedIds[0];
                        obj_guid= Id;
                        return true;
                    }
                }
            }
            obj_guid = Id;
            return true;
        }

        /// <summary>
        /// Accepts any IGH_GeometricGoo, including another AF_CD_Geometry, which is then wrapped.
        /// Plain Rhino geometry and other objects return false. An Id that is already set is kept.
        /// </summary>
        public bool CastFrom(object source)
        {
            if (source == null) { return false; }
            if (typeof(IGH_GeometricGoo).IsAssignableFrom(source.GetType()))
            {
                // from IGH_Geometry
                Value = (IGH_GeometricGoo)source;
                if (Id == Guid.Empty)
                {
                    // No id, generate based on referencedGeoemtry
                    if (Value.IsReferencedGeometry)
                    {
                        // A referenced object takes the Rhino object's Guid as its Id, so casting
                        // the same document object twice gives the same Id.
                        Id = Value.ReferenceID;
                    }
                    else
                    {
                        Id = Guid.NewGuid();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// T is tested against GH_Brep first. A target such as object or IGH_Goo, which both
        /// GH_Brep and GH_Curve satisfy, therefore only ever gets a brep conversion attempt; if
        /// that fails the result is false, not a curve.
        /// </summary>
        public bool CastTo<T>(out T target)
        {
            if (Value == null)
            {
                target = default;
                return false;
            }
            if (typeof(T).IsAssignableFrom(typeof(GH_Brep)))
            {
                GH_Brep brep = new GH_Brep();
                // GH_Conversion.Both allows secondary conversions as well as primary ones, so goo
                // of another kind can still convert when Grasshopper supports it.
                if (GH_Convert.ToGHBrep(Value, GH_Conversion.Both, ref brep))
                {
                    target = (T)(object)brep;
                    return true;
                }
            }
            else if (typeof(T).IsAssignableFrom(typeof(GH_Curve)))
            {
                GH_Curve curve = new GH_Curve();
                if (GH_Convert.ToGHCurve(Value, GH_Conversion.Both, ref curve))
                {
                    target = (T)(object)curve;
                    return true;
                }
            }
            target = default;
            return false;
        }

        public void ClearCaches()
        {
            return;
        }

        /// <summary>
        /// The copy shares the same Value instance and the same Id, so it is a new wrapper around
        /// the same geometry.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            return new AF_CD_Geometry(Id, Value);
        }

        public IGH_GeometricGoo DuplicateGeometry()
        {
            return Value;
        }

        public IGH_GooProxy EmitProxy()
        {
            return null;
        }

        /// <summary>
        /// Transforms the existing axis-aligned box, so after a rotation the result encloses the
        /// rotated box and is not a tight fit around the geometry.
        /// </summary>
        public BoundingBox GetBoundingBox(Transform xform)
        {
            var bbox = Boundingbox;
            bbox.Transform(xform);
            return bbox;
        }

        public bool LoadGeometry()
        {
            return true;
        }

        /// <summary>
        /// Rebuilds Value from the document object whose id is the current ReferenceID. Because
        /// ReferenceID is read from Value, Value must already be set. Returns false only when no
        /// object with that id exists.
        /// </summary>
        public bool LoadGeometry(RhinoDoc doc)
        {
            var rhinoObject = doc.Objects.Find(ReferenceID);
            if (rhinoObject == null)
            {
                return false;
            }
            // Id is switched to the reference id before any conversion, so it changes even when
            // the object type below is not converted.
            Id = ReferenceID;

            // Find object
            switch (rhinoObject.ObjectType)
            {
                case Rhino.DocObjects.ObjectType.Brep:
                    GH_Brep brep = new GH_Brep();
                    if (GH_Convert.ToGHBrep(rhinoObject, GH_Conversion.Both, ref brep))
                    {
                        Value = brep;
                    }
                    break;

                case Rhino.DocObjects.ObjectType.BrepLoop:
                    break;

                case Rhino.DocObjects.ObjectType.Curve:
                    GH_Curve curve = new GH_Curve();
                    if (GH_Convert.ToGHCurve(rhinoObject, GH_Conversion.Both, ref curve))
                    {
                        Value = curve;
                    }
                    break;

                case Rhino.DocObjects.ObjectType.InstanceDefinition:
                    break;

                case Rhino.DocObjects.ObjectType.InstanceReference:
                    break;

                case Rhino.DocObjects.ObjectType.Mesh:
                    GH_Mesh mesh = new GH_Mesh();
                    if (GH_Convert.ToGHMesh(rhinoObject, GH_Conversion.Both, ref mesh))
                    {
                        Value = mesh;
                    }
                    break;

                case Rhino.DocObjects.ObjectType.MeshFace:
                    GH_MeshFace meshface = new GH_MeshFace();
                    if (GH_Convert.ToGHMeshFace(rhinoObject, GH_Conversion.Both, ref meshface))
                    {
                        // The mesh-face goo is duplicated and cast to IGH_GeometricGoo before it
                        // replaces Value; if that cast fails, Value is unchanged.
                        if (meshface.Duplicate().CastTo(out IGH_GeometricGoo goo))
                        {
                            Value = goo;
                        }
                    }
                    break;

                case Rhino.DocObjects.ObjectType.Point:
                    GH_Point point = new GH_Point();
                    if (GH_Convert.ToGHPoint(rhinoObject, GH_Conversion.Both, ref point))
                    {
                        Value = point;
                    }
                    break;

                case Rhino.DocObjects.ObjectType.SubD:
                    GH_SubD subd = new GH_SubD();
                    if (GH_Convert.ToGHSubD(rhinoObject, GH_Conversion.Both, ref subd))
                    {
                        Value = subd;
                    }
                    break;

                case Rhino.DocObjects.ObjectType.Surface:
                    break;
            }
            return true;
        }

        public IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            return null;
        }

        public bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return true;
        }

        public object ScriptVariable()
        {
            return this;
        }

        public IGH_GeometricGoo Transform(Transform xform)
        {
            return null;
        }

        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
        #endregion Methods

    }
}
