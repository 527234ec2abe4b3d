// Stand-in for the NuGet package UXDivers.Artina.Shared (not served here): only the members the app uses.
using System.Reflection;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>Picks TrueDataTemplate or FalseDataTemplate from a bool property (MemberName) of the item.</summary>
    public class BoolMemberTemplateSelector : DataTemplateSelector
    {
        public string MemberName { get; set; }
        public DataTemplate TrueDataTemplate { get; set; }
        public DataTemplate FalseDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var property = item?.GetType().GetRuntimeProperty(MemberName ?? string.Empty);
            var value = property?.GetValue(item) as bool?;
            return value == true ? TrueDataTemplate : FalseDataTemplate;
        }
    }
}
