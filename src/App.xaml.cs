using System.Windows;
using Microsoft.Phone.Shell;

namespace ShoppingList
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// The one view model that every page binds to, made on first use.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        public App()
        {
            InitializeComponent();
        }

        // The lists are kept between starts by saving them when the app closes.
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            ViewModel.SaveModel();
        }
    }
}
