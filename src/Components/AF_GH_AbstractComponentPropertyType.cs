/*
 * Abstract base for components that register property types. Each instance keeps the types it has
 * used in CurrentUsedPropertyTypes. Whenever its solution expires, it hands each one to
 * AF_GH_Context.PropertyTypeTryDelete and then empties the structure, reporting any
 * AF_CD_Exception on the component.
 */
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using AF = AntFarm.API;
using GH = Grasshopper.Kernel;
using R = Rhino.Geometry;

namespace AntFarmGH.Components
{
    [Serializable]
    public abstract class AF_GH_AbstractComponentPropertyType : AF_GH_AbstractComponent
    {
        internal GH_Structure<AF_CD_PropertyType> CurrentUsedPropertyTypes;
        public AF_GH_AbstractComponentPropertyType(
            string name, 
            string nickname,
            string description, 
            string category, 
            string subCategory) : base(name, nickname, description, category, subCategory)
        {
            CurrentUsedPropertyTypes = new GH_Structure<AF_CD_PropertyType>();
            // Subscribing in the constructor ties the cleanup to every expiry of this component's
            // solution, before its next solve refills the structure.
            SolutionExpired += OnSolutionExpired;
        }
        public virtual bool ShouldWrite { get { return false; } }
        public virtual void OnSolutionExpired(GH.IGH_DocumentObject sender, GH.GH_SolutionExpiredEventArgs e)
        {
            try
            {
                this.CleanPropertyTypes();
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }
        internal void CleanPropertyTypes()
        {
            try
            {
                // If a deletion throws, the Clear below is skipped and all entries stay tracked,
                // including those already passed on.
                foreach (AF_CD_PropertyType p in this.CurrentUsedPropertyTypes)
                {
                    AF_GH_Context.PropertyTypeTryDelete(this, p);
                }
                this.CurrentUsedPropertyTypes.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
    }
}
