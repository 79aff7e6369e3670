/*
 * Shows every shopping list and lets the user choose, add, edit or delete one, sync, send by email
 * or load sample data. Choosing a list sets App.ViewModel.CurrentList and returns to the previous
 * page, while add and edit open their own pages. Deletion is refused while only one list exists,
 * so a current list always remains afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace ShoppingList
{
    public partial class Lists : PhoneApplicationPage
    {
        public Lists()
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            InitializeComponent();

            DataContext = App.ViewModel;

            this.Loaded += new RoutedEventHandler(PhoneApplicationPage_Loaded);
        }
        // Load data for the ViewModel Items
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Not needed but left just in case
            if (!App.ViewModel.IsDataLoaded)
            {
                // The third application bar button, Delete, is enabled only while more than one
                // list exists.
                App.ViewModel.LoadData();
            }
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = App.ViewModel.Lists.Count > 1; // Delete enabler
        }
        private void SelectItem_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the list shown by its template row.
            ListViewModel list = ((Button)sender).DataContext as ListViewModel;
            if (list != null)
            {
                App.ViewModel.CurrentList = list;
                VibrateController.Default.Start(TimeSpan.FromMilliseconds(20));
            }

            // The page goes back even when the sender carried no list, leaving CurrentList
            // unchanged.
            NavigationService.GoBack();
        }

        private void ApplicationBarAddItemButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AddListPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarEditItemButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/EditListPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarDeleteButton_Click(object sender, EventArgs e)
        {
            // The same more-than-one-list rule as the Delete button's enabled state.
            if (App.ViewModel.Lists.Count > 1 && App.ViewModel.CurrentList != null)
            {
                if (Common.ConfirmDialog(ShoppingList.Resources.ConfirmDeletion,
                    string.Format(ShoppingList.Resources.DeleteListQuestion, App.ViewModel.CurrentList.Name)))
                {
                    App.ViewModel.Lists.Remove(App.ViewModel.CurrentList);
                    // After removal, the list with the earliest Date becomes current.
                    App.ViewModel.CurrentList = App.ViewModel.Lists.OrderBy(l => l.Date).First();
                    // The earliest list may sit at the deleted list's index, where the setter doesn't notify.
                    App.ViewModel.OnPropertyChanged("CurrentList");
                }
            }
        }

        private void ApplicationBarSaveButton_Click(object sender, EventArgs e)
        {
            App.ViewModel.SyncWithDropBox();
        }

        private void ApplicationBarMenuItemLoadSampleData_Click(object sender, EventArgs e)
        {
            if (Common.ConfirmDialog(ShoppingList.Resources.ConfirmLoadTitle, ShoppingList.Resources.ConfirmLoadQuestion))
            {
                App.ViewModel.LoadSampleData();
                // The list box selection follows the CurrentList set by the sample data load.
                ListsList.SelectedItem = App.ViewModel.CurrentList;
            }
        }

        private void ApplicationBarEmailButton_Click(object sender, EventArgs e)
        {
            // Always sends MailContent.All, unlike the main page, which picks the content by the
            // visible pivot page.
            App.ViewModel.CurrentList.SendViaEmail(null, ListViewModel.MailContent.All);
        }
    }
}
