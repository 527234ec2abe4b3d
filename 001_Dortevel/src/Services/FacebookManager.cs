/*
 * Lazily resolves and caches the IFacebookManager implementation from DependencyService; a null
 * lookup is retried on later access.
 */
using Xamarin.Forms;
namespace Dortevel.Services
{
	public static class FacebookManager
	{
		static IFacebookManager _instance;
		public static IFacebookManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = DependencyService.Get<IFacebookManager>();
				}
				return _instance;
			}
		}
	}
}
