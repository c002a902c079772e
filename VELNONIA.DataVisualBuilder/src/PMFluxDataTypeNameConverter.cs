/*
 * Maps FluxAlgrithm values to display labels and unit strings for the visualisation layer. Labels
 * mostly come from the Resources strings, while units are literals written inline. The two integer
 * overloads cast a raw data-type number to the enum and delegate to the label lookup; the instance
 * overload is the one that fulfils IDataTypeNameConvertor. Any value that has no case, or whose
 * case only breaks, yields an empty string rather than null.
 */
using System.Windows;
using LidarWare.Tools;
using VELNONIA.DataVisualBuilder.Properties;

namespace VELNONIA.DataVisualBuilder {
    public class PMFluxDataTypeNameConverter : IDataTypeNameConvertor {

        /// <summary>
        /// Starts from an empty string and appends at most one label, so the result is never null.
        /// GRID_DUST_EMIT_MONITOR_COEFF falls through to the PM10 flux label and
        /// GRID_DUST_DEPOSIT_NUM_FLUX to the PM2.5 flux label, so each pair shows the same text.
        /// GRID_SAHARA_SPHERE_WIND_SPEED and any unlisted value return "".
        /// </summary>
        public static string GetAlgrithmStringName(FluxAlgrithm method) {
            var tag = "";
            switch (method)  {
                // The _NONE label is an inline literal and is not looked up through Resources like
                // every other case.
                case FluxAlgrithm._NONE:
                    tag += "无";
                    break;
                case FluxAlgrithm.RAW_A:
                    tag += Resources.txtARaw;
                    break;
                case FluxAlgrithm.RAW_B:
                    tag += Resources.txtBRaw;
                    break;
                case FluxAlgrithm.GRID_AOD:
                    tag += Resources.txtAerosolOpdeth;
                    break;
                case FluxAlgrithm.GRID_BOTTOM_NB:
                    tag += Resources.txtBottomnb;
                    break;
                case FluxAlgrithm.PR2_A:
                    tag += Resources.txtChAPR2;
                    break;
                case FluxAlgrithm.PR2_B:
                    tag += Resources.txtChBPR2;
                    break;
                case FluxAlgrithm.GRID_DEPOL_RATIO:
                    tag += Resources.txtDepolariztionRatio;
                    break;
                case FluxAlgrithm.GRID_PBL:
                    tag += Resources.txtPBL;
                    break;
                case FluxAlgrithm.GRID_PM10:
                    tag += Resources.txtPM10;
                    break;
                case FluxAlgrithm.PM2_5:
                    tag += Resources.txtPM2Dot5;
                    break;
                case FluxAlgrithm.GRID_DUST_EXT:
                    tag += Resources.txtExtinctionOfDust;
                    break;
                case FluxAlgrithm.GRID_SPHERE_EXT:
                    tag += Resources.txtExtinctionOfSphere;
                    break;
                case FluxAlgrithm.GRID_EXT_COEFF:
                    tag += Resources.txtExtCoeff;
                    break;
                case FluxAlgrithm.GRID_AEROSOL_EXT_COEFF:
                    tag += Resources.txtAerosolExtCoeff;
                    break;
                case FluxAlgrithm.GRID_BACK_COEFF:
                    tag += Resources.txtBackCoeff;
                    break;
                case FluxAlgrithm.GRID_AEROSOL_BACK_COEFF:
                    tag += Resources.txtAerosolBackCoeff;
                    break;
                case FluxAlgrithm.GRID_VISIBILITY:
                    tag += Resources.txtVisibility;
                    break;
                case FluxAlgrithm.RAW_SNR_A:
                    tag += Resources.txtChASNR;
                    break;
                case FluxAlgrithm.RAW_SNR_B:
                    tag += Resources.txtChBSNR;
                    break;
                case FluxAlgrithm.PR2_DP:
                    tag += Resources.txtTotalPRDerivative;
                    break;
                case FluxAlgrithm.PR2_TP_MAX:
                    tag += Resources.txtrMax;
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_DIRECTOR:
                    tag += Resources.txtWindBarb;
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_SPEED:
                    tag += Resources.txtWindSpeed;
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_ANGLE:
                    tag += Resources.txtWindDirection;
                    break;
                // Falls through on purpose: both enum values get the PM10 flux label.
                case FluxAlgrithm.GRID_DUST_EMIT_MONITOR_COEFF:
                case FluxAlgrithm.PM10_FLUX:
                    tag += Resources.txtPM10Flux;
                    break;
                // Falls through on purpose: both enum values get the PM2.5 flux label.
                case FluxAlgrithm.GRID_DUST_DEPOSIT_NUM_FLUX:
                case FluxAlgrithm.PM2_5_FLUX:
                    tag += Resources.txtPM2dot5Flux;
                    break;
                // Listed explicitly but appends nothing, so it gives the same empty label as the
                // default.
                case FluxAlgrithm.GRID_SAHARA_SPHERE_WIND_SPEED:
                    break;
                default:
                    break;
            }
            return tag;
        }

