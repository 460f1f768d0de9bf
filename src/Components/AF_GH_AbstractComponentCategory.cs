/*
 * Base for category components: categories used in a solve are recorded in a data tree, and when
 * the solution expires each one is passed to the context's delete attempt before the tree is
 * emptied. An AF_CD_Exception raised during this cleanup is shown as a message on the component
 * instead of leaving the event handler. The component is drawn with the category-specific canvas
 * attributes.
 */
using System;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using GH_IO.Serialization;

namespace AntFarmGH.Components
{
    [Serializable]
    public abstract class AF_GH_AbstractComponentCategory : AF_GH_AbstractComponent
    {
        internal GH_Structure<AF_CD_Category> CurrentUsedCategories;
        /// <summary>
        /// Initializes a new instance of the Component class.
        /// </summary>
        public AF_GH_AbstractComponentCategory(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
            CurrentUsedCategories = new GH_Structure<AF_CD_Category>();
            SolutionExpired += OnSolutionExpired;
        }
        /// <summary>
        /// Virtual so subclasses can extend the cleanup; an override that skips CleanCategories
        /// leaves earlier categories recorded.
        /// </summary>
        public virtual void OnSolutionExpired(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e)
        {
            try
            {
                CleanCategories();
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }

        }
        public override void CreateAttributes()
        {
            m_attributes = new AF_CA_Category(this);
        }
        public virtual bool ShouldWrite => false;
        internal void CleanCategories()
        {
            try
            {
                foreach (AF_CD_Category cat in CurrentUsedCategories)
                {
                    AF_GH_Context.CategoryTryDelete(this, cat);
                }
                // Reached only after every delete attempt returns; an exception partway through
                // the loop leaves the tree unchanged.
                CurrentUsedCategories.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
    }
}
