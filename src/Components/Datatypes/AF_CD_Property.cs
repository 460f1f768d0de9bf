/*
 * Grasshopper goo wrapping an AntFarm API property together with its AF_CD_PropertyType and its
 * value converted to Grasshopper goo. One constructor wraps an existing APIProperty. The other
 * creates a new one in the API, reusing a property type of the requested name or creating it if
 * absent. Grasshopper casts in and out both fail, so instances come only from these constructors.
 */
using AntFarm.API;
using AntFarm.API.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_Property : IGH_Goo
    {
        #region Properties
        /// <summary>
        /// Name and Id are read through APIProperty, which is null after the parameterless
        /// constructor.
        /// </summary>
        internal string Name => APIProperty.Name;
        internal Guid Id => APIProperty.Id;
        internal APIProperty APIProperty { get; private set; }

        internal AF_CD_PropertyType PropertyType { get; private set; }
        internal IGH_Goo Value { get; private set; }

        #endregion Properties

        #region Constructors

        public AF_CD_Property() { }
        internal AF_CD_Property(APIProperty property)
        {
            APIProperty = property;
            // The property's own base type chooses which goo the raw value becomes.
            Value = GH_Utils.ObjectToIGH_Goo(property.PropertyType.BaseType, property.Value);
            PropertyType = new AF_CD_PropertyType(property.PropertyType);
        }

        internal AF_CD_Property(string name, AF_CD_PropertyType propertyType, object value)
        {
            PropertyType = propertyType;
            APIPropertyType propType;
            // When a type of that name already exists, it is reused and its base type is
            // overwritten with the requested one before the property is created.
            if (AntFarmAPI.PropertyTypeGetNames(Constants.GetKey(), true).Contains(propertyType.Name))
            {
                propType = AntFarmAPI.PropertyTypeGet(Constants.GetKey(), propertyType.Name, true);
                propType.UpdateBaseType(propertyType.PropertyBaseType.BaseType);
            }
            else
            {
                propType = AntFarmAPI.PropertyTypeNew(Constants.GetKey(), propertyType.Name, propertyType.PropertyBaseType.BaseType);
            }
            APIProperty = AntFarmAPI.PropertyNew(Constants.GetKey(), name, propType, value);
            // The value is converted with the base type just pushed to the API.
            Value = GH_Utils.ObjectToIGH_Goo(propertyType.PropertyBaseType.BaseType, value);
        }

        public bool IsValid => true;

        public string TypeName => "AntFarm Category Element Property";
        public string TypeDescription => "AntFarm Category Element Property";

        public string IsValidWhyNot => string.Empty;

        #endregion Constructors

        #region Methods


        /// <summary>
        /// Casting into this type always fails.
        /// </summary>
        public bool CastFrom(object source)
        {
            return false;
        }

        public override string ToString()
        {
            try
            {
                // Turns an APIException raised while reading names into an AF_CD_Exception. A null
                // value gives an empty tail, e.g. "...|Value:".
                return "AntFarm Property|DataSetName:" + APIProperty.Name + "|Type:" + PropertyType.APIPropertyType.Name + "|Value:" + GetValueString();
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        public bool CastTo<T>(out T target)
        {
            target = default;
            return false;
        }

        public IGH_Goo Duplicate()
        {
            // Returns the same instance, so a duplicate shares its API property and value with the
            // original.
            return this;
        }

        public IGH_GooProxy EmitProxy()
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

        public bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
        #endregion Methods

        #region Utility
        private string GetValueString()
        {
            // A null Value shows as empty text instead of throwing.
            if (Value == null)
            {
                return "";
            }
            return Value.ToString();
        }
        #endregion Utility


    }
}
