/*
 * Picks the DataTemplate for a small unit label from each item's OzDataUnit value. The constructor
 * loads four templates from the UnitTemplates.xaml resource dictionary into settable properties,
 * which XAML or code may replace afterwards. SelectTemplate then maps none, mg_m3 and ug_m3 to
 * their own templates and every other unit to Default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VELNONIA.OzData;

namespace VELNONIA.OzVisual
{
    public class SmallUnitDataTemplateSelector : DataTemplateSelector
    {
        public SmallUnitDataTemplateSelector()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("/VELNONIA.OzVisual;component/Themes/UnitTemplates.xaml", UriKind.RelativeOrAbsolute);

            // If a key is missing, the indexer gives null and the matching template property stays
            // null.
            Default = resourceDictionary["SmallUnitDefaultTemplate"] as DataTemplate;
            None = resourceDictionary["SmallUnitNone"] as DataTemplate;
            mg_m3 = resourceDictionary["mg_m3"] as DataTemplate;
            ug_m3 = resourceDictionary["ug_m3"] as DataTemplate;
        }

        public DataTemplate Default { get; set; }
        public DataTemplate None { get; set; }
        public DataTemplate ug_m3 { get; set; }
        public DataTemplate mg_m3 { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null item selects no template.
            if (item == null)
                return (null);
            else
            {
                // The item must be an OzDataUnit; any other non-null item makes this cast throw.
                OzDataUnit data = (OzDataUnit)item;
                DataTemplate selectedTemplate = null;
                switch (data)
                {
                    case OzDataUnit.none:
                        selectedTemplate = None;
                        break;
                    case OzDataUnit.mg_m3:
                        selectedTemplate = mg_m3;
                        break;
                    case OzDataUnit.ug_m3:
                        selectedTemplate = ug_m3;
                        break;
                    default:
                        selectedTemplate = Default;
                        break;
                }
                return selectedTemplate;
            }
        }
    }
}
