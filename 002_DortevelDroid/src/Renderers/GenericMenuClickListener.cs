/*
 * Runs a Forms ToolbarItem's action when its Android menu item is tapped. It looks up the item's
 * public Command through reflection and executes it if one is set, and otherwise invokes the
 * item's non-public OnClicked method.
 */
using System;
using System.Reflection;
using Android.Views;
using Dortevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ToolbarItem = Xamarin.Forms.ToolbarItem;

namespace Dortevel.Droid.Renderers
{
    public class GenericMenuClickListener : Java.Lang.Object, Android.Views.IMenuItemOnMenuItemClickListener
    {
        readonly ToolbarItem item;

        public GenericMenuClickListener(ToolbarItem itemClick)
        {
            item = itemClick;
        }

        public bool OnMenuItemClick(Android.Views.IMenuItem i)
        {
            try
            {
                PropertyInfo commandInfo = item.GetType().GetProperty("Command",
                                      BindingFlags.Public | BindingFlags.Instance);

                System.Windows.Input.ICommand command = commandInfo?.GetValue(item) as System.Windows.Input.ICommand;
                MethodInfo method = item.GetType().GetMethod("OnClicked",
                    BindingFlags.NonPublic |
                    BindingFlags.Instance);

                if (command != null)
                {
                    // CanExecute is checked with the same CommandParameter given to Execute; a
                    // command that refuses does nothing, and OnClicked is not tried.
                    if (command.CanExecute(item.CommandParameter))
                        command.Execute(item.CommandParameter);
                }
                else if (method != null)
                    method.Invoke(item, null);
            }
            catch (Exception e)
            {
                // Reflection or command failures are only written to the console.
                System.Console.WriteLine(e);
            }

            // Returning true tells Android the click was consumed, even when nothing ran.
            return true;
        }
    }
}
