/*
 * Shows a templated list of data-type items and keeps their check state in step with an int bit
 * mask, SelectedDataType. DataTypes builds the items, an optional name converter labels them, and
 * each item's change callback rebuilds the mask. Writing the mask pushes it onto the items and
 * raises SelectedDataTypeChanged, while _isUpdating keeps that push from feeding back into the
 * item callback. Nothing touches the items until OnApplyTemplate finds selectorList, and values
 * set before then are replayed there.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace VELNONIA.DataVisualBuilder
{
    public class DataTypeVisualSelector : Control
    {
        ItemsControl _selectorList;
        /// <summary>
        /// Set while the mask is being pushed onto items, so OnSelectedChanged ignores the item
        /// changes that push causes.
        /// </summary>
        bool _isUpdating = false;
        /// <summary>
        /// Stays false until OnApplyTemplate, and both change handlers return early until then.
        /// </summary>
        bool _templated = false;

        private IDataTypeNameConvertor _nameConvertor;

        static DataTypeVisualSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataTypeVisualSelector), new FrameworkPropertyMetadata(typeof(DataTypeVisualSelector)));
        }

        public event EventHandler<SelectedDataTypeChangedEventArgs> SelectedDataTypeChanged;

        /// <summary>
        /// A different converter relabels the existing items at once; before templating, names are
        /// applied when the items are built.
        /// </summary>
        public IDataTypeNameConvertor NameConvertor
        {
            get
            {
                return _nameConvertor;
            }

            set
            {
                if (_nameConvertor != value)
                {
                    _nameConvertor = value;
                    UpdateDataTypeNames();
                }
            }
        }

        private void SuspendChange()
        {
            _isUpdating = true;
        }

        private void ResumeChange()
        {
            _isUpdating = false;
        }

        public static readonly DependencyProperty DataTypesProperty = DependencyProperty.Register("DataTypes", typeof(VisualDataType[]), typeof(DataTypeVisualSelector), new FrameworkPropertyMetadata(null, OnDataTypesPropertyChanged));

        public VisualDataType[] DataTypes
        {
            get
            {
                return (VisualDataType[])GetValue(DataTypesProperty);
            }

            set
            {
                SetValue(DataTypesProperty, value);
            }
        }

        private static void OnDataTypesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataTypeVisualSelector g = (DataTypeVisualSelector)sender;
            g.OnDataTypesChanged();
        }

        /// <summary>
        /// Rebuilds every item from DataTypes; a null array leaves the list empty and the mask
        /// untouched.
        /// </summary>
        private void OnDataTypesChanged()
        {
            if (!_templated)
            {
                return;
            }

            _selectorList.Items.Clear();
            if (DataTypes != null)
            {
                foreach (var dt in DataTypes)
                {
                    _selectorList.Items.Add(new VisualDataTypeItem(dt.DataType, dt.IsExclusive, OnSelectedChanged));
                }

                UpdateDataTypeNames();

                if (_selectorList.Items.Count > 0)
                {
                    // WPF runs no change callback when a property is set to its current value, so
                    // an existing mask is reapplied directly to the new items; with a mask of 0
                    // the first item is checked instead, and OnSelectedChanged builds the mask
                    // from it if the item reports that change.
                    if (SelectedDataType != 0)
                    {
                        OnSelectedDataTypeChanged();
                    }
                    else
                    {
                        ((VisualDataTypeItem)(_selectorList.Items[0])).IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Bit mask of the checked items: with items 1, 2 and 4 checked, the value is 7.
        /// </summary>
        private static readonly DependencyProperty SelectedDataTypeProperty = DependencyProperty.Register("SelectedDataType", typeof(int), typeof(DataTypeVisualSelector), new PropertyMetadata(0, OnSelectedDataTypePropertyChanged));

        public int SelectedDataType
        {
            get
            {
                return (int)GetValue(SelectedDataTypeProperty);
            }
            set
            {
                SetValue(SelectedDataTypeProperty, value);
            }
        }

        private static void OnSelectedDataTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataTypeVisualSelector g = (DataTypeVisualSelector)sender;
            g.OnSelectedDataTypeChanged();
        }

        /// <summary>
        /// This turns items on for set bits and off for the others. Suspending stops the
        /// item callbacks from writing the mask back while it is being applied.
        /// </summary>
        private void OnSelectedDataTypeChanged()
        {
            if (!_templated)
            {
                return;
            }
            SuspendChange();

            foreach (VisualDataTypeItem item in _selectorList.Items)
            {
                // Any overlapping bit checks the item, so an item of 3 is checked by a mask of 2.
                if ((item.DataType & SelectedDataType) != 0)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }

            ResumeChange();

            // Raised after each push, including the replays from OnApplyTemplate and
            // OnDataTypesChanged, even when the mask did not change.
            if (SelectedDataTypeChanged != null)
            {
                SelectedDataTypeChanged(this, new SelectedDataTypeChangedEventArgs()
                {
                    DataType = this.SelectedDataType,
                });
            }
        }

        public override void OnApplyTemplate()
        {
            _selectorList = Template.FindName("selectorList", this) as ItemsControl;

            _templated = true;

            //处理Template.Apply触发之前设置的效果
            OnSelectedDataTypeChanged();
            // Runs after the mask replay so that the items it builds pick up that mask.
            OnDataTypesChanged();
        }

        /// <summary>
        /// Does nothing until both a converter and the template list exist.
        /// </summary>
        private void UpdateDataTypeNames()
        {
            if (_nameConvertor == null || _selectorList == null || _selectorList.Items == null)
            {
                return;
            }

            foreach (VisualDataTypeItem item in _selectorList.Items)
            {
                item.DisplayName = _nameConvertor.GetNameFromDataType(item.DataType);
            }
        }

        /// <summary>
        /// Item callback that turns one item's new check state into a new mask.
        /// </summary>
        private void OnSelectedChanged(object sender, EventArgs args)
        {
            if (_isUpdating)
            {
                return;
            }

            SuspendChange();

            // Starts from the current mask so the bits of the other items are kept.
            int newDataType = this.SelectedDataType;

            VisualDataTypeItem si = (sender as VisualDataTypeItem);

            //互斥性的选择条目
            if (si.IsExclusive)
            {
                if (si.IsSelected)
                {
                    // Example: exclusive items 1 and 2, plain item 4, mask 6; checking item 1 adds
                    // bit 1, clears bit 2 and unchecks item 2, giving 5.
                    foreach (VisualDataTypeItem item in _selectorList.Items)
                    {
                        if (item.IsExclusive)
                        {
                            if (si == item)
                            {
                                newDataType |= si.DataType;
                            }
                            else
                            {
                                newDataType &= ~item.DataType;
                                item.IsSelected = false;
                            }
                        }
                    }
                }
                else
                {
                    // Unchecking an exclusive item clears only its own bits.
                    newDataType &= ~si.DataType;
                }
            }
            else
            {
                if (si.IsSelected)
                {
                    newDataType |= si.DataType;
                }
                else
                {
                    newDataType &= ~si.DataType;
                }
            }

            // If the value differs, the property callback pushes the mask back to every item and
            // raises the event; that push ends with ResumeChange, so _isUpdating is already false
            // on return.
            this.SelectedDataType = newDataType;

            ResumeChange();
        }
    }

    public class SelectedDataTypeChangedEventArgs : EventArgs
    {
        public int DataType { get; set; }
    }
}
