/*
 * Checks text that the app writes to the console: the mail layout of a list and the
 * numbered-button message boxes. Console_ points the process-wide Console.In at a given string and
 * Console.Out at a buffer, runs one call, then puts both streams back. Each test goes through
 * Console_ for every call it checks. Because the console is shared by the whole process, the xUnit
 * "Console" collection makes these tests run one at a time.
 */
using System;
using System.IO;
using System.Windows;
using Xunit;

namespace ShoppingList.Tests
{
    /// <summary>The mail's layout and the Guide's message boxes, in this process: they share the console, so they run one at a time.</summary>
    [Collection("Console")]
    public class ConsoleTests
    {
        /// <summary>
        /// Returns everything the action wrote while stdin read from input. The old streams are
        /// restored in finally, so a throwing action still leaves the real console in place for
        /// later tests.
        /// </summary>
        private static string Console_(string input, Action action)
        {
            // Both streams are saved before either is replaced, so the restore puts back exactly
            // what was there before.
            var (oldIn, oldOut) = (Console.In, Console.Out);
            var writer = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }

            // The writer still holds its text after Console.Out is switched back, so it is read
            // only after the restore.
            return writer.ToString();
        }

        /// <summary>
        /// An empty input string means any console read during SendViaEmail gets end of input at
        /// once.
        /// </summary>
        private static string Mail(ListViewModel list, ListViewModel.MailContent content) =>
            Console_("", () => list.SendViaEmail(null, content));

        [Fact]
        public void Mail_LinesUpColumnsAndTotalsAndKeepsThePaddingThatALongNameWidened()
        {
            // Worked totals: Milk is 5 × 1.39 = 6.95 and Eggs is 10 × 0.19 = 1.90. The name column
            // is padded to 30 and each section total is right-aligned in 50 columns.
            var list = new ListViewModel("Weekly");
            list.ItemsOnList.Add(new ItemViewModel { ItemName = "Milk", Amount = 5, Price = 1.39M });
            list.ItemsInCart.Add(new ItemViewModel { ItemName = "Eggs", Amount = 10, Price = 0.19M });

            var mail = Mail(list, ListViewModel.MailContent.All);
            Assert.Contains($"{Resources.Mail_ShoppingListItemsOnList}:\n  Amount    {"Item Name",-30}  Price  Total\n"
                + $"-  5.00  x  {"Milk",-30}   1.39   6.95\nTotal:{"6.95",50}\n\n"
                + $"{Resources.Mail_ShoppingListItemsNotOnList}:\n  Amount    {"Item Name",-30}  Price  Total\n"
                + $"- 10.00  x  {"Eggs",-30}   0.19   1.90\nTotal:{"1.90",50}\n", mail);

            // A 31-character name is longer than the 30-column name field. The expected mail then
            // has a 36-wide name column and a 56-wide total, and the cart total is 1.90 + 1.00 =
            // 2.90.
            var longName = new string('x', 31);
            list.ItemsInCart.Add(new ItemViewModel { ItemName = longName, Amount = 1, Price = 1 });
            Assert.Contains($"-  1.00  x  {longName,-36}   1.00   1.00\nTotal:{"2.90",56}", Mail(list, ListViewModel.MailContent.Cart));

            // Even with the long item gone, the List mail keeps the 36 and 56 widths. The cart
            // section is left out, so Eggs must not appear.
            list.ItemsInCart.RemoveAt(1);
            mail = Mail(list, ListViewModel.MailContent.List);
            Assert.Contains($"-  5.00  x  {"Milk",-36}   1.39   6.95\nTotal:{"6.95",56}", mail);
            Assert.DoesNotContain("Eggs", mail);
        }

        [Fact]
        public void Show_AnswersOkForTheFirstButtonCancelForTheSecondAndNoneWhenDismissed()
        {
            // Runs Common.Show with the given console input and second button label, and returns
            // its int result.
            Func<string, string, int> show = (input, button2) =>
            {
                var result = 0;
                Console_(input, () => result = Common.Show("text", "caption", "Yes", button2));
                return result;
            };
            // A button number ("1") or a button's text ("No") picks that button, giving OK for the
            // first and Cancel for the second. "back" and empty input both give None.
            Assert.Equal((int)MessageBoxResult.OK, show("1", "No"));
            Assert.Equal((int)MessageBoxResult.Cancel, show("No", "No"));
            Assert.Equal((int)MessageBoxResult.None, show("back", "No"));
            Assert.Equal((int)MessageBoxResult.None, show("", "No"));

            var oneButton = 0;
            // With a null second button only one numbered choice is printed. The out-of-range "2"
            // is skipped without printing the prompt again, and the next line "1" answers OK.
            Assert.Equal("[caption] text\n  1. Yes\npick a button by its number or text, or back\n",
                Console_("2\n1", () => oneButton = Common.Show("text", "caption", "Yes", null)));
            Assert.Equal((int)MessageBoxResult.OK, oneButton);
        }

        [Fact]
        public void ConfirmDialog_IsTrueOnlyForConfirm()
        {
            Func<string, bool> confirm = input =>
            {
                var result = false;
                Console_(input, () => result = Common.ConfirmDialog("title", "question"));
                return result;
            };
            // Only the exact ButtonConfirm text gives true. The second button's number and "back"
            // both give false.
            Assert.True(confirm(Resources.ButtonConfirm));
            Assert.False(confirm("2"));
            Assert.False(confirm("back"));
        }
    }
}
