/*
 * Runs the app from start to finish to test the item page and the lists pages. Each test feeds one
 * command script through Phone.Run and checks the screen printed after chosen commands.
 * Phone.Step(output, n) is the screen after the n-th command, with 0 being the start, and LastStep
 * is the final screen. Each Run gets new storage, so every test begins from the sample lists
 * Groceries and Hardware. A line that answers a dialog, such as "Confirm" or "1", is read by that
 * dialog and does not start a new step.
 */
using Xunit;

namespace ShoppingList.Tests
{
    /// <summary>Jobs 10 to 17: the item page and the lists pages.</summary>
    public class ItemAndListsJobTests
    {
        [Fact]
        public void AddItem_MovesFieldToFieldRoundsAndLandsInToBuy()
        {
            // Pressing Enter in the name box and Space in amount and price moves focus to the next
            // field, as steps 3, 5 and 7 show. Amount 2.555 shows as 2.56 and price 1.234 as 1.23.
            // The line total is 3.15, and the page total is 9.95 + 3.15 = 13.10.
            var output = Phone.Run("tap add", "type txb_ItemName Apples", "key txb_ItemName Enter", "type txb_Amount 2.555",
                "key txb_Amount Space", "type txb_Price 1.234", "key txb_Price Space", "type txb_Comment green", "tap btn_AddItem");
            // After "tap add" the name box is empty and focused, and the amount starts at 1.00.
            Assert.Contains("Add item\nname\ntxb_ItemName: [] (focused)\namount\ntxb_Amount: [1.00]", Phone.Step(output, 1));
            Assert.Contains("txb_Amount: [1.00] (focused)", Phone.Step(output, 3));
            Assert.Contains("txb_Price: [0.00] (focused)", Phone.Step(output, 5));
            Assert.Contains("txb_Comment: [] (focused)", Phone.Step(output, 7));
            Assert.Contains(" 4. Apples  (2.56x1.23)  3.15  green\ntotal\n13.10", Phone.LastStep(output));
        }

        [Fact]
        public void ItemPage_AmountTakesDigitsOnePointAndBackPriceIgnoresLettersBlankNameGetsTheDefault()
        {
            // The amount box drops the letter and keeps only one point, so "1a.2.3" becomes
            // "12.3", and Back then leaves "12.". The price box drops "x", and Back then empties
            // it.
            var output = Phone.Run("tap add", "tap txb_Amount", "type txb_Amount 1a.2.3", "key txb_Amount Back",
                "type txb_Price x1", "key txb_Price Back", "tap Add");
            // Step 2 is "tap txb_Amount": leaving the name box blank fills in the default name.
            Assert.Contains($"txb_ItemName: [{Resources.NewItemName}]", Phone.Step(output, 2));
            Assert.Contains("txb_Amount: [12.3] (focused)", Phone.Step(output, 3));
            Assert.Contains("txb_Amount: [12.] (focused)", Phone.Step(output, 4));
            Assert.Contains("txb_Price: [1] (focused)", Phone.Step(output, 5));
            // The emptied price box leaves the price as it was.
            Assert.Contains($" 4. {Resources.NewItemName}  (12x0)  0.00\ntotal\n9.95", Phone.LastStep(output));
        }

        [Fact]
        public void EditItem_SaveKeepsTheChange()
        {
            // "tap Add" saves the edited name. Amount, price and comment stay as they were.
            var output = Phone.Run("select FirstListBox 1", "tap edit", "type txb_ItemName Oat milk", "tap Add");
            Assert.Contains(">1. Oat milk  (5x1.39)  6.95  Meggle", Phone.LastStep(output));
        }

