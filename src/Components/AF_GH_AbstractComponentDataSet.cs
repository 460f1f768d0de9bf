/*
 * Base for dataset components, following the category base but with a flat list: datasets recorded
 * during a solve are each handed to the context's delete attempt when the solution expires, and
 * then the list is emptied. An AF_CD_Exception raised in that cleanup is shown as a runtime
 * message on the component, which uses dataset-specific canvas attributes.
 */
using System;
using System.Collections.Generic;
using AntFarmGH.Components.Attributes;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;

namespace AntFarmGH.Components
{
    [Serializable]
    public abstract class AF_GH_AbstractComponentDataSet : AF_GH_AbstractComponent
    {
        internal List<AF_CD_DataSet> CurrentUsedDataSets;
        /// <summary>
        /// Initializes a new instance of the Component class.
        /// </summary>
        public AF_GH_AbstractComponentDataSet(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
            CurrentUsedDataSets = new List<AF_CD_DataSet>();
            SolutionExpired += OnSolutionExpired;
        }
        private void OnSolutionExpired(IGH_DocumentObject sender, GH_SolutionExpiredEventArgs e)
        {
            try
            {
                CleanDataSets();
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }
        public override void CreateAttributes()
        {
            m_attributes = new AF_CA_DataSet(this);
        }
        public virtual bool ShouldWrite => false;
        internal void CleanDataSets()
        {
            try
            {
                foreach (var dataset in CurrentUsedDataSets)
                {
                    AF_GH_Context.DatasetTryDelete(this, dataset);
                }
                // Runs only if no delete attempt throws; on an exception every dataset, handled or
                // not, stays in the list until the next cleanup that completes.
                CurrentUsedDataSets.Clear();
            }
            catch (AF_CD_Exception)
            {
                throw;
            }
        }
    }
}
