/*
 * Turns Algrithm values into display names and unit text. Names come from the project's resource
 * strings, except None, which uses an inline literal, and units are fixed strings.
 * GetNameFromDataType casts an int data type to Algrithm and looks up its name, which is how
 * DataTypeVisualSelector labels its items when given this converter.
 */
using LidarWare.Tools;

namespace VELNONIA.DataVisualBuilder
{
    public class PMTDataTypeNameConverter : IDataTypeNameConvertor
    {
        /// <summary>
        /// Resource strings follow the culture of Properties.Resources, so names change with it; a
        /// value with no case here falls to default and gets an empty name.
        /// </summary>
        public static string GetAlgrithmStringName(Algrithm method)
        {
            string name = "";
            switch (method)
            {
                case Algrithm.None:
                    // A fixed literal, so this one name does not follow the resource culture.
                    name = "无";
                    break;
                case Algrithm.RawA:
                    // Each remaining case maps one member to the resource of matching name; a
                    // member without a case here shows an empty name.
                    name = Properties.Resources.txtARaw;
                    break;
                case Algrithm.RawB:
                    name = Properties.Resources.txtBRaw;
                    break;
                case Algrithm.AerosolOpdeth:
                    name = Properties.Resources.txtAerosolOpdeth;
                    break;
                case Algrithm.Bottomnb:
                    name = Properties.Resources.txtBottomnb;
                    break;
                case Algrithm.ChA_PRTotal:
                    name = Properties.Resources.txtChAPR2;
                    break;
                case Algrithm.ChB_PRTotal:
                    name = Properties.Resources.txtChBPR2;
                    break;
                case Algrithm.DepolariztionRatio:
                    name = Properties.Resources.txtDepolariztionRatio;
                    break;
                case Algrithm.PBL:
                    name = Properties.Resources.txtPBL;
                    break;
                case Algrithm.PM10:
                    name = Properties.Resources.txtPM10;
                    break;
                case Algrithm.PM2_5:
                    name = Properties.Resources.txtPM2Dot5;
                    break;
                case Algrithm.ExtinctionOfDust:
                    name = Properties.Resources.txtExtinctionOfDust;
                    break;
                case Algrithm.ExtinctionOfSphere:
                    name = Properties.Resources.txtExtinctionOfSphere;
                    break;
                case Algrithm.ExtCoeff:
                    name = Properties.Resources.txtExtCoeff;
                    break;
                case Algrithm.AerosolExtCoeff:
                    name = Properties.Resources.txtAerosolExtCoeff;
                    break;
                case Algrithm.BackCoeff:
                    name = Properties.Resources.txtBackCoeff;
                    break;
                case Algrithm.AerosolBackCoeff:
                    name = Properties.Resources.txtAerosolBackCoeff;
                    break;
                case Algrithm.Visibility:
                    name = Properties.Resources.txtVisibility;
                    break;
                case Algrithm.ChA_SNR:
                    name = Properties.Resources.txtChASNR;
                    break;
                case Algrithm.ChB_SNR:
                    name = Properties.Resources.txtChBSNR;
                    break;
                case Algrithm.TotalPRDerivative:
                    name = Properties.Resources.txtTotalPRDerivative;
                    break;
                case Algrithm.rMax:
                    name = Properties.Resources.txtrMax;
                    break;
                case Algrithm.LnPr2:
                    name = Properties.Resources.txtLnPr2;
                    break;
                case Algrithm.AtmoTransmittance:
                    name = Properties.Resources.txtAtmoTransmittance;
                    break;
                default:
                    break;
            }

            return name;
        }

        /// <summary>
        /// Starts empty and fills in a unit only for some members; None, both back coefficients,
        /// both SNR values, TotalPRDerivative, rMax, AtmoTransmittance, AerosolOpdeth and
        /// DepolariztionRatio keep it empty, as does any unlisted value.
        /// </summary>
        public static string GetUnitByAlgrithm(Algrithm method)
        {
            string unit = "";
            switch (method)
            {
                case Algrithm.None:
                    break;
                case Algrithm.RawA:
                    unit = "A";
                    break;
                case Algrithm.RawB:
                    unit = "B";
                    break;
                case Algrithm.AerosolOpdeth:
                    unit = "";
                    break;
                case Algrithm.Bottomnb:
                case Algrithm.PBL:
                    unit = "M";
                    break;
                case Algrithm.ChA_PRTotal:
                case Algrithm.ChB_PRTotal:
                    // Both channels share one unit, and LnPr2 wraps the same text in Ln(...).
                    unit = "counts∙km²/µJ∙µs";
                    break;
                case Algrithm.DepolariztionRatio:
                    unit = "";
                    break;
                case Algrithm.PM10:
                case Algrithm.PM2_5:
                    unit = "µg/m³";
                    break;
                case Algrithm.ExtinctionOfDust:
                case Algrithm.ExtinctionOfSphere:
                // All four extinction members share 1/km.
                case Algrithm.ExtCoeff:
                case Algrithm.AerosolExtCoeff:
                    unit = "1/km";
                    break;
                case Algrithm.BackCoeff:
                    break;
                case Algrithm.AerosolBackCoeff:
                    break;
                case Algrithm.Visibility:
                    unit = "km";
                    break;
                case Algrithm.ChA_SNR:
                case Algrithm.ChB_SNR:
                    break;
                case Algrithm.TotalPRDerivative:
                    break;
                case Algrithm.rMax:
                    break;
                case Algrithm.LnPr2:
                    unit = "Ln(counts∙km²/µJ∙µs)";
                    break;
                case Algrithm.AtmoTransmittance:
                    break;
                default:
                    break;
            }

            return unit;
        }

        /// <summary>
        /// Serves IDataTypeNameConvertor by casting the int straight to Algrithm, so any int that
        /// equals no listed member gets an empty name.
        /// </summary>
        public string GetNameFromDataType(int dataType)
        {
            return PMTDataTypeNameConverter.GetAlgrithmStringName((Algrithm)dataType);
        }
    }
}
