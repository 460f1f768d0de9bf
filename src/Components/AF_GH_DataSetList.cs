/*
 * Outputs every DataSet the AntFarm API knows of, fetching each by name through
 * AF_GH_Context.DataSetGet, and takes no inputs. Any API data event expires the solution, so the
 * list is rebuilt whenever API data changes.
 */
using AntFarm.API;
using AntFarm.API.Events;
using AntFarmGH.Components.Datatypes;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AntFarmGH.Components
{
    public class AF_GH_DataSetList : AF_GH_AbstractComponentDataSet
    {
        public AF_GH_DataSetList() :
            base("AntFarm - List DataSets", "AFDSList", "Lists all DataSets in AntFarm", GrasshopperCategories.AntFarm.ToString(), "  " + GrasshopperSubCategories.DataSet.ToString())
        {
            // Removing first keeps this instance's handler subscribed once.
            AntFarmAPI.DataEventHandler -= new APIEvent.APIEventHandler(OnAPIDataEvent);
            AntFarmAPI.DataEventHandler += new APIEvent.APIEventHandler(OnAPIDataEvent);
        }


        #region ' Async AntFarm data events '
        private void OnAPIDataEvent(object sender, APIEventArgs e)
        {
            // Every data event type triggers a rerun here, not only removals.
            ExpireSolution(true);
        }
        #endregion


        #region ' Input and output '

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new AF_CD_DataSetParameter(), "DataSet", "D", "AntFarm DataSet", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                var allDataSetNames = AntFarmAPI.DataSetGetNames(Constants.GetKey(), false);

                // With no names the component shows only a remark and sets no output.
                if (allDataSetNames.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No DataSets in AntFarm!");
                    return;
                }

                // A fresh list each solve keeps DataSets from an earlier run out of the output.
                CurrentUsedDataSets = new List<AF_CD_DataSet>();
                foreach (var dataSetName in allDataSetNames)
                {
                    CurrentUsedDataSets.Add(AF_GH_Context.DataSetGet(dataSetName, this));
                }
                DA.SetDataList(0, CurrentUsedDataSets);
            }
            catch (APIException ex)
            {
                // API and AntFarm exceptions become runtime messages; others propagate out of
                // SolveInstance.
                DisplayRunTimeMessage(ex);
            }
            catch (AF_CD_Exception ex)
            {
                DisplayRunTimeMessage(ex);
            }
        }

        #endregion


        #region ' Other '

        protected override Bitmap Icon => Properties.Resources.DataSetList;

        public override Guid ComponentGuid
        {
            get { return ReturnCompId(); }
        }
        internal static Guid ReturnCompId()
        {
            return new Guid("c44ba65b-b721-4818-99d8-9f1416f32587");
        }

        //Exposure            
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override string ToString()
        {
            return base.ToString();
        }

        #endregion
    }
}
