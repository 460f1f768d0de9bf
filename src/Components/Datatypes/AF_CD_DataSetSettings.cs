/*
 * Holds the display settings of a data set as Grasshopper goo: closed flag, object filter, colour,
 * row height and user-strings flag. Instances can be built from an existing APIDataSet, from
 * APIDataSetSettings, or from Grasshopper values. ToAPIDataSetSettings converts them back for the
 * API. Duplicate returns the same instance, so the settings are shared wherever they flow.
 */
using AntFarm.API;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using System;
using System.Drawing;

namespace AntFarmGH.Components.Datatypes
{
    [Serializable]
    public class AF_CD_DataSetSettings : GH_Goo<object>
    {     
        /// <summary>
        /// These initializers give the same defaults that GetDefault sets: not closed, filter None,
        /// blue, row height 24 and no user strings.
        /// </summary>
        internal GH_Boolean IsClosed { get; set; } = new GH_Boolean(false);
        internal ObjectType ObjectFilter { get; set; } = ObjectType.None;
        internal GH_Colour Colour { get; set; } = new GH_Colour(Color.Blue);
        internal GH_Integer RowHeight { get; set; } = new GH_Integer(24);
        internal GH_Boolean HasUserStrings { get; set; } = new GH_Boolean(false);

        public AF_CD_DataSetSettings()
        {

        }

        /// <summary>
        /// Copies each setting out of dataSet.Settings and wraps any ArgumentException in
        /// AF_CD_Exception.
        /// </summary>
        public AF_CD_DataSetSettings(APIDataSet dataSet)
        {
            try
            {
                IsClosed = new GH_Boolean(dataSet.Settings.IsClosed);
                ObjectFilter = dataSet.Settings.ObjectFilter;
                Colour = new GH_Colour(dataSet.Settings.Colour.ToDrawingColor());
                RowHeight = new GH_Integer(dataSet.Settings.RowHeight);
                HasUserStrings = new GH_Boolean(dataSet.Settings.HasUserStrings);
            }
            catch (ArgumentException ex)
            {
                throw new AF_CD_Exception(ex);
            }
        }

        /// <summary>
        /// Stores the given goo references as they are, without checking for null.
        /// ToAPIDataSetSettings and the data set later read .Value from each one, so all of them
        /// must be non-null.
        /// </summary>
        public AF_CD_DataSetSettings(ObjectType objectType, GH_Colour colour, GH_Boolean isClosed, GH_Integer rowHeight, GH_Boolean hasUserStrings)
        {
            IsClosed = isClosed;
            ObjectFilter = objectType;
            Colour = colour;
            RowHeight = rowHeight;
            HasUserStrings = hasUserStrings;
        }   

        /// <summary>
        /// Performs the same conversion as the APIDataSet constructor, starting from a settings
        /// object directly.
        /// </summary>
        public AF_CD_DataSetSettings(APIDataSetSettings settings)
        {
            IsClosed= new GH_Boolean(settings.IsClosed);
            ObjectFilter= settings.ObjectFilter;
            Colour = new GH_Colour(settings.Colour.ToDrawingColor());
            RowHeight= new GH_Integer(settings.RowHeight);
            HasUserStrings = new GH_Boolean(settings.HasUserStrings);
        }

        public static AF_CD_DataSetSettings GetDefault()
        {
            var result = new AF_CD_DataSetSettings();
            result.IsClosed = new GH_Boolean(false);
            result.ObjectFilter = ObjectType.None;
            result.Colour = new GH_Colour(Color.Blue);
            result.RowHeight = new GH_Integer(24);    
            result.HasUserStrings=new GH_Boolean(false);
            return result;
        }

        public override bool IsValid
        {
            get
            {
                return true;
            }
        }

        public override string TypeName
        {
            get
            {
                return "AntFarm DataSet Settings";
            }
        }

        public override string TypeDescription
        {
            get
            {
                return "AntFarm DataSet Settings";
            }
        }

        /// <summary>
        /// Returning this means that editing one holder changes the settings for every place that
        /// holds the same instance.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            // Like a ref
            return this;
        }

        public override string ToString()
        {
            // Shows only the filter, for example "AntFarm DataSet Settings|Filter:None".
            return "AntFarm DataSet Settings|Filter:" + ObjectFilter.ToString() ;
        }
    }

    internal static class AF_CD_DataSetSettingsExtensions
    {
        /// <summary>
        /// Passes HasUserStrings through, as the data set's own conversion does.
        /// </summary>
        internal static APIDataSetSettings ToAPIDataSetSettings(this AF_CD_DataSetSettings settings)
        {
            // Unwraps every goo with .Value, so a null setting throws NullReferenceException here.
            return AntFarmAPI.DataSetSettingsNew(Constants.GetKey(), settings.ObjectFilter, settings.IsClosed.Value, new APIColour(settings.Colour.Value), settings.RowHeight.Value,settings.HasUserStrings.Value);
        }
    }
}
