using AntFarm.API;
using AntFarm.API.Types;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public partial class AF_CD_Attribute : IGH_Goo, GH_ISerializable
    {
        #region: Properties
        /// <summary>
        /// Provides access to the Attribute Name.
        /// </summary>
        internal string Name => APIAttribute.Name;

        /// <summary>
        /// Provides access to the Attribute Id.
        /// </summary>
        internal Guid Id => APIAttribute.Id;

        /// <summary>
        /// Provides access to the Attribute Type.
        /// </summary>
        internal APIAttributeType AttributeType
        {
            // Reads through to the wrapped API attribute, so the value is never held on this
            // wrapper.
            get { return APIAttribute.AttributeType; }
            // The setter discards its value. Assignments to AttributeType leave the type
            // unchanged; the type only changes when APIAttribute is replaced.
            private set { return; }
        }

        /// <summary>
        /// Provides access to the GeometricAttributeType.
        /// </summary>
        internal APIGeometricAttributeType GeometricAttribute => APIAttribute.GeometricAttribute;

        /// <summary>
        /// The AntFarm API Attribute object. 
        /// </summary>
        internal APIAttribute APIAttribute { get; private set; }

        /// <summary>
        /// The Category reference, when Attribute is of Category type.
        /// </summary>
        internal AF_CD_Category Category { get; private set; }

        /// <summary>
        /// Attribute may have relationship elements if Attribute is a Relationsip type.
        /// </summary>
        internal Dictionary<Guid, AF_CD_Element> Elements { get; private set; }
        #endregion

        #region: Constructors
        /// <summary>
        /// Default base constructor.
        /// </summary>
        public AF_CD_Attribute() { }

        /// <summary>
        /// Create new gh attribute from existing api attribute.
        /// </summary>
        public AF_CD_Attribute(APIAttribute attribute)
        {
            // Only AF_CD_Exception is caught and it is rethrown unchanged, so every exception
            // still reaches the caller. A null attribute fails at the Category access.
            try
            {
                APIAttribute = attribute;
                if (attribute.Category != null)
                {
                    // The Category wrapper is built only for category attributes and stays null
                    // for the rest. Elements is never set here, so it remains null.
                    Category = new AF_CD_Category(attribute.Category);
                }
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Create new AntFarm Attribute from name and APIGeometricAttributeType.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="geoType"></param>
        public AF_CD_Attribute(string name, APIGeometricAttributeType geoType)
        {
            // Every API call in this class passes Constants.GetKey() as its first argument.
            APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), name, geoType);
        }

        /// <summary>
        /// Create new AntFarm Attribute from name and category.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="category"></param>
        public AF_CD_Attribute(string name, AF_CD_Category category)
        {
            // This creates a new API attribute first. The elements from the wrapper category are
            // then converted and written onto that attribute's API category.
            APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), name, category.APICategory);
            Category = category;

            List<APIElement> elements = new();

            //convert elements
            foreach (AF_CD_Element elem in category.Elements)
            {
                List<APIProperty> properties = new();

                foreach (AF_CD_Property prop in elem.Properties)
                {
                    //build api property
                    APIPropertyType apiPropType;

                    // The cache is refreshed on every property, so a property type created earlier
                    // in this loop is found and reused instead of being created twice.
                    if (AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), refreshCache: true).Contains(prop.PropertyType.Name))
                    {
                        //use existing
                        apiPropType = AntFarmAPI.PropertyTypeGet(Constants.GetKey(), prop.PropertyType.Name, true);
                        // An existing property type is reused by name, but its base type is
                        // overwritten with the incoming one. This affects every property that
                        // shares that type.
                        apiPropType.UpdateBaseType(prop.PropertyType.PropertyBaseType.BaseType);
                    }
                    else
                    {
                        apiPropType = AntFarmAPI.PropertyTypeNew(Constants.GetKey(), prop.PropertyType.Name, prop.PropertyType.PropertyBaseType.BaseType);
                    }

                    properties.Add(AntFarmAPI.PropertyNew(Constants.GetKey(),
                        prop.Name,
                        apiPropType,
                        prop.Value));

                }
                // Each element's colour is copied into a new APIColour together with its rebuilt
                // property list.
                elements.Add(AntFarmAPI.ElementNew(Constants.GetKey(),
                    elem.Name,
                    properties,
                    new APIColour(elem.Colour)));
            }

            // This replaces the category's element list with the converted one. An empty Elements
            // list on the input category gives an empty list here.
            APIAttribute.Category.UpdateElements(elements);
        }
        #endregion

        #region: Methods
        /// <summary>
        /// Update attribute with a changed AttributeType.
        /// </summary>
        /// <exception cref="AF_CD_Exception"></exception>
        internal void ChangeAtterType(AF_CD_Attribute attribute)
        {
            // Every failure inside the switch is wrapped in AF_CD_Exception with code Failed, and
            // the original exception is kept as the inner exception.
            try
            {
                // A new API attribute is created under the current Name with the type taken from
                // the argument. The previous API attribute is simply replaced. Category is set in
                // the category branch and cleared otherwise.
                switch (attribute.AttributeType)
                {
                    case APIAttributeType.Geometric:
                        AttributeType = attribute.AttributeType;
                        APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), Name, attribute.GeometricAttribute);
                        Category = null;
                        break;
                    case APIAttributeType.Category:
                        AttributeType = attribute.AttributeType;
                        APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), Name, attribute.APIAttribute.Category);
                        Category = attribute.Category;
                        break;
                    default:
                        AttributeType = attribute.AttributeType;
                        APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), Name, attribute.AttributeType);
                        Category = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, ex.Message, ex);
            }
        }

        /// <summary>
        /// Every instance is reported as valid, including one made with the parameterless
        /// constructor whose APIAttribute is null.
        /// </summary>
        public bool IsValid => true;
        public string TypeName => "AntFarm Attribute Type";
        public string TypeDescription => "AntFarm Attribute Type";

        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only GH_String input is accepted, and it creates a new API attribute of the enum's
        /// default type under that name. Any other input returns false.
        /// </summary>
        public bool CastFrom(object source)
        {
            // Check for a string input.
            if (source is GH_String)
            {
                string name = source.ToString();
                APIAttribute = AntFarmAPI.AttributeNew(Constants.GetKey(), name, default(APIAttributeType));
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
                // The summary shape depends on the type. Geometric attributes add GeoType and
                // category attributes add the category name.
                if (APIAttribute.AttributeType == APIAttributeType.Geometric)
                {
                    return $"AntFarm Attribute|DataSetName:{Name}|Type:{APIAttribute.AttributeType}|GeoType:{APIAttribute.GeometricAttribute}";
                }
                if (APIAttribute.AttributeType == APIAttributeType.Category)
                {
                    return $"AntFarm Attribute|DataSetName:{Name}|Type:{APIAttribute.AttributeType}|Category DataSetName:{APIAttribute.Category.Name}";
                }
                return $"AntFarm Attribute|DataSetName:{Name}|Type:{APIAttribute.AttributeType}";
            }
            catch (AntFarm.API.APIException ex)
            {
                // An API failure while building the text is shown as the message itself instead of
                // being thrown.
                return ex.Message;
            }
        }

        /// <summary>
        /// A shallow copy, so a later ChangeAtterType on one holder's copy leaves the others as they
        /// are.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            return (AF_CD_Attribute)MemberwiseClone();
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
