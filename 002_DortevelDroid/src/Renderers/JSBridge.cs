/*
 * Receives string messages from JavaScript in an Android WebView through the exported invokeAction
 * method and routes them to the Forms element of the renderer it was built with. The renderer is
 * held only weakly, so once it has been collected TryGetTarget fails and the call does nothing.
 * Three fixed strings map to dedicated element methods.
 */
using Android.Webkit;
using Dortevel.Controls;
using Dortevel.Droid.Renderers;
using System;
using Xamarin.Forms.Platform.Android;

namespace Dortevel.Droid.Renderers
{
    public class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<CustomGameWebViewRenderer> reference;

        public JSBridge(CustomGameWebViewRenderer hybridRenderer, CustomGameWebView customGameWebView)
        {
            reference = new WeakReference<CustomGameWebViewRenderer>(hybridRenderer);
        }

        [JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            if (reference != null && reference.TryGetTarget(out CustomGameWebViewRenderer hybridRenderer))
            {
                var hybridWebView = hybridRenderer.Element as CustomGameWebView;
                if (data == "scores")
                {
                    hybridWebView.InvokeScoresAction();
                }
                else if (data == "showscore")
                {
                    hybridWebView.ShowScore();
                }
                else if (data == "tapokbtn")
                {
                    hybridWebView.TapOkBtn();
                }
                else
                {
                    // Any other value, including an unrecognised command, is passed unchanged to
                    // the element's own InvokeAction.
                    hybridWebView.InvokeAction(data);
                }
            }
        }
    }
}
