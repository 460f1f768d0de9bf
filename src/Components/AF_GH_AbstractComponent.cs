using System;
using System.ComponentModel;
using System.Windows.Forms;
using AntFarmGH.Components.Datatypes;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace AntFarmGH.Components
{
    [Serializable]
    public abstract class AF_GH_AbstractComponent : GH_Component
    {
        internal ObjectAttributes BakeAttributes;
        internal RhinoDoc BakeDocument;
        internal bool ShouldBake = false;
        internal bool CanBake = true;
        /// <summary>
        /// Initializes a new instance of the Component class.
        /// </summary>
        public AF_GH_AbstractComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory)
        { }

        /// <summary>
        /// Baking is offered only when a derived component sets ShouldBake.
        /// </summary>
        public override bool IsBakeCapable => ShouldBake;

        /// <summary>
        /// Append menu items to the component for bake functionality.
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            // The two menus differ only in the bake item, which is added only while ShouldBake is
            // true.
            if (ShouldBake)
            {
                Menu_AppendPreviewItem(menu);
                Menu_AppendEnableItem(menu);
                Menu_AppendBakeItem(menu);
                Menu_AppendRuntimeMessages(menu);
                Menu_AppendObjectHelp(menu);
                return true;
            }
            else
            {
                Menu_AppendPreviewItem(menu);
                Menu_AppendEnableItem(menu);
                Menu_AppendRuntimeMessages(menu);
                Menu_AppendObjectHelp(menu);
                return true;
            }
        }
        /// <summary>
        /// Display a runtime message on the component
        /// </summary>
        /// <param name="ex">The exception</param>
        internal void DisplayRunTimeMessage(Exception ex)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        }
        /// <summary>
        /// Display a runtime message on the component
        /// </summary>
        /// <param name="ex">The exception</param>
        internal void DisplayRunTimeMessage(AF_CD_Exception ex)
        {
            // AntFarm exception codes are mapped to Grasshopper message levels so the component
            // shows a warning or error to match.
            var level = GH_Utils.ConvertAF_CD_ExceptionCodeToGH_RuntimeMessageLevel(ex.Code);
            AddRuntimeMessage(level, ex.Message);
        }
        /// <summary>
        /// Display a runtime message on the component
        /// </summary>
        /// <param name="ex">The exception</param>
        internal void DisplayRunTimeMessage(AntFarm.API.APIException ex)
        {
            // API exception codes are mapped first to AntFarm codes, then to a Grasshopper level,
            // so every error source goes through one mapping.
            var level = GH_Utils.ConvertAF_CD_ExceptionCodeToGH_RuntimeMessageLevel(GH_Utils.ConvertAPIExceptionCodeToAF_CD_ExceptionCode(ex.Code));
            AddRuntimeMessage(level, ex.Message);
        }
        /// <summary>
        /// Display a runtime message on the component.
        /// </summary>
        /// <param name="level">The message level.</param>
        /// <param name="message">The message to display.</param>
        internal void DisplayRunTimeMessage(GH_RuntimeMessageLevel level, string message)
        {
            AddRuntimeMessage(level, message);
        }
    }
}
