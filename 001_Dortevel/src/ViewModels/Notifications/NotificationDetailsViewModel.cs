/*
 * Loads one notification's detail when the view model is created and exposes its picture, title
 * and text as bindable properties. The constructor starts LoadDataAsync without awaiting it, so
 * the properties stay null until the SessionManager call returns, then raise change notifications
 * as each is set.
 */
using System;
using System.Threading.Tasks;
using Dortevel.Services;
using Dortevel.ViewModels.Base;

namespace Dortevel.ViewModels.Notifications
{
    /// <summary>
    /// One notification for NotificationDetailsPage, read from /api/NotificacionDetalle/{id}: its
    /// picture, title and long text.
    /// </summary>
    public class NotificationDetailsViewModel : BaseViewModel
    {
        private readonly string _id;
        private string _image;
        private string _titlePN;
        private string _message;

        public NotificationDetailsViewModel(string id)
        {
            _id = id;
            LoadDataAsync();
        }

        public string Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        public string TitlePN
        {
            get => _titlePN;
            set => SetProperty(ref _titlePN, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        private async Task LoadDataAsync()
        {
            try
            {
                // The tuple carries a success flag, the detail and an error text; the error is not
                // read, and a failed or empty result leaves all three properties untouched.
                var (isSuccess, detail, error) = await SessionManager.Instance.GetNotificationDetail(_id);
                if (isSuccess && detail != null)
                {
                    Image = detail.Imagen;
                    TitlePN = detail.Titulo;
                    // The long description is used when it has text; when it is null, empty or
                    // only whitespace, the short Mensaje is shown instead.
                    Message = string.IsNullOrWhiteSpace(detail.DescripcionLarga) ? detail.Mensaje : detail.DescripcionLarga;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the load with only a console line, so the page keeps whatever
                // was already set.
                Console.WriteLine(ex);
            }
        }
    }
}
