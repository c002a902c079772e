/*
 * Describes a selectable data type for a WPF list. The item raises change notifications for
 * binding plus a separate selection event for code, and a template selector picks its appearance
 * by whether the type is exclusive.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace VELNONIA.DataVisualBuilder
{
    class VisualDataTypeItem : INotifyPropertyChanged
    {
        public int DataType
        { get; set; }

        public bool IsExclusive
        { get; set; }
        private string _name;
        private bool _isSelected = false;

        /// <summary>
        /// onSelected is attached to IsSelectedChanged, so it runs on every change of IsSelected,
        /// whether to true or to false.
        /// </summary>
        public VisualDataTypeItem(int dataType,bool isExclusive, EventHandler onSelected)
        {
            this.DataType = dataType;
            this.IsExclusive = isExclusive;
            IsSelectedChanged += onSelected;
        }

        public VisualDataTypeItem()
        { }

        public string DisplayName
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("DisplayName");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Both events fire only on an actual change, and PropertyChanged is raised before
                // IsSelectedChanged.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                    if (IsSelectedChanged != null)
                    {
                        IsSelectedChanged(this, new EventArgs());
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event EventHandler IsSelectedChanged;
    }

    class DataTypeItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Normal { get; set; }

        public DataTemplate Exclusive { get; set; }

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            VisualDataTypeItem vItem = item as VisualDataTypeItem;

            // item must be a VisualDataTypeItem; anything else makes vItem null, and reading
            // IsExclusive then throws NullReferenceException.
            return vItem.IsExclusive ? this.Exclusive : this.Normal;
        }
    }
}
