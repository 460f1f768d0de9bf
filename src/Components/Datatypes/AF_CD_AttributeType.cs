/*
 * Carries an attribute kind along Grasshopper wires without creating any AntFarm API object: the
 * kind, a geometric subtype and a category reference. Each constructor sets one combination of
 * these. The geometric constructor fixes the kind to Geometric, and the category constructor fixes
 * it to Category with subtype Undefined. CastFrom can later turn an instance into a Category kind,
 * and ToString reads only the kind and subtype.
 */
using AntFarm.API.Types;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public partial class AF_CD_AttributeType : IGH_Goo, GH_ISerializable
    {
        #region: Properties
        /// <summary>
        /// Attribute type.
        /// </summary>
        internal APIAttributeType AttributeType { get; private set; }

        /// <summary>
        /// Geometric type.
        /// </summary>
        internal APIGeometricAttributeType GeometricAttributeType { get;private set; }

        /// <summary>
        /// The Category reference, when Attribute is of Category type.
        /// </summary>
        internal AF_CD_Category Category { get; private set; }
        #endregion

        #region: Constructors
        /// <summary>
        /// Default base constructor.
        /// </summary>
        public AF_CD_AttributeType()
        {
        }

        /// <summary>
        /// Non-geometric types always carry GeometricAttributeType Undefined, so ToString prints no
        /// GeoType for them.
        /// </summary>
        public AF_CD_AttributeType(APIAttributeType type)
        {
            AttributeType = type;
            GeometricAttributeType = APIGeometricAttributeType.Undefined;
        }

        /// <summary>
        /// Sets the Geometric kind with the given subtype; Category stays null.
        /// </summary>
        public AF_CD_AttributeType(APIGeometricAttributeType geoType)
        {
            AttributeType = APIAttributeType.Geometric;
            GeometricAttributeType = geoType;

        }
        /// <summary>
        /// The category reference is stored as given, not copied, so later changes to that category
        /// object show through this instance.
        /// </summary>
        public AF_CD_AttributeType(AF_CD_Category category)
        {
            AttributeType =  APIAttributeType.Category;
            Category = category;
            GeometricAttributeType = APIGeometricAttributeType.Undefined;
        }
        #endregion

        #region: Methods
        public bool IsValid => true;
        public string TypeName => "AntFarm AttributeType Type";
        public string TypeDescription => "AntFarm AttributeType Type";
        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Only a category casts. It becomes a Category type and GeometricAttributeType is left as
        /// it was. Other sources return false.
        /// </summary>
        public bool CastFrom(object source)
        {
            if (source is AF_CD_Category category)
            {
                AttributeType = APIAttributeType.Category;
                Category = category;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            try
            {
                // Only the Geometric kind prints its subtype: a Geometric value gives
                // AttributeType:Geometric|GeoType: followed by the subtype name. A Category kind
                // prints no category name.
                if (AttributeType == APIAttributeType.Geometric)
                {
                    return $"AttributeType:{AttributeType}|GeoType:{GeometricAttributeType}";
                }
                else
                {
                    return $"AttributeType:{AttributeType}";
                }
            }
            catch (AntFarm.API.APIException ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns the same instance rather than a copy, so a CastFrom on what one component
        /// received also changes what every other holder sees.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            return this;
        }

        public bool CastTo<T>(out T target)
        {
            target = default(T);
            return false;
        }

        public IGH_GooProxy EmitProxy()
        {
            return null;
        }

        public object ScriptVariable()
        {
            return this;
        }

        /// <summary>
        /// Write and Read both return false and touch neither writer nor reader, so no state of
        /// this type is stored or restored through them.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            return false;
        }

        public bool Read(GH_IReader reader)
        {
            return false;
        }
        #endregion
    }
}
