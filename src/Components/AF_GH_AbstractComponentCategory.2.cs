using AntFarmGH.Components.Datatypes;
using AntFarmGH.Components.Params;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System.Windows.Forms; 

namespace AntFarmGH.Components
{
    /// <summary>
    /// Shared base for category components. It only forwards the constructor arguments and adds no
    /// state or behaviour beyond AF_GH_Component.
    /// </summary>
    public abstract class AF_GH_AbstractComponentCategory: AF_GH_Component
    {
        #region Constructors

        protected AF_GH_AbstractComponentCategory(
            string name, 
            string nickname, 
            string description, 
            string category, 
            string subCategory) : base(name, nickname, description, category, subCategory)
        {
        } 
        #endregion //Constructors

    }
}
