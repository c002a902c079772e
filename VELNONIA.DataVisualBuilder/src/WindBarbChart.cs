/*
 * Draws wind barb symbols over a time-by-height grid of wind profiles inside a DynamicDataDisplay
 * viewport. Assigning DataSource subscribes to its DataChanged event and rebuilds _innerData. That
 * cache holds one WindBarElementList per profile, with X set to the acquisition time as a plot
 * value, and one element per range bin. Each element carries a symbol chosen by wind speed, a Pen
 * coloured by Palette, the symbol's size and reusable transforms. UpdateBounds sets the viewport
 * content bounds from the profile times and heights. OnRenderCore maps each element to screen
 * space, skips points outside the view and drops symbols that would overlap ones already drawn.
 * Palette must be non-null before any non-NaN speed is processed, because GetColorBySpeed
 * dereferences it.
 */
using System;
using System.Windows.Controls;
using Flux.Data;
using LidarWare.Tools;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows;
using System.Windows.Media;
using LidarWare.Controls.WPF;
using System.Collections.Generic;

namespace VELNONIA.DataVisualBuilder {
    /// <summary>
    /// 风羽图
    /// </summary>
    public class WindBarbChart : ViewportElement2D {

        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableDataSource<WindProfileData> DataSource {
            get {
                return _dataSource;
            }
            // Acts only on a real change and passes both the old and the new source, so the
            // DataChanged subscription moves with the property.
            set {
                if (_dataSource != value) {
                    var old = _dataSource;
                    _dataSource = value;
                    OnDataSourceChanged(old, _dataSource);
                }
            }
        }
        /// <summary>
        /// Backing store for DataSource. Write through the property so the event wiring and rebuild
        /// run.
        /// </summary>
        private ObservableDataSource<WindProfileData> _dataSource;

        /// <summary>
        /// 颜色定义
        /// </summary>
        public IRangePalette Palette {
            get {
                return _palette;
            }
            // Only a different palette triggers resubscription and recolouring.
            set {
                if (_palette != value) {
                    var oldValue = _palette;
                    this._palette = value;
                    OnPaletteChanged(oldValue, value);
                }
            }
        }
        private IRangePalette _palette;

        /// <summary>
        /// Index i follows DataSource.Collection, and Elements[j] follows that profile's
        /// ProfileData. An element is null where the speed is NaN. The whole array is null when
        /// there is no data.
        /// </summary>
        private WindBarElementList[] _innerData = null;

        public WindBarbChart() {
            // Screen positions are computed by this element itself in OnRenderCore through
            // DataToScreen.
            base.ManualTranslate = true;
            //加载资源
            ResourceDictionary resource = new ResourceDictionary() { Source = new Uri("/VELNONIA.DataVisualBuilder;component/WindLevels.xaml", UriKind.RelativeOrAbsolute) };
            // The array order is the contract with GetSymbolByWindSpeed. Index 0 to 14 matches the
            // speed buckets whose lower bounds are 0, 1, 2, 4, 8 … 40, 50, 60. A missing resource
            // key leaves a null entry because of the as cast.
            _symbols = new Geometry[] { 
                resource["level0"] as Geometry,//0
                resource["level1"] as Geometry,
                resource["level2"] as Geometry,
                resource["level4"] as Geometry,
                resource["level8"] as Geometry,
                resource["level12"] as Geometry,
                resource["level16"] as Geometry,
                resource["level20"] as Geometry,
                resource["level24"] as Geometry,
                resource["level28"] as Geometry,
                resource["level32"] as Geometry,
                resource["level36"] as Geometry,
                resource["level40"] as Geometry,
                resource["level50"] as Geometry,
                resource["level60"] as Geometry
            };
        }


        #region 内部数据和矩阵

        /// <summary>
        /// Detaches from the old source before attaching to the new one, so a replaced source no
        /// longer triggers rebuilds. The cache is then rebuilt before bounds and redraw, because
        /// both read it or the same collection.
        /// </summary>
        void OnDataSourceChanged(ObservableDataSource<WindProfileData> oldValue, ObservableDataSource<WindProfileData> newValue) {
            if (oldValue != null) {
                oldValue.DataChanged -= new EventHandler(OnDataChanged);
            }
            if (newValue != null) {
                newValue.DataChanged += new EventHandler(OnDataChanged);
            }

            UpdateInnerData();
            UpdateBounds();

            Update();

        }

