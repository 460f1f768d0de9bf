using AntFarm.API;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public partial class AF_CD_Category : IGH_Goo, GH_ISerializable
    {
        /// <summary>
        /// Provides access to the Category Id.
        /// </summary>
        internal Guid Id => APICategory.Id;

        /// <summary>
        /// Provides access to the Category Name.
        /// </summary>
        internal string Name => APICategory.Name;

        /// <summary>
        /// Provides access to the Category Colour.
        /// </summary>
        internal GH_Colour Colour { get; private set; }

        /// <summary>
        /// The AntFarm API Category object. 
        /// </summary>
        internal APICategory APICategory { get; private set; }

        /// <summary>
        /// Provides a reference to the AntFarm API Elements of Category.
        /// </summary>
        internal List<AF_CD_Element> Elements { get; private set; }

        /// <summary>
        /// Default base constructor.
        /// </summary>
        public AF_CD_Category() { }

        /// <summary>
        /// Elements are converted from the API category when the wrapper is built. Later API-side
        /// changes are not seen until DoElementMapping runs again.
        /// </summary>
        public AF_CD_Category(APICategory category)
        {
            try
            {
                Elements = new List<AF_CD_Element>();
                APICategory = category;
                DoElementMapping(category.GetElements());
                Colour = new GH_Colour(category.Colour);
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Only the wrapper is changed here. Synchronize must run for the API category to see the
        /// new elements and colour.
        /// </summary>
        internal void Update(List<AF_CD_Element> elements, GH_Colour colour)
        {
            Elements = elements;
            Colour = colour;
        }
        #region: Methods

        /// <summary>
        /// Synchronize with Grasshopper Component object.
        /// </summary>
        internal void Synchronize()
        {
            // Order matters: elements and colour are written before the display background is
            // updated, so the background is based on the new values.
            APICategory.UpdateElements(Elements.Select(e => e.APIElement).ToList());
            APICategory.UpdateColour(new AntFarm.API.APIColour(Colour));
            APICategory.UpdateDisplayBackgroundColour();
        }

        /// <summary>
        /// This method synchronizes data between AntFarm and UI. Call when set is completed by user.
        /// </summary>
        /// <exception cref="AF_CD_Exception"></exception>
        internal void SelectionUpdateUI()
        {
            try
            {
                Synchronize();
                // The UI commit comes after Synchronize, so what is committed is the wrapper's
                // current state.
                APICategory.CommitUIUpdate();
            }
            catch (AntFarm.API.APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Delete the category. 
        /// </summary>
        public void Delete()
        {
            try
            {
                APICategory.Delete();
            }
            catch (AntFarm.API.APIException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        internal void DoElementMapping(List<AntFarm.API.APIElement> elements)
        {
            try
            {
                // Each call replaces the list with new wrappers, so earlier AF_CD_Element
                // references are no longer in Elements.
                Elements = elements.Select(e => new AF_CD_Element(e)).ToList();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }

        public override string ToString()
        {
            string result = $"AntFarm Category|DataSetName:{APICategory.Name}";

            // Example: 0 elements gives "(no Elements)" and 3 gives "(3 Elements)". An instance
            // with null Elements throws here.
            if (Elements.Count == 0)
                result += " (no Elements)";
            else if (Elements.Count == 1)
                result += " (1 Elements)";
            else
                result = $"{result} ({Elements.Count} Elements)";

            return result;
        }

        public string TypeName => "AntFarm Category Type";

        public string TypeDescription => "AntFarm Category Type";

        /// <summary>
        /// Every cast into a category fails, so categories can only come from another category
        /// output.
        /// </summary>
        public bool CastFrom(object source)
        {
            return false;
        }

        public bool IsValid => true;

        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The same instance is returned, so downstream changes to Elements or Colour reach every
        /// holder.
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
