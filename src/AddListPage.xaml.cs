/*
 * Page for creating a shopping list: constructing it adds an empty list to the shared view model
 * and makes that list current, so the bound name box edits it directly. Saving stamps the date and
 * navigates back, which keeps the list. The hardware back key removes the list and restores the
 * previous current list.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;

namespace ShoppingList
{
    public partial class AddListPage : PhoneApplicationPage
    {
        ListViewModel oldList; 

        public AddListPage()
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }

            InitializeComponent();
            
            // Captured before the new list becomes current, so the back key can return to it.
            oldList = App.ViewModel.CurrentList;
            var newList = new ListViewModel(string.Empty);
            
            App.ViewModel.Lists.Add(newList);
            App.ViewModel.CurrentList = newList;
            
            DataContext = App.ViewModel;

        }

        private void btn_Save_Click(object sender, RoutedEventArgs e)
        {
            App.ViewModel.CurrentList.Date = DateTime.Now;
            NavigationService.GoBack();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.ViewModel.Lists.Remove(App.ViewModel.CurrentList);

            if (oldList != null)
                App.ViewModel.CurrentList = oldList;
            else 
                App.ViewModel.CurrentList = App.ViewModel.Lists.OrderBy(l => l.Date).First();
        }

        private void AddList_Loaded(object sender, RoutedEventArgs e)
        {
            ListName.Focus();
        }

    }
}