        /// <summary>
        /// Returns a unit suffix for a data type, with "" meaning no unit to show. Several types
        /// share one branch. For example, GRID_BOTTOM_NB and GRID_PBL both give "M", and PR2_A and
        /// PR2_B both give "counts∙km²/µJ∙µs". RAW_A and RAW_B return the single letters "A" and
        /// "B".
        /// </summary>
        public static string GetUnitByAlgrithm(FluxAlgrithm method) {
            var unit = "";
            switch (method) {
                case FluxAlgrithm._NONE:
                    break;
                case FluxAlgrithm.RAW_A:
                    unit = "A";
                    break;
                case FluxAlgrithm.RAW_B:
                    unit = "B";
                    break;
                // Set explicitly to "", which is the same result as leaving the case out.
                case FluxAlgrithm.GRID_AOD:
                    unit = "";
                    break;
                case FluxAlgrithm.GRID_BOTTOM_NB:
                case FluxAlgrithm.GRID_PBL:
                    unit = "M";
                    break;
                case FluxAlgrithm.PR2_A:
                case FluxAlgrithm.PR2_B:
                    unit = "counts∙km²/µJ∙µs";
                    break;
                case FluxAlgrithm.GRID_DEPOL_RATIO:
                    unit = "";
                    break;
                // GRID_PM10 and PM2_5 share the mass-concentration unit.
                case FluxAlgrithm.GRID_PM10:
                case FluxAlgrithm.PM2_5:
                    unit = "µg/m³";
                    break;
                // All four extinction-type values share the per-kilometre unit.
                case FluxAlgrithm.GRID_DUST_EXT:
                case FluxAlgrithm.GRID_SPHERE_EXT:
                case FluxAlgrithm.GRID_EXT_COEFF:
                case FluxAlgrithm.GRID_AEROSOL_EXT_COEFF:
                    unit = "1/km";
                    break;
                case FluxAlgrithm.GRID_VISIBILITY:
                    unit = "km";
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_SPEED:
                    unit = "m/s";
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_DIRECTOR:
                    break;
                case FluxAlgrithm.GRID_SPHERE_WIND_ANGLE:
                    unit = "°";
                    break;
                // All four flux-type values share one unit, including the two that share labels in
                // GetAlgrithmStringName.
                case FluxAlgrithm.GRID_DUST_EMIT_MONITOR_COEFF:
                case FluxAlgrithm.GRID_DUST_DEPOSIT_NUM_FLUX:
                case FluxAlgrithm.PM10_FLUX:
                case FluxAlgrithm.PM2_5_FLUX:
                    unit = "µg/m²∙s";
                    break;
                // From here on, each case breaks without setting a unit, so these types return "".
                case FluxAlgrithm.GRID_BACK_COEFF:
                    break;
                case FluxAlgrithm.GRID_AEROSOL_BACK_COEFF:
                    break;
                case FluxAlgrithm.RAW_SNR_A:
                    break;
                case FluxAlgrithm.RAW_SNR_B:
                    break;
                case FluxAlgrithm.PR2_DP:
                    break;
                case FluxAlgrithm.PR2_TP_MAX:
                    break;
                case FluxAlgrithm.GRID_SAHARA_SPHERE_WIND_SPEED:
                    break;
                default:
                    break;
            }
            return unit;
        }

        /// <summary>
        /// Casts the integer straight to the enum without a range check. A number with no matching
        /// enum member reaches the default branch and yields "".
        /// </summary>
        public string GetNameFromDataType(int dataType) {
            return GetAlgrithmStringName((FluxAlgrithm)dataType);
        }

        /// <summary>
        /// Static twin of GetNameFromDataType for callers that hold no converter instance. It gives
        /// the same result for the same number.
        /// </summary>
        public static string GetDataTypeNameByDataType(int dataType) {
            return GetAlgrithmStringName((FluxAlgrithm)dataType);
        }

    }
}
