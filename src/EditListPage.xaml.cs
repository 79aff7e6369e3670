/*
 * Page for renaming the current list in place. The name box is bound to the shared view model, so
 * edits apply at once. Saving stamps the date and goes back, while the back key restores the name
 * captured when the page was constructed.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;

namespace ShoppingList
{
    public partial class EditListPage : PhoneApplicationPage
    {
        string oldListName;

        public EditListPage()
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }

            InitializeComponent();
            
            // Captured before any edit so the back key can undo the rename.
            oldListName = App.ViewModel.CurrentList.Name;

            DataContext = App.ViewModel;

        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            App.ViewModel.CurrentList.Date = DateTime.Now;
            NavigationService.GoBack();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (oldListName != null)
                App.ViewModel.CurrentList.Name = oldListName;
        }

       private void EditList_Loaded(object sender, RoutedEventArgs e)
        {
            ListName.Focus();
            // Selecting all lets typing replace the old name at once.
            ListName.SelectAll();
        }


    }
}
