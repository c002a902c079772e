/*
 * Templated control with a Mode property and an AcquisitionStatu property that drives its visual
 * state. Each Mode change raises DetectModeChanged with the old and new values. Each
 * AcquisitionStatu change moves the template to Idle for Stoping and to Running otherwise.
 * OnApplyTemplate sets the state once, because the change callback never runs for the default
 * Stoping value and visual states need an applied template.
 */
using System;
using System.Windows.Controls;
using LidarWare.Tools;
using System.Windows;
using System.Windows.Threading;
using VELNONIA.OzData;
namespace VELNONIA.OzVisual
{
    /// <summary>
    /// The template must define both states in its RunningState group, with names matching the
    /// strings passed to GoToState.
    /// </summary>
    [TemplateVisualState(GroupName = "RunningState", Name = "Idle")]
    [TemplateVisualState(GroupName = "RunningState", Name = "Running")]
    public class OperationModeSelector : Control
    {
        public static readonly DependencyProperty ModeProperty;

        public static readonly DependencyProperty AcquisitionStatuProperty;

        /// <summary>
        /// Raised for every Mode change, whether from code or a binding. Setting Mode to its
        /// current value raises nothing, since the property callback runs only on an actual change.
        /// </summary>
        public event EventHandler<DetectModeChangedEventArgs> DetectModeChanged;

        static OperationModeSelector()
        {
            ModeProperty = DependencyProperty.Register("Mode", typeof(OzDetectMode), typeof(OperationModeSelector), new FrameworkPropertyMetadata(OzDetectMode.Normal , new PropertyChangedCallback(ModePropertyChanged)));
            AcquisitionStatuProperty = DependencyProperty.Register("AcquisitionStatu", typeof(ItemStatu), typeof(OperationModeSelector), new FrameworkPropertyMetadata(ItemStatu.Stoping, new PropertyChangedCallback(OnAcquisitionStatuPropertyChanged)));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(OperationModeSelector), new FrameworkPropertyMetadata(typeof(OperationModeSelector)));
        }

        public override void OnApplyTemplate()
        {
            OnAcquisitionStatuChanged();
        }

        public OzDetectMode Mode
        {
            get { return (OzDetectMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        private static void ModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as OperationModeSelector).OnModeChanged((OzDetectMode)args.OldValue, (OzDetectMode)args.NewValue);
        }

        private void OnModeChanged(OzDetectMode oldMode, OzDetectMode newMode)
        {
            if (DetectModeChanged != null)
                DetectModeChanged(this, new DetectModeChangedEventArgs() { OldMode = oldMode, NewMode = newMode });
        }

        public ItemStatu AcquisitionStatu
        {
            get
            {
                return (ItemStatu)base.GetValue(AcquisitionStatuProperty);
            }
            set
            {
                SetValue(AcquisitionStatuProperty, value);
            }
        }

        private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as OperationModeSelector).OnAcquisitionStatuChanged();
        }

        private void OnAcquisitionStatuChanged()
        {
            // Any status other than Stoping counts as Running. Transitions are enabled, so the
            // template's state animations play.
            if (AcquisitionStatu == ItemStatu.Stoping)
                VisualStateManager.GoToState(this, "Idle", true);
            else
                VisualStateManager.GoToState(this, "Running", true);
        }
    }

    public class DetectModeChangedEventArgs : EventArgs
    {
        public OzDetectMode OldMode { get; set; }
        public OzDetectMode NewMode { get; set; }
    }
}
