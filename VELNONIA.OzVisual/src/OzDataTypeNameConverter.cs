/*
 * Supplies display names and unit labels for OzDataType values, statically and through
 * IDataTypeNameConvertor with plain integers, and builds combined channel-and-type labels. Each
 * table returns an empty string for any value it does not list.
 */
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class OzDataTypeNameConverter:IDataTypeNameConvertor
    {
        public string GetNameFromDataType(int dataType)
        {
            // The integer is cast without a range check, so an undefined value gets an empty name.
            return GetNameByDataType((OzDataType)dataType);
        }

        public static string GetNameByDataType(OzDataType dataType)
        {
            // Stays empty for NoType and for any value without a case.
            string name = "";
            switch (dataType)
            {
                case OzDataType.NoType:
                    name = "";
                    break;
                case OzDataType.SquaredSignal:
                    name = "距离平方信号";
                    break;
                case OzDataType.SignaToNoise:
                    name = "信噪比";
                    break;
                case OzDataType.CO3:
                    name = "臭氧";
                    break;
                case OzDataType.Extinction:
                    name = "气溶胶消光";
                    break;
                case OzDataType.CorrectedSignal:
                    name = "原始信号";
                    break;
                case OzDataType.BackgroundSignal:
                    name = "扣除背景信号";
                    break;
                case OzDataType.Backscatter:
                    name = "大气分子消光";
                    break;
                case OzDataType.NR:
                    name = "大气分子后向散射系数";
                    break;
            }
            return name;
        }
        /// <summary>
        /// Extinction, Backscatter and NR use "Km-1", SquaredSignal uses "P.R2", and CO3 takes its
        /// unit from ozUnit. Every other listed type is unitless.
        /// </summary>
        public static string GetUnitByDataType(OzDataType dataType, OzDataUnit ozUnit)
        {
            string unit = "";
            switch (dataType)
            {
                case OzDataType.NoType:
                    unit = "";
                    break;
                case OzDataType.SquaredSignal:
                    unit = "P.R2";
                    break;
                case OzDataType.SignaToNoise:
                    unit = "";
                    break;
                case OzDataType.CO3:
                    // For CO3, ozuConcentrationMg, for example, gives "mg/m³". An OzDataUnit
                    // without a case leaves the unit empty.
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
                case OzDataType.Extinction:
                    unit = "Km-1";
                    break;
                case OzDataType.CorrectedSignal:
                    unit = "";
                    break;
                case OzDataType.Backscatter:
                    unit = "Km-1";
                    break;
                case OzDataType.BackgroundSignal:
                    unit = "";
                    break;
                case OzDataType.NR:
                    unit = "Km-1";
                    break;
            }
            return unit;

        }

        /// <summary>
        /// Builds the channel prefix first and then appends the type label, so CH289 with
        /// Extinction gives "289通道气溶胶消光". An unlisted channel leaves only the type label, and an
        /// unlisted type leaves only the prefix.
        /// </summary>
        public static string GetNameByDataAndChannelType(OzChannelType channelType, OzDataType dataType)
        {
            string name = "";

            switch (channelType)
            {
                case OzChannelType.CH266:
                    name = "266通道";
                    break;
                case OzChannelType.CH289:
                    name = "289通道";
                    break;
                case OzChannelType.CH316:
                    name = "316通道";
                    break;
            }

            switch (dataType)
            {
                // NoType clears the prefix, so the whole name is empty.
                case OzDataType.NoType:
                    name = "";
                    break;
                case OzDataType.SquaredSignal:
                    name += "距离平方信号";
                    break;
                case OzDataType.SignaToNoise:
                    name += "信噪比";
                    break;
                case OzDataType.CO3:
					// CO3 replaces the prefix instead of appending to it, so ozone gets the same
					// name for every channel.
					name = "臭氧";
                    break;
                case OzDataType.Extinction:
                    name += "气溶胶消光";
                    break;
                case OzDataType.CorrectedSignal:
                    name += "原始信号";
                    break;
                case OzDataType.BackgroundSignal:
                    name += "扣除背景信号";
                    break;
                case OzDataType.Backscatter:
                    name += "大气分子消光";
                    break;
                case OzDataType.NR:
                    name += "大气分子后向散射系数";
                    break;
            }
            return name;

        }
    }
}
