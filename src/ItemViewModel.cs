/*
 * Bindable shopping-list item whose name, amount, unit price and comment are written to XML, along
 * with a selection flag used only by the UI. Setters raise change notification only when the value
 * differs. They also notify each read-only property derived from them, so totals and visibility
 * stay current in bound views. Static comparisons order items by name, unit price or line total.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ShoppingList
{
    public class ItemViewModel : INotifyPropertyChanged
    {
        private string _itemName;
        public string ItemName
        {
            get => _itemName;
            set
            {
                if (value != _itemName)
                {
                    _itemName = value;
                    NotifyPropertyChanged("ItemName");
                }
            }
        }

        private decimal _amount;
        public decimal Amount
        {
            get => _amount;
            set
            {
                if (value != _amount)
                {
                    _amount = value;
                    // Sum, PriceInfo and ItemSumVisible are computed from Amount and have no
                    // setters, so they are notified here.
                    this.NotifyPropertyChanged("Amount");
                    this.NotifyPropertyChanged("Sum");
                    this.NotifyPropertyChanged("PriceInfo");
                    this.NotifyPropertyChanged("ItemSumVisible");
                }
            }
        }

        private string _comment;
        public string Comment
        {
            get => _comment;
            set
            {
                if (value != _comment)
                {
                    _comment = value;
                    NotifyPropertyChanged("Comment");
                }
            }
        }

        private bool _selected;
        /// <summary>
        /// Excluded from XML: selection is view state and resets to false after loading.
        /// </summary>
        [XmlIgnore]
        public bool Selected
        {
            get => _selected;
            set
            {
                if (value != _selected)
                {
                    _selected = value;
                    NotifyPropertyChanged("Selected");
                    NotifyPropertyChanged("ItemSumVisible");
                }
            }
        }

        [XmlIgnore]
        public bool ItemSumVisible
        {
            get
            {
                // The breakdown shows only for a selected item whose amount is not 1: amount 1
                // hides it, while 2 or 0.5 shows it.
                return (Selected && Amount != 1);
            }
        }

        private decimal _price;
        public decimal Price
        {
            get => _price;
            set
            {
                if (value != _price)
                {
                    _price = value;
                    NotifyPropertyChanged("Price");
                    NotifyPropertyChanged("Sum");
                    NotifyPropertyChanged("PriceInfo");
                }
            }
        }

        [XmlIgnore]
        public string Sum
        {
            get
            {
                // Line total with two decimals and the current culture's separators: price 1.39 at
                // amount 5 gives 6.95.
                return (Price * Amount).ToString("n2");
            }
        }

        [XmlIgnore]
        public string PriceInfo
        {
            get
            {
                // Shows the multiplication behind Sum, e.g. (5x1.39).
                return string.Format("({0}x{1})", Amount.ToString(), Price.ToString());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        internal void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Ascending comparison delegates suited to List&lt;T&gt;.Sort.
        /// </summary>
        public static Comparison<ItemViewModel> NameComparison = new Comparison<ItemViewModel>(CompareByName);
        public static Comparison<ItemViewModel> UnitPriceComparison = new Comparison<ItemViewModel>(CompareByUnitPrice);
        public static Comparison<ItemViewModel> PriceComparison = new Comparison<ItemViewModel>(CompareByPrice);

        private static int CompareByName(ItemViewModel item1, ItemViewModel item2)
        {
            // Culture-sensitive comparison; a null name sorts before any non-null name.
            return string.Compare(item1.ItemName, item2.ItemName);
        }

        private static int CompareByUnitPrice(ItemViewModel item1, ItemViewModel item2)
        {
            return item1.Price.CompareTo(item2.Price);
        }
        private static int CompareByPrice(ItemViewModel item1, ItemViewModel item2)
        {
            // Orders by line total, not unit price: 10 eggs at 0.19 total 1.90 and sort after 1
            // bread at 1.10, though by unit price the eggs would come first.
            return (item1.Price * item1.Amount).CompareTo(item2.Price * item2.Amount);
        }        
    }
}