        /// <summary>
        /// Moves the Changed subscription to the new palette, then recolours the existing elements
        /// in place without rebuilding them.
        /// </summary>
        void OnPaletteChanged(IRangePalette oldPalette, IRangePalette newPalette) {
            if (oldPalette != null) {
                oldPalette.Changed -= new EventHandler(OnPalette_Changed);
            }
            if (newPalette != null) {
                newPalette.Changed += new EventHandler(OnPalette_Changed);
            }
            UpdateColors();
        }

        void OnPalette_Changed(object sender, EventArgs e) {
            UpdateColors();
        }

        /// <summary>
        /// Any data change causes a full rebuild of the cache, not an incremental update.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs e) {
            UpdateInnerData();
            UpdateBounds();

            Update();
        }

        #region 实现类

        /// <summary>
        /// Does nothing until the element is attached to a plotter or while there is no data. The
        /// height runs from 0 to the Range of the first profile's last bin. With a single profile,
        /// the width runs from its time to midnight of the following day, so a profile at 10:30
        /// spans 10:30 to 24:00. With several profiles, the width runs from the first time to the
        /// last time.
        /// </summary>
        void UpdateBounds() {
            if (Plotter2D == null) {
                return;
            }
            if (DataSource != null && DataSource.Collection.Count > 0) {
                DataRect rect = new DataRect();
                var pp = DataSource.Collection[0];
                if (DataSource.Collection.Count == 1) {
                    rect = DataRect.Create(pp.AcquiredAt.ToPlotValue(), 0, DataSource.Collection[0].AcquiredAt.Date.AddDays(1).ToPlotValue(), pp.ProfileData[pp.ProfileData.Length - 1].Range);
                } else {
                    var last = DataSource.Collection[DataSource.Collection.Count - 1];
                    rect = DataRect.Create(pp.AcquiredAt.ToPlotValue(), 0, last.AcquiredAt.ToPlotValue(), pp.ProfileData[pp.ProfileData.Length - 1].Range);
                }
                Viewport2D.SetContentBounds(this, rect);
            }
        }

