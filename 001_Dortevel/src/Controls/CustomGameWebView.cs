/*
 * A Xamarin.Forms WebView that carries two-way bindable IsLoading, IsLocalSource and Uri values
 * and holds five callbacks supplied by the host. Each Register method stores one callback, and a
 * later call replaces the earlier one. The matching InvokeAction, InvokeScoresAction, TapGame,
 * ShowScore or TapOkBtn method runs that callback, and does nothing if none is stored. Cleanup
 * releases all five references at once.
 */
using System;
using Xamarin.Forms;

namespace Dortevel.Controls {
    public class CustomGameWebView : WebView {
        private Action<string> action;
        private Action actionScores;
        private Action actionTapJump;
        private Action actionShowScore;
        private Action actionTapOkBtn;

        public CustomGameWebView() {
        }

        /// <summary>
        /// Two-way binding lets a view model push this flag in and also read back changes set on
        /// the control; it starts as false.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof(bool), typeof(CustomGameWebView), false, BindingMode.TwoWay, null);
        public bool IsLoading {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly BindableProperty IsLocalSourceProperty = BindableProperty.Create("IsLocalSource", typeof(bool), typeof(CustomGameWebView), false, BindingMode.TwoWay, null);
        public bool IsLocalSource {
            get { return (bool)GetValue(IsLocalSourceProperty); }
            set { SetValue(IsLocalSourceProperty, value); }
        }
        /// <summary>
        /// Stays null until a binding or caller assigns it.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(CustomGameWebView), null, BindingMode.TwoWay, null);
        public string Uri {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        /// <summary>
        /// Only one string callback is kept, so registering a second one drops the first.
        /// </summary>
        public void RegisterAction(Action<string> callback) {
            action = callback;
        }

        public void RegisterScoreAction(Action callback) {
            actionScores = callback;
        }

        public void RegisterTapGameAction(Action tapGame) {
            actionTapJump = tapGame;
        }

        public void RegisterShowScoreAction(Action showScore) {
            actionShowScore = showScore;
        }
        public void RegisterTapOkBtnAction(Action tapOkBtn) {
            actionTapOkBtn = tapOkBtn;
        }

        /// <summary>
        /// After this call, every invoke method is a no-op until callbacks are registered again.
        /// </summary>
        public void Cleanup() {
            action = null;
            actionScores = null;
            actionTapJump = null;
            actionShowScore = null;
            actionTapOkBtn = null;
        }

        public void InvokeAction(string data) {
            // A null payload is dropped, so the registered callback only ever receives non-null
            // strings.
            if (action == null || data == null) { return; }
            action?.Invoke(data);
        }

        public void InvokeScoresAction() {
            actionScores?.Invoke();
        }

        public void TapGame() {
            actionTapJump?.Invoke();
        }

        public void ShowScore() {
            actionShowScore?.Invoke();
        }

        public void TapOkBtn() {
            actionTapOkBtn?.Invoke();
        }
    }
}
