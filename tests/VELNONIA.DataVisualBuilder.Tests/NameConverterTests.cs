using System.Globalization;
using System.Reflection;
using System.Resources;
using Xunit;
using LidarWare.Tools;
using VELNONIA.DataVisualBuilder;

namespace VELNONIA.DataVisualBuilder.Tests
{
    public class NameConverterTests
    {
        /// <summary>
        /// Mono cannot read the assembly's attributes (ThemeInfo is a WPF type it lacks), and a
        /// ResourceManager built on the assembly reads them first. So the generated Resources class
        /// is handed a manager reading the same embedded table straight from its stream.
        /// </summary>
        private class TableResourceManager : ResourceManager
        {
            public readonly ResourceSet Table;

            public TableResourceManager(Assembly asm)
            {
                Table = new ResourceSet(asm.GetManifestResourceStream("VELNONIA.DataVisualBuilder.Properties.Resources.resources"));
            }

            public override string GetString(string name, CultureInfo culture)
            {
                return Table.GetString(name);
            }
        }

        private static readonly TableResourceManager Res = InstallResources();

        private static TableResourceManager InstallResources()
        {
            Assembly asm = typeof(PMTDataTypeNameConverter).Assembly;
            var res = new TableResourceManager(asm);
            asm.GetType("VELNONIA.DataVisualBuilder.Properties.Resources")
               .GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, res);
            return res;
        }

        [Theory]
        [InlineData(Algrithm.RawA, "txtARaw")]
        [InlineData(Algrithm.ChB_SNR, "txtChBSNR")]
        [InlineData(Algrithm.AtmoTransmittance, "txtAtmoTransmittance")]
        public void PMT_GivesResourceName(Algrithm code, string resourceName)
        {
            string name = new PMTDataTypeNameConverter().GetNameFromDataType((int)code);
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(Res.Table.GetString(resourceName), name);
        }

        [Theory]
        [InlineData(FluxAlgrithm.RAW_A, "txtARaw")]
        [InlineData(FluxAlgrithm.GRID_SPHERE_WIND_DIRECTOR, "txtWindBarb")]
        [InlineData(FluxAlgrithm.GRID_DUST_EMIT_MONITOR_COEFF, "txtPM10Flux")]   // shares the PM10 flux label
        [InlineData(FluxAlgrithm.GRID_DUST_DEPOSIT_NUM_FLUX, "txtPM2dot5Flux")]  // shares the PM2.5 flux label
        public void PMFlux_GivesResourceName(FluxAlgrithm code, string resourceName)
        {
            string name = new PMFluxDataTypeNameConverter().GetNameFromDataType((int)code);
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(Res.Table.GetString(resourceName), name);
        }

        [Theory]
        [InlineData((int)(Algrithm.RawA | Algrithm.RawB))]   // a mask is no single code
        [InlineData(1 << 30)]
        public void PMT_UnknownCodeGivesEmptyText(int code)
        {
            Assert.Equal("", new PMTDataTypeNameConverter().GetNameFromDataType(code));
        }

        [Theory]
        [InlineData((int)FluxAlgrithm.GRID_SAHARA_SPHERE_WIND_SPEED)]   // listed, but has no name
        [InlineData((int)(FluxAlgrithm.RAW_A | FluxAlgrithm.RAW_B))]
        [InlineData(1 << 30)]
        public void PMFlux_UnknownCodeGivesEmptyText(int code)
        {
            Assert.Equal("", new PMFluxDataTypeNameConverter().GetNameFromDataType(code));
        }
    }
}