        /// <summary>
        /// Discards the old cache first, so an empty or null source leaves _innerData null and
        /// rendering draws nothing.
        /// </summary>
        private void UpdateInnerData() {
            _innerData = null;
            if (DataSource != null && DataSource.Collection.Count > 0) {
                _innerData = new WindBarElementList[DataSource.Collection.Count];
                for (int i = 0; i < DataSource.Collection.Count; i++) {
                    _innerData[i] = new WindBarElementList() { X = DataSource.Collection[i].AcquiredAt.ToPlotValue() };
                    _innerData[i].Elements = new WindBarbChartElement[DataSource.Collection[i].ProfileData.Length];
                    for (int j = 0; j < DataSource.Collection[i].ProfileData.Length; j++) {
                        // A NaN speed leaves the slot null. UpdateColors and OnRenderCore both
                        // skip null slots.
                        if (!float.IsNaN(DataSource.Collection[i].ProfileData[j].WindSpeed)) {
                            _innerData[i].Elements[j] = new WindBarbChartElement() {
                                Range = DataSource.Collection[i].ProfileData[j].Range,
                                Rotate = DataSource.Collection[i].ProfileData[j].WindDirection,
                                Color = GetColorBySpeed(DataSource.Collection[i].ProfileData[j].WindSpeed),
                            };
                            // The geometry is a per-element clone. Its render bounds are measured
                            // with the element's own pen, so Size includes the stroke width.
                            _innerData[i].Elements[j].Geometry = GetSymbolByWindSpeed(DataSource.Collection[i].ProfileData[j].WindSpeed);
                            _innerData[i].Elements[j].Size = _innerData[i].Elements[j].Geometry.GetRenderBounds(_innerData[i].Elements[j].Color).Size;

                            _innerData[i].Elements[j].TranslateTransform = new TranslateTransform();
                            // The rotation angle is the raw wind direction in degrees. Its centre
                            // is set later, at render time, once the screen point is known.
                            _innerData[i].Elements[j].RotateTransform = new RotateTransform(_innerData[i].Elements[j].Rotate);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Intentionally empty; all drawing work is done in OnRenderCore.
        /// </summary>
        protected override void UpdateCore() {
        }

        /// <summary>
        /// Replaces only the Pen of existing elements; geometry and Size stay as measured. It walks
        /// DataSource.Collection by index, so it relies on _innerData having been built from that
        /// same collection.
        /// </summary>
        private void UpdateColors() {
            if (this._innerData == null || this._innerData.Length == 0) {
                return;
            }
            for (int i = 0; i < this.DataSource.Collection.Count; i++) {
                for (int j = 0; j < this.DataSource.Collection[i].ProfileData.Length; j++) {
                    if (this._innerData[i].Elements[j] != null) {
                        this._innerData[i].Elements[j].Color = GetColorBySpeed(this.DataSource.Collection[i].ProfileData[j].WindSpeed);
                    }
                }
            }
        }


        protected override void OnRenderCore(DrawingContext dc, RenderState state) {
            if (_innerData == null || _innerData.Length == 0) {
                return;
            }
            // Screen rectangles already drawn during this pass, used to suppress overlapping
            // symbols.
            var rects = new List<Rect>();

            for (int i = 0; i < _innerData.Length; i++) {
                // A null profile entry ends the whole pass, not just that column.
                if (_innerData[i] == null) {
                    break;
                }
                // Walks the bins from the last index down, so higher-index bins claim screen space
                // first. A lower bin whose box intersects a drawn one is skipped. For example, two
                // 20-pixel symbols centred at y 100 and y 110 overlap, so only the first one
                // visited is drawn.
                for (int j = _innerData[i].Elements.Length - 1; j >= 0; j--) {
                    if (_innerData[i].Elements[j] != null) {
                        var point = new Point(_innerData[i].X, _innerData[i].Elements[j].Range);
                        var screenPoint = point.DataToScreen(Viewport.Transform);
                        // Points outside the visible screen rectangle are neither drawn nor
                        // counted for overlap.
                        if (Viewport.Transform.ScreenRect.Contains(screenPoint)) {
                            var ge = _innerData[i].Elements[j].Geometry;
                            var geSize = _innerData[i].Elements[j].Size;
                            // Offsets by half the symbol size so the symbol is centred on the data
                            // point.
                            _innerData[i].Elements[j].TranslateTransform.X = screenPoint.X - geSize.Width / 2d;
                            _innerData[i].Elements[j].TranslateTransform.Y = screenPoint.Y - geSize.Height / 2d;
                            var rect = new Rect(_innerData[i].Elements[j].TranslateTransform.X, _innerData[i].Elements[j].TranslateTransform.Y,
                                geSize.Width, geSize.Height);
                            // The overlap test uses the unrotated bounding box from Size, not the
                            // rotated outline.
                            bool noOverlap = true;
                            for (int z = 0; z < rects.Count; z++) {
                                if (rects[z].IntersectsWith(rect)) {
                                    noOverlap = false;
                                    break;
                                }
                            }
                            if (noOverlap) {
                                rects.Add(rect);
                                // 进行矩阵变换,平移和旋转
                                _innerData[i].Elements[j].RotateTransform.CenterX = screenPoint.X;
                                _innerData[i].Elements[j].RotateTransform.CenterY = screenPoint.Y;
                                // Rotation is pushed first and translation second, so the geometry
                                // is moved to its position and then turned about the screen point.
                                // The two Pop calls must match these two pushes.
                                dc.PushTransform(_innerData[i].Elements[j].RotateTransform);
                                dc.PushTransform(_innerData[i].Elements[j].TranslateTransform);
                                dc.DrawGeometry(null, _innerData[i].Elements[j].Color, ge);
                                dc.Pop();
                                dc.Pop();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region 图形

        /// <summary>
        /// 根据风向获取图形旋转角度
        /// </summary>
        private double GetSymbolRotateByWindDirection(float windDirection) {
            // Adds 180 and wraps into [0, 360), so 270 becomes 90 and 200 becomes 20.
            return (windDirection + 180d) % 360d;
        }

        /// <summary>
        /// Filled once in the constructor and read only by GetSymbolByWindSpeed.
        /// </summary>
        private Geometry[] _symbols = null;

        /// <summary>
        /// Buckets are inclusive at their lower bound. For example, 9.5 falls in [8, 12) and gives
        /// index 4, the level8 symbol. Speeds below 1, including negatives, give index 0, and 60 or
        /// more gives index 14. NaN returns null.
        /// </summary>
        private Geometry GetSymbolByWindSpeed(float windSpeed) {
            Geometry geometry = null;
            if (!float.IsNaN(windSpeed)) {
                if (windSpeed >= 60) {
                    geometry = _symbols[14];
                } else if (windSpeed >= 50 && windSpeed < 60) {
                    geometry = _symbols[13];
                } else if (windSpeed >= 40 && windSpeed < 50) {
                    geometry = _symbols[12];
                } else if (windSpeed >= 36 && windSpeed < 40) {
                    geometry = _symbols[11];
                } else if (windSpeed >= 32 && windSpeed < 36) {
                    geometry = _symbols[10];
                } else if (windSpeed >= 28 && windSpeed < 32) {
                    geometry = _symbols[9];
                } else if (windSpeed >= 24 && windSpeed < 28) {
                    geometry = _symbols[8];
                } else if (windSpeed >= 20 && windSpeed < 24) {
                    geometry = _symbols[7];
                } else if (windSpeed >= 16 && windSpeed < 20) {
                    geometry = _symbols[6];
                } else if (windSpeed >= 12 && windSpeed < 16) {
                    geometry = _symbols[5];
                } else if (windSpeed >= 8 && windSpeed < 12) {
                    geometry = _symbols[4];
                } else if (windSpeed >= 4 && windSpeed < 8) {
                    geometry = _symbols[3];
                } else if (windSpeed >= 2 && windSpeed < 4) {
                    geometry = _symbols[2];
                } else if (windSpeed >= 1) {
                    geometry = _symbols[1];
                } else {
                    geometry = _symbols[0];
                }
            }
            // A clone is returned so each element owns its geometry instead of sharing the
            // resource instance.
            return geometry == null ? null : geometry.Clone();
        }

        /// <summary>
        /// Uses the same thresholds as GetSymbolByWindSpeed but returns the index. NaN fails every
        /// comparison and yields 0.
        /// </summary>
        private int GetSymbolIndexByWindSpeed(float windSpeed) {
            int index = 0;
            if (windSpeed >= 60) {
                index = 14;
            } else if (windSpeed >= 50 && windSpeed < 60) {
                index = 13;
            } else if (windSpeed >= 40 && windSpeed < 50) {
                index = 12;
            } else if (windSpeed >= 36 && windSpeed < 40) {
                index = 11;
            } else if (windSpeed >= 32 && windSpeed < 36) {
                index = 10;
            } else if (windSpeed >= 28 && windSpeed < 32) {
                index = 9;
            } else if (windSpeed >= 24 && windSpeed < 28) {
                index = 8;
            } else if (windSpeed >= 20 && windSpeed < 24) {
                index = 7;
            } else if (windSpeed >= 16 && windSpeed < 20) {
                index = 6;
            } else if (windSpeed >= 12 && windSpeed < 16) {
                index = 5;
            } else if (windSpeed >= 8 && windSpeed < 12) {
                index = 4;
            } else if (windSpeed >= 4 && windSpeed < 8) {
                index = 3;
            } else if (windSpeed >= 2 && windSpeed < 4) {
                index = 2;
            } else if (windSpeed >= 1) {
                index = 1;
            } else {
                index = 0;
            }
            return index;
        }

        /// <summary>
        /// Builds a new one-unit-wide Pen with a solid brush of the palette colour for that speed
        /// on every call.
        /// </summary>
        private Pen GetColorBySpeed(float windSpeed) {
            return new Pen(new SolidColorBrush(this.Palette.GetColorByRange(windSpeed)), 1);
        }

        #endregion

    }

    /// <summary>
    /// Per-bin drawing state built by UpdateInnerData. Its transforms are created once and their
    /// values are overwritten on every render.
    /// </summary>
    class WindBarbChartElement {

        public float Range { get; set; }

        public Geometry Geometry { get; set; }

        public double Rotate { get; set; }

        public Pen Color { get; set; }

        public Size Size { get; set; }

        public TranslateTransform TranslateTransform { get; set; }

        public RotateTransform RotateTransform { get; set; }
    }
}
