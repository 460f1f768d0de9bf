/*
 * Grasshopper goo that pairs an AntFarm APIPropertyType with a locally held
 * AF_CD_PropertyBaseType. Update changes only the local wrapper. Synchronize pushes it to the API
 * type and refreshes its display colour, and SelectionUpdateUI also commits the UI update. Update
 * must therefore be followed by one of those two for a change to reach the API. TryCast turns raw
 * values into the .NET type that matches the API type's base type.
 */
using AntFarm.API;
using AntFarm.API.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_PropertyType : IGH_Goo
    {
        #region Properties
        /// <summary>
        /// Null after the parameterless constructor; Name, Id, ToString and every method below read
        /// through it.
        /// </summary>
        internal APIPropertyType APIPropertyType;
        internal string Name => APIPropertyType.Name;
        internal Guid Id => APIPropertyType.Id;
        internal AF_CD_PropertyBaseType PropertyBaseType { get; private set; }

        #endregion Properties

        #region Constructors

        public AF_CD_PropertyType()
        {
        }
        public AF_CD_PropertyType(APIPropertyType propertyType)
        {
            try
            {
                APIPropertyType = propertyType;
                PropertyBaseType = new AF_CD_PropertyBaseType(propertyType.BaseType);
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
        #endregion Constructors
        #region Methods
        internal void Update(AF_CD_PropertyBaseType baseType)
        {
            // Changes only the local wrapper; the API type keeps its old base type until
            // Synchronize runs.
            PropertyBaseType = baseType;
        }
        internal void Synchronize()
        {
            APIPropertyType.UpdateBaseType(PropertyBaseType.BaseType);
            APIPropertyType.UpdateDisplayColour();
        }
        internal void SelectionUpdateUI()
        {
            Synchronize();
            APIPropertyType.CommitUIUpdate();
        }
        /// <summary>
        /// Removes property type from database
        /// </summary>
        public void Remove()
        {
            try
            {
                APIPropertyType.Delete();
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }
        // Try and cast the value to the right type
        public object TryCast(object value)
        {
            // Reads the API type's base type, not PropertyBaseType, so a local Update that has not
            // been synchronized does not change how values are converted.
            switch (APIPropertyType.BaseType)
            {
                case APIPropertyBaseType.Bool:
                    // GH_Conversion.Both also converts related inputs; for example, the text "12"
                    // with an Int type gives the integer 12.
                    if (GH_Convert.ToBoolean(value, out bool boolValue, GH_Conversion.Both))
                        return boolValue;
                    break;
                case APIPropertyBaseType.Colour:
                    // Colour values are not converted: only an object that already is an APIColour
                    // passes, and it is returned unchanged.
                    if (value is APIColour)
                        return value;
                    break;
                case APIPropertyBaseType.DateTime:
                    if (GH_Convert.ToDate(value, out DateTime dateValue, GH_Conversion.Both))
                        return dateValue;
                    break;
                case APIPropertyBaseType.Float:
                    if (GH_Convert.ToDouble(value, out double doubleValue, GH_Conversion.Both))
                        return doubleValue;
                    break;
                case APIPropertyBaseType.Int:
                    if (GH_Convert.ToInt32(value, out int intValue, GH_Conversion.Both))
                        return intValue;
                    break;
                case APIPropertyBaseType.String:
                    if (GH_Convert.ToString(value, out string stringValue, GH_Conversion.Both))
                        return stringValue;
                    break;
            }
            // Reached when conversion fails for the matched base type, or when the base type
            // matches none of the cases.
            throw new AF_CD_Exception(AF_CD_ExceptionCode.Failed, "Data value of wrong type.");
        }
        #endregion Methods

        #region IGH_Goo 

        public bool IsValid => true;

        public string TypeName => "AntFarm Property Type";
        public string TypeDescription => "AntFarm Property Type";

        public string IsValidWhyNot => string.Empty;

        public bool CastFrom(object source)
        {
            return false;
        }

        public override string ToString()
        {
            // For example: "AntFarm Property Type|DataSetName:" then the type name, then "|AntFarm
            // Property Base Type:Float" for a Float type.
            return "AntFarm Property Type|DataSetName:" + APIPropertyType.Name + "|" + PropertyBaseType.ToString();
        }

        public bool CastTo<T>(out T target)
        {
            target = default;
            return false;
        }

        public IGH_Goo Duplicate()
        {
            // Returns the same instance, so a duplicate shares its API type and base-type wrapper
            // with the original.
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

        #endregion IGH_Goo
    }
}
