/*
 * Keeps a list of the attributes used by the current solve and empties it whenever the component's
 * solution expires, so each new solve starts from an empty list. ShouldWrite defaults to false for
 * subclasses to override.
 */
using System;
using System.Collections.Generic;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;

namespace AntFarmGH.Components
{
    [Serializable]
    public abstract class AF_GH_AbstractComponentAttribute : AF_GH_AbstractComponent
    {
        internal List<AF_CD_Attribute> CurrentUsedAttributes;
        /// <summary>
        /// Initializes a new instance of the Component class.
        /// </summary>
        public AF_GH_AbstractComponentAttribute(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
            CurrentUsedAttributes = new List<AF_CD_Attribute>();
            // The handler is subscribed once per instance, so the list is cleared on every expiry
            // for the component's lifetime.
            SolutionExpired += OnSolutionExpired;
        }
        private void OnSolutionExpired(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e)
        {
            CleanAttributes();
        }
        public virtual bool ShouldWrite => false;
        internal void CleanAttributes()
        {
            try
            {
                CurrentUsedAttributes.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
    }
}
