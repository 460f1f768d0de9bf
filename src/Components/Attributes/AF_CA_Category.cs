/*
 * Component attributes that react to canvas selection for three kinds of AntFarm components. Each
 * Selected setter stores the new state first. When the component is selected, the setter calls
 * SelectionUpdateUI on every item the owning component currently uses. For categories and data
 * sets with exactly one item, it also asks the AntFarm API to select that item by name. The
 * owner's CanBake flag becomes true when this completes, and false when an AF_CD_Exception is
 * caught and passed to DisplayRunTimeMessage. The property-type attributes also rewrite the
 * component message on each render.
 */
using AntFarm.API;
using AntFarm.API.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System.Drawing;
using System.Linq;

namespace AntFarmGH.Components.Attributes
{
    public class AF_CA_Category : GH_ComponentAttributes
    {
        /// <summary>
        /// Typed reference to the owning component, so its AntFarm members can be read without
        /// casting the base Owner.
        /// </summary>
        private readonly AF_GH_AbstractComponentCategory Base;

        public AF_CA_Category(AF_GH_AbstractComponentCategory component) : base(component)
        {
            Base = component;
        }
        
        public override bool Selected
        {
            get => base.Selected;
            set
            {
                // This is stored before the try block, so the canvas selection still changes even
                // when the UI update below throws.
                base.Selected = value;

                try
                {


                    // Deselection skips the UI update but still reaches CanBake = true, so
                    // deselecting clears an earlier failure flag.
                    if (value == true)
                    {
                        //Update UI Selection

                        if (Base.CurrentUsedCategories is not null && Base.CurrentUsedCategories.DataCount > 0) // Update the UI to reflect selection
                        {
                            foreach (Datatypes.AF_CD_Category category in Base.CurrentUsedCategories)
                            {
                                category.SelectionUpdateUI();
                            }

                            //Try Update the Menu Select Tab Item
                            if (Base.CurrentUsedCategories.DataCount == 1)
                            {
                                // With DataCount of 1, the only item sits at the first path, index
                                // 0; for example, a tree with one branch holding one category
                                // yields that category's Name.
                                var path = Base.CurrentUsedCategories.get_Path(0);
                                AntFarmAPI.CategoryTrySelect(Constants.GetKey(), Base.CurrentUsedCategories.get_DataItem(path, 0).Name);
                            }
                        }
                    }

                    Base.CanBake = true;

                }
                catch (Datatypes.AF_CD_Exception ex)
                {
                    // Only AF_CD_Exception is caught here; any other exception leaves the setter
                    // with CanBake unchanged.
                    Base.DisplayRunTimeMessage(ex);
                    Base.CanBake = false;
                }

            }
        }
    }
    public class AF_CA_DataSet : GH_ComponentAttributes
    {
        private readonly AF_GH_AbstractComponentDataSet Base;
        public AF_CA_DataSet(AF_GH_AbstractComponentDataSet component) : base(component)
        {
            Base = component;
        }
        public override bool Selected
        {
            get => base.Selected;
            set
            {
                base.Selected = value;

                try
                {


                    if (value == true)
                    {
                        //Update UI Selection

                        if (Base.CurrentUsedDataSets is not null && Base.CurrentUsedDataSets.Count > 0) // Update the UI to reflect selection
                        {

                            foreach (Datatypes.AF_CD_DataSet dataSet in Base.CurrentUsedDataSets)
                            {
                                dataSet.SelectionUpdateUI();
                            }

                            //Try Update the Menu Select Tab Item
                            if (Base.CurrentUsedDataSets.Count == 1)
                            {
                                // ElementAt(0) is the sole data set, because Count is 1 in this
                                // branch.
                                AntFarmAPI.DataSetTrySelectTabItem(Constants.GetKey(), Base.CurrentUsedDataSets.ElementAt(0).Name);
                            }

                        }

                    }

                    Base.CanBake = true;

                }
                catch (Datatypes.AF_CD_Exception ex)
                {
                    Base.DisplayRunTimeMessage(ex);
                    Base.CanBake = false;
                }

            }
        }
    }
    public class AF_CA_PropertyType: GH_ComponentAttributes
    {
        private readonly AF_GH_AbstractComponentPropertyType Base;
        public AF_CA_PropertyType(AF_GH_AbstractComponentPropertyType component) : base(component)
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

            // The base type is shown only for a construct component in menu-select mode; every
            // other case blanks the message, which clears a label left from an earlier render.
            if (Base is AF_GH_PropertyTypeConstruct construct && construct.IsMenuSelect == true)
            {
                Base.Message = construct.PropertyBaseType.BaseType.ToString();
            }
            else
            {
                Base.Message = "";
            }

        }

        public override bool Selected
        {
            get => base.Selected;
            set
            {
                base.Selected = value;

                try
                {


                    if (value == true)
                    {
                        //Update UI Selection

                        if (Base.CurrentUsedPropertyTypes is not null && Base.CurrentUsedPropertyTypes.PathCount > 0) // Update the UI to reflect selection
                        {
                           
                            // This walks every branch rather than only the first, and unlike the
                            // category and data-set attributes it makes no API selection, even for
                            // a single item.
                            for (int i = 0; i < Base.CurrentUsedPropertyTypes.PathCount; i++)
                            {
                                var path = Base.CurrentUsedPropertyTypes.get_Path(i);
                                var propertyTypes = Base.CurrentUsedPropertyTypes.get_DataList(path);
                                foreach (Datatypes.AF_CD_PropertyType propertyType in propertyTypes)
                                {
                                    propertyType.SelectionUpdateUI();
                                }
                            }
                        }
                    }

                    Base.CanBake = true;

                }
                catch (Datatypes.AF_CD_Exception ex)
                {
                    Base.DisplayRunTimeMessage(ex);
                    Base.CanBake = false;
                }

            }
        }
    }
}
