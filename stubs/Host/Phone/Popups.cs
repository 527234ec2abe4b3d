// Plain stand-in for the phone's popup layer: reads the Rg.Plugins.Popup stand-in's stack
// (by reflection, so the Host also runs apps without popups).
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Dortevel.Host
{
    static class Popups
    {
        static object Navigation()
        {
            var type = Type.GetType("Rg.Plugins.Popup.Services.PopupNavigation, Rg.Plugins.Popup");
            return type?.GetProperty("Instance")?.GetValue(null);
        }

        public static Page Top()
        {
            var nav = Navigation();
            var stack = nav?.GetType().GetProperty("PopupStack")?.GetValue(nav) as IEnumerable;
            return stack?.Cast<Page>().LastOrDefault();
        }

        /// <summary>Removes every popup (the stand-in's stack is static, so it outlives the app).</summary>
        public static void Clear()
        {
            while (Top() != null) Pop();
        }

        public static void Pop()
        {
            var nav = Navigation();
            var pop = nav?.GetType().GetMethods().FirstOrDefault(m => m.Name == "PopAsync");
            pop?.Invoke(nav, pop.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : (object)true).ToArray());
        }
    }
}
