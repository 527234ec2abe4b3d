// Stands in for the device APIs of the Xamarin.Essentials package, whose netstandard build throws
// NotImplementedInReferenceAssemblyException. The phone's mail app is not here: the
// composed mail is reported through DeviceStore.Log.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            DeviceStore.Log($"mail composed to {string.Join(", ", to ?? new string[0])}: {subject} | {body}");
            return Task.CompletedTask;
        }
    }
}
