/*
 * Checks the data set settings components. Without inputs the construct gives one default setting.
 * With inputs it gives one setting per item of its longest input list, and shorter lists are
 * padded with defaults. The object filter is chosen from a menu, shown as the component message,
 * and kept through GH_Chunk write and read. The deconstruct component splits each setting into
 * five outputs.
 */
using System.Drawing;
using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Xunit;

namespace AntFarmGH.Tests
{
    public class DataSetSettingsTests
    {
        [Fact]
        public void NewDataSetSettingsGivesOneDefaultSetting()
        {
            var doc = Harness.NewDocument();
            var settings = doc.Add(new AF_GH_DataSetSettingConstruct());

            doc.NewSolution(true);

            // Default setting: no object filter, not closed, row height 24, no user strings.
            var setting = Assert.Single(settings.Out<AF_CD_DataSetSettings>(0));
            Assert.Equal(ObjectType.None, setting.ObjectFilter);
            Assert.False(setting.IsClosed.Value);
            Assert.Equal(24, setting.RowHeight.Value);
            Assert.False(setting.HasUserStrings.Value);
            Assert.Empty(settings.Errors());
        }

        [Fact]
        public void NewDataSetSettingsPairsItsListsAndFillsShorterOnesWithDefaults()
        {
            var doc = Harness.NewDocument();
            var settings = doc.Add(new AF_GH_DataSetSettingConstruct());
            // Lists of lengths 2, 1, 3 and 1 give three settings, as many as the longest list.
            doc.Feed(settings, 0, Color.Red, Color.Green);
            doc.Feed(settings, 1, true);
            doc.Feed(settings, 2, 30, 40, 50);
            doc.Feed(settings, 3, true);

            doc.NewSolution(true);

            var all = settings.Out<AF_CD_DataSetSettings>(0);
            // Only the two given colours are checked; the third setting's colour is not.
            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Green.ToArgb() }, all.Take(2).Select(s => s.Colour.Value.ToArgb()));
            // Padding takes the default rather than repeating the last item: true then false,
            // false instead of true, true, true.
            Assert.Equal(new[] { true, false, false }, all.Select(s => s.IsClosed.Value));
            Assert.Equal(new[] { 30, 40, 50 }, all.Select(s => s.RowHeight.Value));
            Assert.Equal(new[] { true, false, false }, all.Select(s => s.HasUserStrings.Value));
        }

        [Fact]
        public void FilterMenuSetsTheObjectFilterShownAsMessageAndKeptThroughWriteAndRead()
        {
            var doc = Harness.NewDocument();
            var settings = doc.Add(new AF_GH_DataSetSettingConstruct());

            // The menu item name selects the filter. The test renders the component before reading
            // its message.
            settings.Click("Curve");
            ((GH_ComponentAttributes)settings.Attributes).RenderToCanvas(Instances.ActiveCanvas, GH_CanvasChannel.Objects);

            Assert.Equal(ObjectType.Curve, Assert.Single(settings.Out<AF_CD_DataSetSettings>(0)).ObjectFilter);
            Assert.Equal("Curve", settings.Message);
            // Writing to a chunk and reading into a fresh component restores the filter.
            var chunk = new GH_Chunk();
            settings.Write(chunk);
            var read = new AF_GH_DataSetSettingConstruct();
            read.Read(chunk);
            Assert.Equal(ObjectType.Curve, read.ObjFilter);
        }

        [Fact]
        public void GetDataSetSettingsSplitsEachSettingIntoItsOutputs()
        {
            var doc = Harness.NewDocument();
            var settings = doc.Add(new AF_GH_DataSetSettingConstruct());
            doc.Feed(settings, 0, Color.Red, Color.Green);
            doc.Feed(settings, 2, 30, 40);
            doc.Feed(settings, 3, true, false);
            settings.Click("Mesh");
            var get = doc.Add(new AF_GH_DataSetSettingDeconstruct());
            Harness.Wire(settings, 0, get, 0);

            doc.NewSolution(true);

            Assert.Equal(new[] { Color.Red.ToArgb(), Color.Green.ToArgb() }, get.Out<GH_Colour>(0).Select(c => c.Value.ToArgb()));
            // The one filter from the menu is repeated for every setting on output 1.
            Assert.Equal(new[] { "Mesh", "Mesh" }, get.Out<IGH_Goo>(1).Select(o => o.ToString()));
            // IsClosed was not fed, so both settings give the default false.
            Assert.Equal(new[] { false, false }, get.Out<GH_Boolean>(2).Select(b => b.Value));
            // Row heights come out as numbers, 30.0 and 40.0.
            Assert.Equal(new[] { 30.0, 40.0 }, get.Out<GH_Number>(3).Select(n => n.Value));
            Assert.Equal(new[] { true, false }, get.Out<GH_Boolean>(4).Select(b => b.Value));
        }
    }
}
