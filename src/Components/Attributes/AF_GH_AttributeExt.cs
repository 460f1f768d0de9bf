/*
 * Attributes for the attribute, attribute-type and data-set-settings components. The last two
 * recompute the component's Message on each render from the owner's current state, while the
 * Layout overrides only defer to the base layout.
 */
using AntFarm.API.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System.Drawing;

namespace AntFarmGH.Components.Attributes
{
    public class AF_CA_Attribute : GH_ComponentAttributes
    {
        public AF_CA_Attribute(AF_GH_AttributeConstruct component) : base(component)
        {

        }
        protected override void Layout()
        {
            base.Layout();
        }
    }
    public class AF_CA_AttributeType : GH_ComponentAttributes
    {
        private readonly AF_GH_AttributeTypeConstruct Base;
        public AF_CA_AttributeType(AF_GH_AttributeTypeConstruct component) : base(component)
        {
            Base = component;
        }
        protected override void Layout()
        {
            base.Layout();
        }
        protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            // Geometric types append the geometry kind, so a GeoType that prints as X gives "Geo -
            // X"; any other type shows its enum name alone.
            if (Base.AtterType == APIAttributeType.Geometric)
            {
                Base.Message = "Geo - " + Base.GeoType;
            }
            else
            {
                Base.Message = Base.AtterType.ToString();
            }

        }

    }
    public class AF_CA_Settings : GH_ComponentAttributes
    {
        private readonly AF_GH_DataSetSettingConstruct Base;
        public AF_CA_Settings(AF_GH_DataSetSettingConstruct component) : base(component)
        {
            Base = component;
        }
        /// <summary>
        /// The message follows the object filter chosen in the Filter menu.
        /// </summary>
        protected override void Render(GH_Canvas canvas, System.Drawing.Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            Base.Message = Base.ObjFilter.ToString();
        }
    }

}
