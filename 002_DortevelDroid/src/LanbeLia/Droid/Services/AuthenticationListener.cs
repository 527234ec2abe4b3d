/*
 * Adapts Firebase's Java task-completion callback to the app's FirebaseLoginResponse callback. A
 * fresh listener is created for each auth call, carrying the caller's action and the kind of
 * authentication. When the task finishes, OnComplete reads the signed-in user from
 * FirebaseAuth.Instance rather than from the task result, and passes a user, success or error
 * response to the action.
 */
using Android.Gms.Tasks;

using Firebase.Auth;

using LanbeLia.Models;

using System;

namespace LanbeLia.Droid.Services
{
    /// <summary>
    /// Derives from Java.Lang.Object so the instance can be handed to the Java side as an
    /// IOnCompleteListener.
    /// </summary>
    public class AuthenticationListener : Java.Lang.Object, IOnCompleteListener
    {
        private Action<FirebaseLoginResponse> _onCompleted;

        /// <summary>
        /// The type is consulted only to single out EmailLink; every other value goes through the
        /// same path.
        /// </summary>
        private AuthenticationTypes _type;

        public AuthenticationListener(Action<FirebaseLoginResponse> OnCompleted, AuthenticationTypes type)
        {
            _onCompleted = OnCompleted;
            _type = type;
        }

        /// <summary>
        /// A successful task with a signed-in user yields a user response without tokens; success
        /// without a user yields SuccessResponse; a failure yields ErrorResponse with the exception
        /// message or "unknown error".
        /// </summary>
        public void OnComplete(Task task)
        {
            // For EmailLink an empty response is returned only when the task succeeded and no user is signed in.
            if (_type != AuthenticationTypes.EmailLink || !task.IsSuccessful || FirebaseAuth.Instance.CurrentUser != null)
            {
                if (task.IsSuccessful)
                {
                    // Reads the global current user at completion time, so the response reflects
                    // whoever is signed in then.
                    Firebase.Auth.FirebaseUser currentUser = FirebaseAuth.Instance.CurrentUser;

                    if (currentUser != null)
                    {
                        _onCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new LanbeLia.Models.FirebaseUser
                        {
                            UserType = FirebaseUserType.Firebase,
                            ProviderId = currentUser.ProviderId,
                            Id = currentUser.Uid,
                            Email = currentUser.Email,
                            DisplayName = currentUser.DisplayName,
                            PhoneNumber = currentUser.PhoneNumber,
                            PhotoUrl = currentUser?.PhotoUrl?.ToString()
                        }));
                    }
                    else
                        _onCompleted?.Invoke(FirebaseLoginResponse.SuccessResponse());
                }
                else
                {
                    if (task.Exception != null)
                        _onCompleted?.Invoke(FirebaseLoginResponse.ErrorResponse(task.Exception.Message));
                    else
                        _onCompleted?.Invoke(FirebaseLoginResponse.ErrorResponse("unknown error"));
                }
            }
            else
                _onCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(""));
        }
    }
}
