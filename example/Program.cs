// Starts the app on the phone stand-in (stubs/WindowsPhone), which shows MainPage.xaml as the app's manifest names it.
new Microsoft.Phone.Controls.PhoneApplicationFrame().Run(new ShoppingList.App(), new System.Uri("/MainPage.xaml", System.UriKind.Relative));
