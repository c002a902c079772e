/*
 * Checks the name and unit lookups by numeric value, and round-trips settings files through
 * Serializer. The algorithm names come through the builder's converter interface and the data-type
 * names through a channel-aware lookup. Values with no name give empty text. Units depend on the
 * chosen ozone unit only for ozone. The compute parameters and the default graph settings are
 * written to XML and read back.
 */
using System;
using System.IO;
using System.Linq;
using LidarWare.Tools;
using VELNONIA.OzData;
using Xunit;

namespace VELNONIA.OzVisual.Tests
{
    public class NameAndSettingsTests
    {
        // The algorithm names, by value through the builder's interface.
        [Theory]
        [InlineData(OzAlgrithms.CO3, "臭氧")]
        [InlineData(OzAlgrithms.Square289, "289通道距离平方")]
        [InlineData(OzAlgrithms.Snr316, "316通道信噪比")]
        [InlineData((OzAlgrithms)0x400000, "")]
        public void AlgrithmNames(OzAlgrithms alg, string name)
        {
            // 0x400000 has no name here, so the converter returns empty text, not null.
            Assert.Equal(name, new OzAlgrithmNameConverter().GetNameFromDataType((int)alg));
        }

        // The data-type names take the channel except for ozone; aliases name the same product.
        [Theory]
        [InlineData(OzChannelType.IR, OzDataType.Pr2, "266通道距离平方信号")]
        [InlineData(OzChannelType.UV, OzDataType.O3Dial, "316通道大气分子后向散射系数")]
        [InlineData(OzChannelType.Ch289, OzDataType.OZ, "臭氧")]
        [InlineData(OzChannelType.Ch289, OzDataType.NoType, "")]
        public void DataTypeNames(OzChannelType channel, OzDataType type, string name)
        {
            // OZ on Ch289 expects the same text as CO3 in AlgrithmNames, because ozone's name
            // ignores the channel.
            Assert.Equal(name, OzDataTypeNameConverter.GetNameByDataAndChannelType(channel, type));
        }

        // Only ozone's unit follows the chosen unit.
        [Theory]
        [InlineData(OzDataUnit.ozuMixRatio, "ppb", "ppb")]
        [InlineData(OzDataUnit.ug_m3, "µg/m³", "µg/m³")]
        [InlineData(OzDataUnit.none, "", "")]
        public void OzoneUnits(OzDataUnit unit, string dataTypeUnit, string algrithmUnit)
        {
            Assert.Equal(dataTypeUnit, OzDataTypeNameConverter.GetUnitByDataType(OzDataType.CO3, unit));
            Assert.Equal(algrithmUnit, OzAlgrithmNameConverter.GetUnitByDataType(OzAlgrithms.CO3, unit));
            // Extinction and range-square units are fixed, whatever unit is passed.
            Assert.Equal("Km-1", OzDataTypeNameConverter.GetUnitByDataType(OzDataType.Ext, unit));
            Assert.Equal("P.R2", OzAlgrithmNameConverter.GetUnitByDataType(OzAlgrithms.Square266, unit));
        }

        // A compute-parameter file (.ozcpf) is written and read back whole.
        [Fact]
        public void ComputeParamFileRoundTrips()
        {
            // Values are changed at the top level, inside a channel and inside an array element,
            // so the round trip covers each level of nesting.
            OzComputeParam p = new OzComputeParam() { RMin = 450, DecScale = 4 };
            p.Channel316.Sa = 40;
            p.Channel266.Overlap[7] = 0.25f;
            string file = Path.GetTempFileName();
            Serializer.ToXMLFile(p, file);
            OzComputeParam back = Serializer.FromXMLFile<OzComputeParam>(file);

            Assert.Equal(450, back.RMin);
            Assert.Equal(4, back.DecScale);
            Assert.Equal(40, back.Channel316.Sa);
            // Whole arrays are compared, so length and order must survive, not just the element
            // that was changed.
            Assert.Equal(p.Channel266.Overlap, back.Channel266.Overlap);
            Assert.Equal(p.Channel289.Afterpulse, back.Channel289.Afterpulse);
        }

        // The default graph settings (GraphSettings.Setting) are written and read back whole.
        [Fact]
        public void GraphSettingsFileRoundTrips()
        {
            string file = Path.GetTempFileName();
            Serializer.ToXMLFile(DefaultGraphSettings.Default, file);
            DefaultGraphSettings back = Serializer.FromXMLFile<DefaultGraphSettings>(file);

            // Each setting is compared by AlgMethod, Min and Max, in list order.
            Assert.Equal(DefaultGraphSettings.Default.Settings.Select(s => Tuple.Create(s.AlgMethod, s.Min, s.Max)),
                back.Settings.Select(s => Tuple.Create(s.AlgMethod, s.Min, s.Max)));
        }
    }
}
