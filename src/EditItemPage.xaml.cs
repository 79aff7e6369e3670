/*
 * Lets the user add a new item or edit the current item of the current list, working on the shared
 * App.ViewModel. The constructor picks the mode: when CurrentList.CurrentItem is null, a new item
 * becomes current; otherwise that item's fields are copied into backup. Key handlers filter the
 * numeric boxes and move focus Name, Amount, Price, Comment, then the Add button. Add rounds the
 * numbers, puts a new item on ItemsOnList, refreshes the sums and goes back, while the Back key
 * writes the backup values into the item.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;

namespace ShoppingList
{
    public partial class EditItemPage : PhoneApplicationPage
    {
        public EditItemPage()
        {
            // Data is loaded on demand so CurrentList can be read below.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            InitializeComponent();

            if (App.ViewModel.CurrentList.CurrentItem == null)
            {
                // Add mode: a fresh item starting at Amount 1 becomes current, so the form binds
                // to it before it is in any collection.
                App.ViewModel.CurrentList.CurrentItem = new ItemViewModel { Amount = 1 };
                PageTitle.Text = "Add item";
            }
            else
            {
                     // Snapshot of the four editable fields for AddItem_BackKeyPress to restore;
                     // backup stays null in add mode, which is how the Back handler tells the
                     // modes apart.
                     backup = new ItemViewModel
                    {
                        Amount = App.ViewModel.CurrentList.CurrentItem.Amount,

                        Comment = App.ViewModel.CurrentList.CurrentItem.Comment,
                        ItemName = App.ViewModel.CurrentList.CurrentItem.ItemName,
                        Price = App.ViewModel.CurrentList.CurrentItem.Price,
                    };
            }

            DataContext = App.ViewModel;
        }

        // Handles the amount processing 
        private static void HandleInvalidChars(object sender, KeyEventArgs e)
        {
            TextBox txb = sender as TextBox;

            // Actually "." (COMMA = 0xBC, PERIOD = 0xBE)
            if (e.PlatformKeyCode == 0xBC || e.Key == Key.Decimal || e.PlatformKeyCode == 0xBE)
            {
                // A separator key strips every existing period and appends one at the end, so the
                // text keeps at most one period, e.g. "12.5" becomes "125.".
                txb.Text = txb.Text.Replace(".", "") + ".";
                txb.Select(txb.Text.Length, 0);
                // Marking the key handled stops the raw comma or period from being inserted on top
                // of the rewritten text.
                e.Handled = true;
            }
            else
            {
                // Only numpad digits and Back are let through; every other key is marked handled
                // and blocked.
                e.Handled = e.Key != Key.Back && ((e.Key < Key.NumPad0) || (e.Key > Key.NumPad9));
            }
        }
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            // Amount and Price are kept to two decimals; Decimal.Round defaults to
            // round-half-to-even, so 1.005 becomes 1.00 and 1.015 becomes 1.02.
            App.ViewModel.CurrentList.CurrentItem.Amount = Decimal.Round(App.ViewModel.CurrentList.CurrentItem.Amount, 2);
            App.ViewModel.CurrentList.CurrentItem.Price = Decimal.Round(App.ViewModel.CurrentList.CurrentItem.Price, 2);

            App.ViewModel.CurrentList.CurrentItem.NotifyPropertyChanged("Selected");

            // Only an item that is in neither collection is added, so an edited item that already
            // sits on the list or in the cart is not duplicated.
            if (!App.ViewModel.CurrentList.ItemsOnList.Contains(App.ViewModel.CurrentList.CurrentItem) && 
                !App.ViewModel.CurrentList.ItemsInCart.Contains(App.ViewModel.CurrentList.CurrentItem))
            {
                App.ViewModel.CurrentList.ItemsOnList.Add(App.ViewModel.CurrentList.CurrentItem);
            }

            // Both totals are re-announced because the rounded amount and price, or the new item,
            // change them.
            App.ViewModel.CurrentList.OnPropertyChanged("CartSum");
            App.ViewModel.CurrentList.OnPropertyChanged("ListSum");
            NavigationService.GoBack();


        }

        /// <summary>
        /// Enter jumps to Amount with its text selected, so typing replaces the old value.
        /// </summary>
        private void ItemName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.txb_Amount.Focus();
                this.txb_Amount.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Space moves on to Price; every other key goes through the numeric filter.
        /// </summary>
        private void txb_Amount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                txb_Price.Focus();
                this.txb_Price.SelectAll();
                e.Handled = true;
            } else HandleInvalidChars(sender, e);
        }

        private void txb_Price_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                txb_Comment.Focus();
                this.txb_Comment.SelectAll();
                e.Handled = true;
            } else HandleInvalidChars(sender, e);
        }

        /// <summary>
        /// Enter only focuses the Add button; it does not press it.
        /// </summary>
        private void txb_Comment_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.btn_AddItem.Focus();
                e.Handled = true;
            }
        }

        // Backup is need for cancelling item editing
        private ItemViewModel backup;

        /// <summary>
        /// The navigation is not cancelled, so the page still closes with the edited item back to
        /// its saved values; in add mode nothing is restored.
        /// </summary>
        private void AddItem_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (backup != null)
            {
                App.ViewModel.CurrentList.CurrentItem.Amount = backup.Amount;
                App.ViewModel.CurrentList.CurrentItem.Comment = backup.Comment;
                App.ViewModel.CurrentList.CurrentItem.ItemName = backup.ItemName;
                App.ViewModel.CurrentList.CurrentItem.Price = backup.Price;
            }
        }

        /// <summary>
        /// Existing text is selected only when editing, so a new name can overwrite it at once.
        /// </summary>
        private void AddItem_Loaded(object sender, RoutedEventArgs e)
        {
            txb_ItemName.Focus();

            if (txb_ItemName.Text.Length > 0)
                txb_ItemName.SelectAll();
        }

        /// <summary>
        /// An empty name gets a numbered default from the item count plus one, e.g. 3 in cart and 4
        /// on list gives 8.
        /// </summary>
        private void txb_ItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txb_ItemName.Text))
            {
                txb_ItemName.Text = string.Format(ShoppingList.Resources.NewItemName,
                                                  App.ViewModel.CurrentList.ItemsInCart.Count +
                                                  App.ViewModel.CurrentList.ItemsOnList.Count + 1);
            }
        }
    }
}
