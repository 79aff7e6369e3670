/*
 * Unit tests that call the view models and the price converter directly, with no process or
 * console. They cover moving items between a list's to-buy and cart collections, the two sums, how
 * MainViewModel keeps its current list, the item comparisons, and the converter's rounding and
 * parsing.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Xunit;

namespace ShoppingList.Tests
{
    public class ModelRulesTests
    {
        private static ItemViewModel Item(string name, decimal amount, decimal price) =>
            new ItemViewModel { ItemName = name, Amount = amount, Price = price };

        [Fact]
        public void TransferItem_MovesBothWaysAndLeavesAStrayItemWhereItIs()
        {
            // The date is set to a known past value so the test can see whether TransferItem moves
            // it forward.
            var list = new ListViewModel("l") { Date = new DateTime(2000, 1, 1) };
            var milk = Item("Milk", 2, 1.5M);
            list.ItemsOnList.Add(milk);
            var raised = 0;
            // Counts CartSum and ListSum change events. Three transfers each raise both, giving 6,
            // and that includes the item that is in neither collection.
            list.PropertyChanged += (s, e) => raised += e.PropertyName == "CartSum" || e.PropertyName == "ListSum" ? 1 : 0;

            list.TransferItem(milk);
            Assert.Equal(new[] { milk }, list.ItemsInCart);
            Assert.Empty(list.ItemsOnList);
            list.TransferItem(milk);
            Assert.Equal(new[] { milk }, list.ItemsOnList);
            Assert.Empty(list.ItemsInCart);

            // The date is reset just before the stray transfer, so the final check shows that this
            // transfer alone updates Date.
            list.Date = new DateTime(2000, 1, 1);
            list.TransferItem(Item("Stray", 1, 1));
            Assert.Equal(new[] { milk }, list.ItemsOnList);
            Assert.Empty(list.ItemsInCart);
            Assert.Equal(6, raised);
            Assert.True(list.Date > new DateTime(2000, 1, 1));
        }

        [Fact]
        public void Sums_AddPriceTimesAmountAndAreZeroWithoutItems()
        {
            // A list with no items sums to 0, whether it was made with or without a name.
            Assert.Equal(0M, new ListViewModel().CartSum);
            Assert.Equal(0M, new ListViewModel().ListSum);
            var list = new ListViewModel("l");
            // ListSum is 3 × 2.5 + 2 × 0.25 = 7.5 + 0.5 = 8, and CartSum is 1 × 4 = 4.
            list.ItemsOnList.Add(Item("a", 3, 2.5M));
            list.ItemsOnList.Add(Item("b", 2, 0.25M));
            list.ItemsInCart.Add(Item("c", 1, 4M));
            Assert.Equal(8M, list.ListSum);
            Assert.Equal(4M, list.CartSum);
        }

        [Fact]
        public void CurrentList_IsCreatedWhenThereIsNoneIgnoresAListNotInListsAndOutlastsARemoval()
        {
            // Reading CurrentList when Lists is empty creates one list, named from the NewListName
            // format.
            var model = new MainViewModel();
            var created = model.CurrentList;
            Assert.Single(model.Lists);
            Assert.StartsWith(string.Format(Resources.NewListName, ""), created.Name);

            var second = new ListViewModel("second");
            model.Lists.Add(second);
            // Setting a list that is in Lists moves the index to it and marks only that list
            // Selected.
            model.CurrentList = second;
            Assert.Equal(1, model.CurrentListIndex);
            Assert.True(second.Selected);
            Assert.False(created.Selected);

            second.Selected = false;
            // A list that is not in Lists is ignored: the index stays at 1, and the current list
            // is marked Selected again.
            model.CurrentList = new ListViewModel("stranger");
            Assert.Equal(1, model.CurrentListIndex);
            Assert.True(second.Selected);

            // Once the current list is removed, CurrentList falls back to the list that is left.
            model.Lists.Remove(second);
            Assert.Same(created, model.CurrentList);
        }

        [Fact]
        public void Comparisons_OrderByNameLineTotalAndUnitPrice()
        {
            var milk = Item("Milk", 5, 1.39M);
            var eggs = Item("Eggs", 10, 0.19M);
            // A null name sorts before "Eggs". Price compares line totals, 1.90 against 6.95, and
            // unit price compares 1.39 against 0.19.
            Assert.True(ItemViewModel.NameComparison(eggs, milk) < 0);
            Assert.True(ItemViewModel.NameComparison(Item(null, 1, 1), eggs) < 0);
            Assert.True(ItemViewModel.PriceComparison(eggs, milk) < 0);
            Assert.True(ItemViewModel.UnitPriceComparison(milk, eggs) > 0);
        }

        [Fact]
        public void PriceConverter_RoundsToTwoPlacesAndReadsNumbersBack()
        {
            var converter = new PriceConverter();
            // 1.386 rounds to "1.39" and null gives "0.00". Text that is not a number converts
            // back to DependencyProperty.UnsetValue.
            Assert.Equal("1.39", converter.Convert(1.386M, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal("0.00", converter.Convert(null, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(2.5M, converter.ConvertBack("2.5", typeof(decimal), null, CultureInfo.InvariantCulture));
            Assert.Same(System.Windows.DependencyProperty.UnsetValue, converter.ConvertBack("abc", typeof(decimal), null, CultureInfo.InvariantCulture));
        }
    }
}
