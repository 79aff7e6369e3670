/*
 * Main page showing the current list's items on two pivot pages, one bound to ItemsOnList and one
 * to ItemsInCart. The button in an item row moves that item between the two through TransferItem.
 * Selecting an item makes it CurrentList.CurrentItem, which enables Edit and Delete and is the
 * item EditItemPage opens. Add clears CurrentItem and both selections first, so EditItemPage
 * starts in add mode. Pivot switching, sorting and email act on the visible page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace ShoppingList
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }

            InitializeComponent();
            DataContext = App.ViewModel;
            Loaded += MainPage_Loaded;

        }

        // Load data for the ViewModel Items
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }

            // Force update internal listbox rendering
            var lbs = new List<ListBox>
                                  {
                                      this.FindName("FirstListBox") as ListBox,
                                      this.FindName("SecondListBox") as ListBox
                                  };
            // FindName may return null, so only the list boxes that were found are re-laid out.
            lbs.ForEach(lb => { if (lb != null) lb.UpdateLayout(); });
        }

        private void SwitchItem_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the item of its row.
            ItemViewModel ivm = ((Button) sender).DataContext as ItemViewModel;
            if (ivm != null)
            {
                // A short vibration confirms that the item moved to the other list.
                App.ViewModel.CurrentList.TransferItem(ivm);
                VibrateController.Default.Start(TimeSpan.FromMilliseconds(20));

            }
        }
 
        public ApplicationBarIconButton EditButton
        {
            // Returns the second bar button when there are at least two, otherwise null; Delete
            // does the same with the third.
            get { return ApplicationBar.Buttons.Count >= 2 ? ApplicationBar.Buttons[1] as ApplicationBarIconButton : null; }
        }

        public ApplicationBarIconButton DeleteButton
        {
            get { return ApplicationBar.Buttons.Count >= 3 ? ApplicationBar.Buttons[2] as ApplicationBarIconButton : null; }
        }


        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {

        }

        // Catch the selection of item in the list
        private void listItemSelected(object sender, SelectionChangedEventArgs e)
        {
            // A new selection makes its first item current; a selection that was only cleared sets
            // CurrentItem to null, and both cases refresh the Edit and Delete buttons.
            if (e.AddedItems.Count > 0)
            {
                App.ViewModel.CurrentList.CurrentItem = e.AddedItems[0] as ItemViewModel;
                SetButtonsState();
            }
            else if (e.RemovedItems.Count > 0)
            {
                App.ViewModel.CurrentList.CurrentItem = null;
                SetButtonsState();
            }
            // The vibration runs on every selection change, including a clear.
            VibrateController.Default.Start(TimeSpan.FromMilliseconds(2));

        }

        private void SetButtonsState()
        {
            EditButton.IsEnabled = App.ViewModel.CurrentList.CurrentItem != null;
            DeleteButton.IsEnabled = App.ViewModel.CurrentList.CurrentItem != null;
        }

        private void ApplicationBarAddItemButton_Click(object sender, EventArgs e)
        {
            // A null CurrentItem is what puts EditItemPage into add mode.
            App.ViewModel.CurrentList.CurrentItem = null;
            // Clear the selection state both in lists
            FirstListBox.SelectedItem = null;
            SecondListBox.SelectedItem = null;
            // Just to make sure the listboxes above are displayed after returning
            var lbs = new List<ListBox>
                                  {
                                      this.FindName("FirstListBox") as ListBox,
                                      this.FindName("SecondListBox") as ListBox
                                  };
            lbs.ForEach(lb => { if (lb != null) lb.SelectedItem = null; });

            // Clearing SelectedItem above can raise listItemSelected, which again sets CurrentItem
            // to null before navigation.
            NavigationService.Navigate(new Uri("/EditItemPage.xaml", UriKind.Relative));

        }

        private void ApplicationBarEditItemButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/EditItemPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarDeleteButton_Click(object sender, EventArgs e)
        {
            // The || tries ItemsOnList only when the item was not found in the cart.
            var isRemoved = App.ViewModel.CurrentList.ItemsInCart.
                        Remove(App.ViewModel.CurrentList.CurrentItem)
                        || App.ViewModel.CurrentList.ItemsOnList.
                        Remove(App.ViewModel.CurrentList.CurrentItem);

            App.ViewModel.CurrentList.OnPropertyChanged("CartSum");
            App.ViewModel.CurrentList.OnPropertyChanged("ListSum");
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {


        }

        private void ListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        // Handling for page switches on main switching between lists
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Leaving a page drops its list box selection.
            if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is PivotItem && 
                (e.RemovedItems[0] as PivotItem).Content as ListBox != null)
            {
                ((e.RemovedItems[0] as PivotItem).Content as ListBox).SelectedItem = null;
            }

            // The new page's content is taken to be a Grid holding a ListBox.
            var grid = (e.AddedItems[0] as PivotItem).Content as Grid;
            var listBox = grid.Children.First(c => c.GetType() == typeof(ListBox)) as ListBox;
            if (listBox != null)
            {
                // The current item is reselected when it lives on the new page; otherwise that
                // page's own selected item, if any, becomes current.
                if (listBox.Items.Contains(App.ViewModel.CurrentList.CurrentItem))
                {
                    listBox.SelectedItem = App.ViewModel.CurrentList.CurrentItem;
                }
                else
                {
                    var current = listBox.SelectedItem as ItemViewModel;
                    if (current != null)
                    {
                        App.ViewModel.CurrentList.CurrentItem = current;
                    }
                }
            }
        }

        private void ApplicationBarListsIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Lists.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItemHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(ShoppingList.Resources.MainPage_Help, ShoppingList.Resources.Help, MessageBoxButton.OK);
        }

        private void btn_sendviaemail_Click(object sender, EventArgs e)
        {
            ListViewModel.MailContent content = ListViewModel.MailContent.All;
            // The email content follows the visible pivot page; any other page sends everything.
            if (itemspivot.SelectedItem == onlist)
            {
                content = ListViewModel.MailContent.List;
            } else if (itemspivot.SelectedItem == incart)
            {
                content = ListViewModel.MailContent.Cart;
            }
            App.ViewModel.CurrentList.SendViaEmail(null, content);
        }

        private void btn_sortitemsbyname_Click(object sender, EventArgs e)
        {
            SortItemsOnSelectedPage(ItemViewModel.NameComparison);
        }

        private void btn_sortitemsbyprice_Click(object sender, EventArgs e)
        {
            SortItemsOnSelectedPage(ItemViewModel.PriceComparison);
        }

        private void btn_sortitemsbyunitprice_Click(object sender, EventArgs e)
        {
            SortItemsOnSelectedPage(ItemViewModel.UnitPriceComparison);
        }


        // Sorts only a list on the visible page by Name, Price or Unit price
        private void SortItemsOnSelectedPage(Comparison<ItemViewModel> comparison)
        {

            // Any page other than onlist sorts the cart.
            var itemsList = (itemspivot.SelectedItem == onlist);

            // Clean up current item selection
            App.ViewModel.CurrentList.CurrentItem = null;

            // The items are copied to a List because ObservableCollection has no Sort.
            var workList = itemsList ? App.ViewModel.CurrentList.ItemsOnList.ToList() : App.ViewModel.CurrentList.ItemsInCart.ToList();
            workList.Sort(comparison);

            if (itemsList)
            {
                // A new collection is filled in sorted order, e.g. items priced 3, 1, 2 come back
                // as 1, 2, 3 under a price comparison.
                App.ViewModel.CurrentList.ItemsOnList = new ObservableCollection<ItemViewModel>();
                workList.ForEach(i => App.ViewModel.CurrentList.ItemsOnList.Add(i));
            }
            else {
                App.ViewModel.CurrentList.ItemsInCart = new ObservableCollection<ItemViewModel>();
                workList.ForEach(i => App.ViewModel.CurrentList.ItemsInCart.Add(i));
            }
           
            // The property is raised because the collection object was replaced, so bindings must
            // pick up the new one.
            App.ViewModel.CurrentList.OnPropertyChanged(itemsList ? "ItemsOnList" : "ItemsInCart");

        }

    }
}
