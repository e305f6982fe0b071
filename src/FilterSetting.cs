/*
 * Holds the user's product filter choice: whether filtering is on, the FilterInfo that lists
 * series and products, and either "all products checked" or an explicit list of checked product
 * names. The setters keep the two modes exclusive: setting IsCheckAll to true clears the list, and
 * assigning a list sets IsCheckAll to false. IsNeedResetSetting compares the current selection
 * with a newly received FilterInfo. Clone copies the product list but shares the FilterInfo
 * object.
 */
using System;
using System.Collections.Generic;

namespace SoftwareUpdateUtility
{
    public class FilterSetting : ICloneable
    {
        public bool UseFilter { get; set; }
        
        public bool IsCheckAll 
        { 
            get { return mIsCheckAll; } 
            set 
            { 
                mIsCheckAll = value; 
                // Clearing keeps the list empty while all-checked mode is on, so a stale list is
                // never saved with it.
                if(mIsCheckAll) mCheckedProductName.Clear(); 
            } 
        }

        public FilterInfo FilterInfo { get { return mFilterInfo; } set { mFilterInfo = value; } }

        public List<string> CheckedProductName 
        { 
            get { return mCheckedProductName; }
            set 
            {
                // Null becomes an empty list; an empty list with IsCheckAll false means no product
                // is checked.
                if (value == null) mCheckedProductName = new List<string>();
                else mCheckedProductName = value;

                IsCheckAll = false;
            }
        }
        
        public bool IsNeedResetSetting(FilterInfo info)
        {
            // With no known products, a reset is needed only if the new info brings products, for
            // example current 0 and new 3 gives true.
            if (mFilterInfo.GetAllProductName().Count == 0)
            {
                if (info.GetAllProductName().Count > 0)
                {
                    return true;
                }
                if (info.GetAllProductName().Count == 0)
                {
                    return false;
                }
            }
       
            var curProducts = new List<string>();

            // In all-checked mode the products to verify are every product of the current
            // FilterInfo; otherwise they are only the explicitly checked names.
            if (IsCheckAll)
            {
                curProducts = mFilterInfo.GetAllProductName();
            }
            else
            {
                curProducts = mCheckedProductName;
            }

            // Returns true as soon as one selected product appears in no series of the new info:
            // checked {"A","B"} against new info that lists only "A" gives true because of "B".
            foreach (var name in curProducts)
            {
                bool match = false;
                foreach (var s in info.SeriesInfo)
                {
                    if (s.p_szProductNames.Contains(name))
                    {
                        match = true;
                        break;
                    }
                }

                if (!match)
                {
                    return true;
                }
            }

            return false;
        }

        public object Clone()
        {
            FilterSetting clone = (FilterSetting)this.MemberwiseClone();
            // The checked list is copied so edits on the clone do not reach the cached setting;
            // FilterInfo stays shared by reference through MemberwiseClone.
            clone.mCheckedProductName = new List<string>(this.mCheckedProductName);
            return clone;
        }

        FilterInfo mFilterInfo = new FilterInfo();
        /// <summary>
        /// A new setting starts in all-checked mode with an empty list.
        /// </summary>
        bool mIsCheckAll = true;
        List<string> mCheckedProductName = new List<string>();
    }
}
