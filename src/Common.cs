using System.Threading;
using System.Windows;
using Microsoft.Xna.Framework.GamerServices;

namespace ShoppingList
{
    public class Common
    {
        /// <summary>
        /// Shows a modal message box through the Guide
        /// </summary>
        /// <param name="messageBoxText">the message text</param>
        /// <param name="caption">the message title</param>
        /// <param name="button1">needed if it's none just pass empty string</param>
        /// <param name="button2">could be null</param>
        /// <returns>the MessageBoxResult value of the pressed button, None if dismissed</returns>
        public static int Show(string messageBoxText, string caption, string button1, string button2)
        {
            // Stays null if the Guide gives no button index, which is then reported as None.
            int? returned = null;

            string[] buttons = button2 == null ? new[] { button1 } : new[] { button1, button2 };

            // Perform asynchronous call on the Xbox LIVE Guide.
            using (ManualResetEvent mre = new ManualResetEvent(false))
            {
                // Guide's message box is asynchronous; this waits on the event to make the call
                // modal. The calling thread is blocked until the callback sets the event.
                Guide.BeginShowMessageBox(
                    caption, messageBoxText, buttons, 0,
                    MessageBoxIcon.Warning,
                    result => { returned = Guide.EndShowMessageBox(result); mre.Set(); },
                    null
                    );
                mre.WaitOne();
            }
            // Button index 0 maps to OK, index 1 to Cancel, and anything else to None.
            return returned == null ? (int) MessageBoxResult.None : returned == 0 ? (int) MessageBoxResult.OK : returned == 1 ? (int)MessageBoxResult.Cancel : (int) MessageBoxResult.None;
        }


        public static bool ConfirmDialog(string title, string question)
        {
            int? returned = null;
            
            string[] buttons = new[] {Resources.ButtonConfirm, Resources.ButtonDoNotConfirm} ;

            // Perform asynchronous call on the Xbox LIVE Guide.
            using (ManualResetEvent mre = new ManualResetEvent(false))
            {
                Guide.BeginShowMessageBox(
                    title, question, buttons, 0,
                    MessageBoxIcon.Alert,
                    result => { returned = Guide.EndShowMessageBox(result); mre.Set(); },
                    null
                    );
                mre.WaitOne();
            }
            // Only the first button, Confirm, returns true; dismissing the box counts as not
            // confirmed.
            return returned == 0;
        }
    }
}
