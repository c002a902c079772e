/*
 * Holds a shared default table that pairs each OzAlgrithms value with a Min and Max for the
 * heatmap colour scale. The view's UpdateDataType looks up the entry whose AlgMethod, as an
 * integer, equals the selected data type and sets the palette range to Min..Max. The trailing hex
 * comments each show a single bit, matching the view's habit of testing the selected type with a
 * bitwise AND.
 */
using VELNONIA.DataVisualBuilder;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    /// <summary>
    /// A plain holder for the per-algorithm colour ranges; it has no logic of its own.
    /// </summary>
    public class DefaultGraphSettings
    {
        /// <summary>
        /// Lookup uses FirstOrDefault, so entry order only matters when two entries share an
        /// AlgMethod, in which case the first wins. An algorithm with no entry leaves the palette
        /// range as it was.
        /// </summary>
        public GraphSetting[] Settings { get; set; }
        /// <summary>
        /// Creates one shared instance when the type is first used. The field and the Settings
        /// array can both be reassigned or edited, and every reader sees any such change.
        /// </summary>
        public static DefaultGraphSettings Default = new DefaultGraphSettings()
        {
            Settings = new GraphSetting[]{ new GraphSetting() { AlgMethod = OzAlgrithms.Raw, Min = 0, Max = 200 },              //0x0000_0001
                                           new GraphSetting() { AlgMethod = OzAlgrithms.Denoising, Min = 0, Max = 2000 },       //0x0000_0002

                                           new GraphSetting() { AlgMethod = OzAlgrithms.SignalFiltering, Min = 0, Max = 2000 },       //0x0000_0004
                                           new GraphSetting() { AlgMethod = OzAlgrithms.MergingSeperated, Min = 0, Max = 2000 },       //0x0000_0008
                                           new GraphSetting() { AlgMethod = OzAlgrithms.TP_Calibration, Min = 0, Max = 2000 },         //0x0000_0010
                                           new GraphSetting() { AlgMethod = OzAlgrithms.RangeCorrection, Min = 0, Max = 2000 },        //0x0000_0020
                                           new GraphSetting() { AlgMethod = OzAlgrithms.Normalization, Min = 0, Max = 2000 },      //0x0000_0040
                                           new GraphSetting() { AlgMethod = OzAlgrithms.SigmoidNorm, Min = 0, Max = 0.1 },         //0x0000_0080

                                           new GraphSetting() { AlgMethod = OzAlgrithms.Scattering, Min = 0, Max = 0.1 },  //0x0000_0100
                                           new GraphSetting() { AlgMethod = OzAlgrithms.OpticalDepth, Min = 0, Max = 0.05 },    //0x0000_0200
                                           new GraphSetting() { AlgMethod = OzAlgrithms.AerosolParticle, Min = 0, Max = 1 }, //0x0000_0400
                                           new GraphSetting() { AlgMethod = OzAlgrithms.ExtinctionCoefficient, Min = 0, Max = 1 },         //0x0000_0800
                                           new GraphSetting() { AlgMethod = OzAlgrithms.Backscattering, Min = 0, Max = 1 },    //0x0000_1000
                                           new GraphSetting() { AlgMethod = OzAlgrithms.AngstromExponent, Min = 0, Max = 0.5 },          //0x0000_2000

                                           new GraphSetting() { AlgMethod = OzAlgrithms.SurfaceDetection, Min = 0, Max = 0.5 },          //0x0000_4000
                                           new GraphSetting() { AlgMethod = OzAlgrithms.BackscatteringRatio, Min = 0, Max = 0.5 },     //0x0000_8000
                                           new GraphSetting() { AlgMethod = OzAlgrithms.ColorRatio, Min = 0, Max = 0.1 },                  //0x0001_0000
                                           new GraphSetting() { AlgMethod = OzAlgrithms.DepolarizationRatio, Min = 0, Max = 0.1 }, //0x0002_0000

                                           new GraphSetting() { AlgMethod = OzAlgrithms.DepolarizationRatio1, Min = 0, Max = 0.1 }, //0x0004_0000
                                           new GraphSetting() { AlgMethod = OzAlgrithms.BackscatteringR, Min = 0, Max = 200 }, //0x0008_0000

                                           new GraphSetting() { AlgMethod = OzAlgrithms.BackscatteringT, Min = 0, Max = 200 }, //0x0010_0000

                                           new GraphSetting() { AlgMethod = OzAlgrithms.BackscatteringRT, Min = 0, Max = 200 },    //0x0020_0000
                                       }
        };
    }

}
