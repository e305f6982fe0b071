/*
 * Dialog that shows the stored product filter as a flat list of series titles, each followed by
 * checkable product rows, and saves the checks on OK. Window_Loaded calls InitFilterSettings,
 * which reads a copy of the setting through FilterSettingUtil, fills the ObservableCollection and
 * binds it to ListViewFilter. ButtonOK_Click calls SaveFilterSetting, which turns the product
 * checks back into all-checked mode or an explicit list and stores them. Cancel closes without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// Interaction logic for FilterSettingWindow.xaml
    /// </summary>
    public partial class FilterSettingWindow : Window
    {
        /// <summary>
        /// Rows of the filter list; the two subclasses tell series titles from products through
        /// IsTitle and IsProduct.
        /// </summary>
        public abstract class FilterItem : ICloneable
        {
            public abstract bool IsTitle { get; }
            public abstract bool IsProduct { get; }
            public abstract bool IsChecked { get; set; }

            public string Text { get; set; }

            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }

        public class FilterSeriesItem : FilterItem
        {
            public FilterSeriesItem(string seriesName)
            {
                Text = seriesName;
            }

            public override bool IsTitle
            {
                get { return true; }
            }

            public override bool IsProduct
            {
                get { return false; }
            }

            /// <summary>
            /// Series rows cannot hold a check: reads always give false and writes are ignored, and
            /// saving skips them through IsProduct.
            /// </summary>
            public override bool IsChecked
            {
                get
                {
                    return false;
                }
                set
                {
                    // Do nothing
                }
            }
        }

        public class FilterProductItem : FilterItem
        {
            bool mIsChecked;
            
            public FilterProductItem(string productName)
            {
                Text = productName;
            }

            public override bool IsTitle
            {
                get { return false; }
            }

            public override bool IsProduct
            {
                get { return true; }
            }

            public override bool IsChecked
            {
                get
                {
                    return mIsChecked;
                }
                set
                {
                    mIsChecked = value;
                }
            }
        }

        public ObservableCollection<FilterItem> FilterItems { get { return mFilterItems; } set { mFilterItems = value; } }
        ObservableCollection<FilterItem> mFilterItems = new ObservableCollection<FilterItem>();

        public FilterSettingWindow()
        {
            InitializeComponent();
        }

        public void InitFilterSettings()
        {
            FilterSetting setting = FilterSettingUtil.GetFilterSetting();

            FilterInfo info = new FilterInfo();
            List<SeriesInfo> seriesInfo = new List<SeriesInfo>();
            List<string> checkedProducts = new List<string>();
            // These defaults apply when no setting is available, which leaves no series and shows
            // the no-filter message.
            bool isCheckAll = true;

            if (setting != null)
            {
                info = setting.FilterInfo;
                checkedProducts = setting.CheckedProductName;
                isCheckAll = setting.IsCheckAll;
                
                // A null FilterInfo keeps the empty series list.
                if (info != null)
                {
                    seriesInfo = info.SeriesInfo;
                }
            }

            mFilterItems.Clear();
            
            if (seriesInfo.Count > 0)
            {
                foreach (var series in seriesInfo)
                {
                    FilterSeriesItem fsi = new FilterSeriesItem(series.p_szSeriesName);
                    mFilterItems.Add(fsi);

                    for (int p = 0; p < series.p_szProductNames.Count; p++)
                    {
                        FilterProductItem fpi = new FilterProductItem(series.p_szProductNames[p]);
                        // A product is checked in all-checked mode or when its name is in the
                        // saved list: with IsCheckAll false and list {"A"}, product "A" is checked
                        // and "B" is not.
                        fpi.IsChecked = isCheckAll || checkedProducts.Contains(series.p_szProductNames[p]);

                        mFilterItems.Add(fpi);
                    }
                }
            }
            else
            {
                // With no series to show, the description is replaced by the no-filter text.
                TextDescription.Visibility = Visibility.Collapsed;
                TextNoFilter.Visibility = Visibility.Visible;
            }

            ListViewFilter.ItemsSource = mFilterItems;
        }

        private void SaveFilterSetting()
        {
            List<string> checkedProduct = new List<string>();
            // Stays true unless some product row is unchecked, so an empty list also saves as all
            // checked.
            bool isAllChecked = true;

            if (mFilterItems.Count > 0)
            {
                foreach (FilterItem i in mFilterItems)
                {
                    if (i.IsProduct)
                    {
                        if (i.IsChecked)
                        {
                            checkedProduct.Add(i.Text);
                        }
                        else
                        {
                            isAllChecked = false;
                        }
                    }
                }
            }
            else
            {
                isAllChecked = true;
            }

            // A fresh copy is taken so FilterInfo and UseFilter are kept and only the check state
            // changes.
            FilterSetting setting = FilterSettingUtil.GetFilterSetting();
           
            // When every product is checked the setting is stored as all-checked mode, which
            // clears the list, instead of listing each name; otherwise assigning the list turns
            // all-checked mode off.
            if (isAllChecked)
            {
				setting.IsCheckAll = true;
            }
            else
            {
                setting.CheckedProductName = checkedProduct;
            }
			
			FilterSettingUtil.UpdateFilterSetting(setting);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitFilterSettings();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            SaveFilterSetting();
            
            DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }

}