        [Fact]
        public void Back_RestoresAnEditedItemAndARenamedListAndDiscardsANewList()
        {
            // Steps 1 to 7 change every field of Milk and then go back. Steps 9 to 11 save the
            // rename to Weekly. Steps 12 to 14 rename to Other and go back. Steps 15 to 17 add
            // Party and go back.
            var output = Phone.Run("select FirstListBox 1", "tap edit", "type txb_ItemName Tea", "type txb_Amount 7",
                "type txb_Price 2", "type txb_Comment hot", "back",
                "tap lists", "tap edit", "type ListName Weekly", "tap Save", "tap edit", "type ListName Other", "back",
                "tap add", "type ListName Party", "back");
            Assert.Contains("txb_Price: [2.00]\ncomment\ntxb_Comment: [hot] (focused)", Phone.Step(output, 6));
            // After back the item shows its old values, even though step 6 showed every field
            // changed.
            Assert.Contains(">1. Milk  (5x1.39)  6.95  Meggle", Phone.Step(output, 7));
            // Going back from the Other rename restores Weekly. Going back from the new Party list
            // removes it, so the lists are the same afterwards.
            Assert.Contains("ListsList:\n>1. Weekly\n 2. Hardware\napp bar", Phone.Step(output, 14));
            Assert.Contains("ListsList:\n>1. Weekly\n 2. Hardware\napp bar", Phone.LastStep(output));
        }

        [Fact]
        public void PickList_MakesItTheMainPagesList()
        {
            // Tapping list 2 returns to MainPage, which now shows Hardware's items.
            var screen = Phone.LastStep(Phone.Run("tap lists", "tap ListsList 2"));
            Assert.Contains("MainPage\nHardware\n[to buy] | in cart\nFirstListBox:\n 1. Nails  (100x0.02)  50 mm", screen);
        }

        [Fact]
        public void AddList_SaveKeepsItAsTheCurrentList()
        {
            // The saved new list goes at the end, and the ">" marks it as current.
            var screen = Phone.LastStep(Phone.Run("tap lists", "tap add", "type ListName Party", "tap Save"));
            Assert.Contains("ListsList:\n 1. Groceries\n 2. Hardware\n>3. Party\n", screen);
        }

        [Fact]
        public void DeleteList_AfterConfirmTheEarliestListBecomesCurrent()
        {
            // Step 2 holds both the confirmation dialog and the lists page after the delete.
            // Groceries is gone and Hardware is current.
            var output = Phone.Run("tap lists", "tap delete", "Confirm", "back");
            Assert.Contains($"[{Resources.ConfirmDeletion}] {Resources.DeleteListQuestion}\n  1. {Resources.ButtonConfirm}\n  2. {Resources.ButtonDoNotConfirm}", Phone.Step(output, 2));
            Assert.Contains("ListsList:\n>1. Hardware\napp bar", Phone.Step(output, 2));
            Assert.Contains("MainPage\nHardware\n", Phone.LastStep(output));
        }

        [Fact]
        public void DeleteList_CancelKeepsItAndTheLastListCantBeDeleted()
        {
            // Cancel keeps both lists, and "1" confirms by number. On the third delete only one
            // list is left, so step 4 shows no question and the delete button is disabled.
            var output = Phone.Run("tap lists", "tap delete", "Cancel", "tap delete", "1", "tap delete", "back", "tap lists");
            Assert.Contains("ListsList:\n>1. Groceries\n 2. Hardware\n", Phone.Step(output, 2));
            Assert.DoesNotContain(Resources.DeleteListQuestion, Phone.Step(output, 4));
            Assert.Contains("ListsList:\n>1. Hardware\napp bar: add | edit | delete (disabled) | email", Phone.LastStep(output));
        }

        [Fact]
        public void LoadSampleData_ReplacesTheListsAfterConfirming()
        {
            // After renaming Groceries to Mine, confirming the sample data brings back Groceries
            // and Hardware, and Groceries becomes current on the main page.
            var output = Phone.Run("tap lists", "tap edit", "type ListName Mine", "tap Save", "tap load sample data", "Confirm", "back");
            Assert.Contains("ListsList:\n>1. Groceries\n 2. Hardware\n", Phone.Step(output, 5));
            Assert.Contains("MainPage\nGroceries\n", Phone.LastStep(output));
        }

        [Fact]
        public void EmailFromLists_SendsBothSections()
        {
            // Email from the lists page covers both sections of the current list: Milk from to-buy
            // and Flour from the cart.
            var mail = Phone.LastStep(Phone.Run("tap lists", "tap email"));
            Assert.Contains($"{Resources.Mail_ShoppingListItemsOnList}:", mail);
            Assert.Contains($"-  5.00  x  Milk", mail);
            Assert.Contains($"{Resources.Mail_ShoppingListItemsNotOnList}:", mail);
            Assert.Contains($"-  2.00  x  Flour", mail);
        }
    }
}
