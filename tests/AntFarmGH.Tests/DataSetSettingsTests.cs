using AntFarmGH.Components;
using AntFarmGH.Components.Datatypes;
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

            var setting = Assert.Single(settings.Out<AF_CD_DataSetSettings>(0));
            Assert.Equal(ObjectType.None, setting.ObjectFilter);
            Assert.False(setting.IsClosed.Value);
            Assert.Equal(24, setting.RowHeight.Value);
            Assert.False(setting.HasUserStrings.Value);
            Assert.Empty(settings.Errors());
        }
    }
}
