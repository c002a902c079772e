/*
 * Supplies display names and unit labels for OzAlgrithms values, including to callers that go
 * through IDataTypeNameConvertor with plain integers. The instance method casts the integer and
 * reuses the static name table. The unit table is separate and also takes an OzDataUnit, which is
 * consulted only for CO3. Both tables return an empty string for any value they do not list.
 */
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class OzAlgrithmNameConverter : IDataTypeNameConvertor
    {
        /// <summary>
        /// Any int is accepted because the cast does not check that the value is a defined
        /// OzAlgrithms member. An undefined value yields an empty name.
        /// </summary>
        public string GetNameFromDataType(int dataType)
        {
            return GetNameByDataType((OzAlgrithms)dataType);
        }

        /// <summary>
        /// Each signal family has one entry per channel (266, 289 and 316), with the channel number
        /// put before the family label. NoAlgrithm and CO3 carry no channel. For example, Snr316
        /// gives "316通道信噪比" and Extinction289 gives "289通道气溶胶消光".
        /// </summary>
        public static string GetNameByDataType(OzAlgrithms dataType)
        {
            // Returned unchanged for any value that has no case below.
            string name = "";
            switch (dataType)
            {
                case OzAlgrithms.NoAlgrithm:
                    name = "无";
                    break;
                case OzAlgrithms.CO3:
                    name = "臭氧";
                    break;
                case OzAlgrithms.CorrectedSignal266:
                    name = "266通道原始信号";
                    break;
                case OzAlgrithms.CorrectedSignal289:
                    name = "289通道原始信号";
                    break;
                case OzAlgrithms.CorrectedSignal316:
                    name = "316通道原始信号";
                    break;
                case OzAlgrithms.BackgroundSignal266:
                    name = "266通道去背景信号";
                    break;
                case OzAlgrithms.BackgroundSignal289:
                    name = "289通道去背景信号";
                    break;
                case OzAlgrithms.BackgroundSignal316:
                    name = "316通道去背景信号";
                    break;
                case OzAlgrithms.Square266:
                    name = "266通道距离平方";
                    break;
                case OzAlgrithms.Square289:
                    name = "289通道距离平方";
                    break;
                case OzAlgrithms.Square316:
                    name = "316通道距离平方";
                    break;
                case OzAlgrithms.Extinction266:
                    name = "266通道气溶胶消光";
                    break;
                case OzAlgrithms.Extinction289:
                    name = "289通道气溶胶消光";
                    break;
                case OzAlgrithms.Extinction316:
                    name = "316通道气溶胶消光";
                    break;
                case OzAlgrithms.NR266:
                    name = "266通道大气消光";
                    break;
                case OzAlgrithms.NR289:
                    name = "289通道大气消光";
                    break;
                case OzAlgrithms.NR316:
                    name = "316通道大气消光";
                    break;
                case OzAlgrithms.Backscatter266:
                    name = "266通道大气后向散射";
                    break;
                case OzAlgrithms.Backscatter289:
                    name = "289通道大气后向散射";
                    break;
                case OzAlgrithms.Backscatter316:
                    name = "316通道大气后向散射";
                    break;
                case OzAlgrithms.Snr266:
                    name = "266通道信噪比";
                    break;
                case OzAlgrithms.Snr289:
                    name = "289通道信噪比";
                    break;
                case OzAlgrithms.Snr316:
                    name = "316通道信噪比";
                    break;
            }
            return name;
        }
        /// <summary>
        /// Groups results by unit. The corrected, background and signal-to-noise families are
        /// unitless, the Square family uses "P.R2", and the Extinction, NR and Backscatter families
        /// share "Km-1". Only CO3 looks at ozUnit.
        /// </summary>
        public static string GetUnitByDataType(OzAlgrithms dataType, OzDataUnit ozUnit)
        {
            // Stays empty for the unitless group and for any value that is not listed.
            string unit = "";
            switch (dataType)
            {
                // NoAlgrithm falls in the unitless group, so it gets the same empty unit as an
                // unlisted value.
                case OzAlgrithms.NoAlgrithm:
                case OzAlgrithms.CorrectedSignal266:
                case OzAlgrithms.CorrectedSignal289:
                case OzAlgrithms.CorrectedSignal316:
                case OzAlgrithms.BackgroundSignal266:
                case OzAlgrithms.BackgroundSignal289:
                case OzAlgrithms.BackgroundSignal316:
                case OzAlgrithms.Snr266:
                case OzAlgrithms.Snr289:
                case OzAlgrithms.Snr316:
                    unit = "";
                    break;
                case OzAlgrithms.CO3:
                    // The ozone unit follows the OzDataUnit passed in. For example, ozuMixRatio
                    // gives "ppb" and ozuConcentrationUg gives "µg/m³". An OzDataUnit without a
                    // case leaves the unit empty.
                    switch (ozUnit)
                    {
                        case OzDataUnit.ozuConcentrationNo:
                            unit = "";
                            break;
                        case OzDataUnit.ozuConcentrationMg:
                            unit = "mg/m³";
                            break;
                        case OzDataUnit.ozuConcentrationUg:
                            unit = "µg/m³";
                            break;
                        case OzDataUnit.ozuMixRatio:
                            unit = "ppb";
                            break;
                    }
                    break;
                case OzAlgrithms.Square266:
                case OzAlgrithms.Square289:
                case OzAlgrithms.Square316:
                    // One label covers all three channels of the Square family.
                    unit = "P.R2";
                    break;
                case OzAlgrithms.Extinction266:
                case OzAlgrithms.Extinction289:
                case OzAlgrithms.Extinction316:
                case OzAlgrithms.NR266:
                case OzAlgrithms.NR289:
                case OzAlgrithms.NR316:
                case OzAlgrithms.Backscatter266:
                case OzAlgrithms.Backscatter289:
                case OzAlgrithms.Backscatter316:
                    unit = "Km-1";
                    break;             
            }
            return unit;

        }
    }
}
