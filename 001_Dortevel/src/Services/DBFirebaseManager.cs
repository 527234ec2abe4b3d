/*
 * Lazily resolves the IDBFirebaseManager implementation through DependencyService and caches it; a
 * null result is looked up again on the next access.
 */
using Xamarin.Forms;
namespace Dortevel.Services
{
	public static class DBFirebaseManager
	{
		static IDBFirebaseManager _instance;
		public static IDBFirebaseManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = DependencyService.Get<IDBFirebaseManager>();
				}
				return _instance;
			}
		}
	}
}
