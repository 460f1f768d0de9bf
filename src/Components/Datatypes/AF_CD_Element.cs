/*
 * Wraps an AntFarm category element as Grasshopper goo, together with a list of AF_CD_Property
 * wrappers. One constructor adopts an existing APIElement and maps its properties. The other
 * creates a new element through AntFarmAPI.ElementNew from a name, properties and colour. Name, Id
 * and Colour are read live from the wrapped element. Duplicate returns the same instance, no casts
 * are offered, and Read and Write return false.
 */
using AntFarm.API;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_Element : IGH_Goo, GH_ISerializable
    {
        internal string Name
        {
            get
            {
                return APIElement.Name;
            }
        }

        internal Guid Id
        {
            get
            {
                return APIElement.Id;
            }
        }


        internal APIElement APIElement
        {
            get;
            private set;
        }

        internal List<AF_CD_Property> Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new GH_Colour from the element's colour on every read.
        /// </summary>
        internal GH_Colour Colour
        {
            get
            {
                return new GH_Colour(APIElement.Colour.ToDrawingColor());
            }
        }

        public AF_CD_Element()
        {
        }

        internal AF_CD_Element(APIElement element)
        {
            try
            {
                APIElement = element;
                // Properties follow the enumeration order of the element's Properties dictionary
                // values.
                Properties = element.Properties.Values.Select(p => new AF_CD_Property(p)).ToList();
            }
            catch (AF_CD_Exception)
            {
                // Rethrow
                throw;
            }
        }

        /// <summary>
        /// ArgumentNullException and APIException from creating the element are both wrapped in
        /// AF_CD_Exception.
        /// </summary>
        internal AF_CD_Element(string name, List<AF_CD_Property> properties, GH_Colour colour)
        {
            try
            {
                // The API element is created first, from each wrapper's APIProperty, before the
                // Properties list is set.
                APIElement = AntFarmAPI.ElementNew(Constants.GetKey(),name, properties.Select(p => p.APIProperty).ToList(), new APIColour(colour));
                Properties = new List<AF_CD_Property>();
                if (properties != null)
                {
                    // ToList makes a separate list, so later changes to the caller's list do not
                    // affect this element.
                    Properties = properties.ToList();
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AF_CD_Exception(ex);
            }
            catch (APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        public bool IsValid => true;

        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }

        public string TypeName
        {
            get
            {
                return "AntFarm Category Element";
            }
        }

        public string TypeDescription
        {
            get
            {
                return "AntFarm Category Element";
            }
        }

        public override string ToString()
        {
            // Produces text such as "AntFarm Element|DataSetName: Wall (2 Properties)", using the
            // singular or plural form that matches the count.
            string result = "AntFarm Element|DataSetName: " + APIElement.Name;

            if (Properties.Count == 0)
            {
                result += " (no Properties)";
            }
            else if (Properties.Count == 1)
            {
                result += " (1 Property)";
            }
            else
            {
                result += " (" + Properties.Count.ToString() + " Properties)";
            }

            return result;
        }

        #region Operators

        public bool CastFrom(object source)
        {
            return false;
        }

        public bool CastTo<T>(out T target)
        {
            target = default(T);
            return false;
        }

        /// <summary>
        /// Returns the same instance, so every Grasshopper copy shares the element.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            return this;
        }

        public IGH_GooProxy EmitProxy()
        {
            return null;
        }

        public bool Read(GH_IReader reader)
        {
            return false;
        }

        public object ScriptVariable()
        {
            return this;
        }

        public bool Write(GH_IWriter writer)
        {
            return false;
        }

        #endregion
    }
}
