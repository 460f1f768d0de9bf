/*
 * Grasshopper goo holding one APIPropertyBaseType value. Its only inbound conversion is from a
 * GH_String naming the enum member, which lets text wired into a parameter select a base type.
 * Casting out always fails.
 */
using AntFarm.API.Types;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_PropertyBaseType : IGH_Goo
    {
        #region Properties
        /// <summary>
        /// Holds the enum's default value after the parameterless constructor, until a constructor
        /// argument or CastFrom sets it.
        /// </summary>
        internal APIPropertyBaseType BaseType;
        #endregion Properties

        #region IGH_Goo
        public AF_CD_PropertyBaseType()
        {
        }
        public AF_CD_PropertyBaseType(APIPropertyBaseType baseType)
        {
            try
            {
                BaseType = baseType;
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
        public bool IsValid => true;

        public string TypeName => "AntFarm Property Base Type";

        public string TypeDescription => "AntFarm Property Base Type";

        public string IsValidWhyNot => string.Empty;

        /// <summary>
        /// Only GH_String input is accepted; it is parsed case-insensitively against the enum
        /// names. A string that does not match, and any other input, returns false.
        /// </summary>
        public bool CastFrom(object source)
        {
            try
            {
                var asGhString = source as GH_String;
                if (asGhString != null)
                {
                    // ignoreCase is true, so "float" and "FLOAT" both give Float. As with any
                    // Enum.TryParse, a numeric string is also accepted as the matching underlying
                    // value.
                    if (Enum.TryParse<APIPropertyBaseType>(asGhString.Value,true,out var enumValue))
                    {
                        BaseType = enumValue;
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (ArgumentException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        public override string ToString()
        {
            return "AntFarm Property Base Type:" + BaseType.ToString();
        }

        public bool CastTo<T>(out T target)
        {
            target = default;
            return false;
        }

        /// <summary>
        /// Returns the same instance. Because CastFrom changes BaseType in place, a later cast on
        /// either reference affects both.
        /// </summary>
        public IGH_Goo Duplicate()
        {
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
