/*
 * Runs the app from start to finish to test the first start, saved lists and the main page. Each
 * test drives the app through Phone and matches the printed screens. A row prints as "n. name
 * (amount x price)  comment", and only the selected row, marked ">", also shows its line total.
 * The page total is printed under "total". Calling RunWith twice on one storage folder models
 * closing the app and starting it again.
 */
using System.IO;
using Xunit;

namespace ShoppingList.Tests
{
    /// <summary>Jobs 1 to 9: the start, the saved lists and the main page.</summary>
    public class MainPageJobTests
    {
        /// <summary>
        /// The first line a fresh start prints: the welcome message box in the "[caption] text"
        /// form.
        /// </summary>
        private static readonly string Welcome = $"[{Resources.Welcome}] {Resources.WelcomeMessage}";

        [Fact]
        public void FirstStart_ShowsTheWelcomeAndTheSampleLists()
        {
            var output = Phone.Run();
            Assert.StartsWith(Welcome, output);
            Assert.Contains("Groceries\n[to buy] | in cart\nFirstListBox:\n 1. Milk  (5x1.39)  Meggle\n 2. Eggs", output);
        }

        [Fact]
        public void ClosedApp_ShowsItsListsAgainOnTheNextStart()
        {
            var storage = Phone.NewStorage();
            // The first run taps Milk's switch button, which moves Milk to the cart. The second
            // run shares that storage, finds Milk in the cart with total 1.70 + 6.95 = 8.65, and
            // shows no welcome.
            Phone.RunWith(storage, "tap FirstListBox 1", "back");
            var output = Phone.RunWith(storage, "select itemspivot 2");
            Assert.DoesNotContain(Welcome, output);
            Assert.Contains("SecondListBox:\n 1. Flour  (2x0.85)  Mlin\n 2. Milk  (5x1.39)  Meggle\ntotal\n8.65", output);
        }

        [Fact]
        public void SavedFileThatCantBeRead_GivesTheWelcomeAndTheSampleListsAndIsKeptAside()
        {
            var storage = Phone.NewStorage();
            Phone.RunWith(storage, "tap FirstListBox 1");
            // The saved file is searched for anywhere under the storage folder, and exactly one
            // must exist.
            var saved = Assert.Single(Directory.GetFiles(storage, "ShoppingList.xml", SearchOption.AllDirectories));
            // A CurrentListIndex of 5 is out of range for two lists. The file still loads, and the
            // start screen shows Hardware with no welcome.
            File.WriteAllText(saved, File.ReadAllText(saved).Replace("<CurrentListIndex>0<", "<CurrentListIndex>5<"));
            Assert.StartsWith("==================== MainPage\nHardware\n", Phone.RunWith(storage));

            // Cut-off XML cannot be read, so the welcome and the sample lists come back. The
            // unreadable text is kept unchanged in a ".bak" copy next to the file.
            File.WriteAllText(saved, "<MainViewModel><Lists>");
            var output = Phone.RunWith(storage);
            Assert.StartsWith(Welcome, output);
            Assert.Contains(" 1. Milk  (5x1.39)  Meggle", output);
            Assert.Equal("<MainViewModel><Lists>", File.ReadAllText(saved + ".bak"));
        }

        [Fact]
        public void CurrentList_ShowsRowsTotalsAndTheLineTotalOfTheSelectedItemOnly()
        {
            // Only the selected row shows a line total, such as Bread 1 × 1.10. The to-buy total
            // is 6.95 + 1.90 + 1.10 = 9.95, and the cart total is 2 × 0.85 = 1.70.
            var output = Phone.Run("select FirstListBox 3", "select FirstListBox 1", "select itemspivot 2");
            Assert.Contains(">3. Bread  (1x1.10)  Manja\ntotal\n9.95", Phone.Step(output, 1));
            Assert.Contains(">1. Milk  (5x1.39)  6.95  Meggle\n 2. Eggs  (10x0.19)  Agrokoka", Phone.Step(output, 2));
            Assert.Contains("to buy | [in cart]\nSecondListBox:\n 1. Flour  (2x0.85)  Mlin\ntotal\n1.70", Phone.LastStep(output));
        }

        [Fact]
        public void SwitchButton_MovesTheItemAndBothTotalsFollow()
        {
            // Moving Milk out leaves to-buy at 1.90 + 1.10 = 3.00 and raises the cart to 8.65.
            // Tapping Flour moves it back, leaving the cart at 6.95.
            var output = Phone.Run("tap FirstListBox 1", "select itemspivot 2", "tap SecondListBox 1");
            Assert.Contains(" 1. Eggs  (10x0.19)  Agrokoka\n 2. Bread  (1x1.10)  Manja\ntotal\n3.00", Phone.Step(output, 1));
            Assert.Contains(" 1. Flour  (2x0.85)  Mlin\n 2. Milk  (5x1.39)  Meggle\ntotal\n8.65", Phone.Step(output, 2));
            Assert.Contains("SecondListBox:\n 1. Milk  (5x1.39)  Meggle\ntotal\n6.95", Phone.LastStep(output));
        }

        [Fact]
        public void Selection_EnablesEditAndDeleteAndPivotPagesKeepOneItemCurrent()
        {
            // Row 0 clears the selection, which disables edit and delete. Each pivot page keeps
            // its own selected item: Flour on the cart page, and Milk again on return to page 1.
            var output = Phone.Run("select FirstListBox 1", "select FirstListBox 0", "select FirstListBox 1",
                "select itemspivot 2", "select SecondListBox 1", "select itemspivot 1");
            Assert.Contains("app bar: add | edit | delete | lists", Phone.Step(output, 1));
            Assert.Contains("app bar: add | edit (disabled) | delete (disabled) | lists", Phone.Step(output, 2));
            Assert.Contains(">1. Flour  (2x0.85)  1.70  Mlin", Phone.Step(output, 5));
            Assert.Contains(">1. Milk  (5x1.39)  6.95  Meggle", Phone.LastStep(output));
        }

        [Fact]
        public void Delete_RemovesTheSelectedItemAndTheTotalFollows()
        {
            // Deleting Milk drops the total to 1.90 + 1.10 = 3.00 and leaves nothing selected.
            var screen = Phone.LastStep(Phone.Run("select FirstListBox 1", "tap delete"));
            Assert.Contains("FirstListBox:\n 1. Eggs  (10x0.19)  Agrokoka\n 2. Bread  (1x1.10)  Manja\ntotal\n3.00", screen);
            Assert.Contains("edit (disabled) | delete (disabled)", screen);
        }

        [Fact]
        public void Sort_OrdersThePageShownByNamePriceOrUnitPrice()
        {
            // By name: Bread, Eggs, Milk. By price the line totals are 1.10, 1.90 and 6.95, which
            // gives the same order. By unit price it is 0.19, 1.10, 1.39, so Eggs comes first.
            var output = Phone.Run("tap sort by name", "tap sort by price", "tap sort by unit price");
            Assert.Contains(" 1. Bread  (1x1.10)  Manja\n 2. Eggs  (10x0.19)  Agrokoka\n 3. Milk", Phone.Step(output, 1));
            Assert.Contains(" 1. Bread  (1x1.10)  Manja\n 2. Eggs  (10x0.19)  Agrokoka\n 3. Milk", Phone.Step(output, 2));
            Assert.Contains(" 1. Eggs  (10x0.19)  Agrokoka\n 2. Bread  (1x1.10)  Manja\n 3. Milk", Phone.Step(output, 3));
        }

        [Fact]
        public void Email_SendsTheItemsOfThePageShown()
        {
            // Each mail holds only the page that is shown, and its "To:" line is empty.
            var output = Phone.Run("tap send via email", "select itemspivot 2", "tap send via email");
            var toBuy = Phone.Step(output, 1);
            Assert.Contains($"To: \nSubject: {Resources.Mail_ShoppingListSubject}\n{Resources.Mail_ShoppingListItemsOnList}:", toBuy);
            Assert.Contains("-  5.00  x  Milk", toBuy);
            Assert.DoesNotContain(Resources.Mail_ShoppingListItemsNotOnList, toBuy);
            var inCart = Phone.Step(output, 3);
            Assert.Contains($"{Resources.Mail_ShoppingListItemsNotOnList}:", inCart);
            Assert.Contains("-  2.00  x  Flour", inCart);
            // Milk comes after the mail's end on the screen, so only the text before the end
            // marker is checked.
            Assert.DoesNotContain("Milk", inCart.Substring(0, inCart.IndexOf("---- end of mail")));
        }

        [Fact]
        public void Help_ShowsTheHelpMessage()
        {
            // Tapping help shows the help text as a message box titled Help.
            Assert.Contains($"[{Resources.Help}] {Resources.MainPage_Help}", Phone.Run("tap help"));
        }
    }
}
