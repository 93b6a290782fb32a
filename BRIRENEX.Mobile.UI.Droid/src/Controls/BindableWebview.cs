/*
 * WebView with a bindable Text property that loads an HTML string into the view and raises
 * HtmlContentChanged after each load.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Android.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Controls
{
    internal class BindableWebview : WebView
    {
        private string _text;

        public BindableWebview(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Text
        {
            get => _text;
            set
            {
                // Null or empty input is ignored, so the page and the stored text stay as they
                // were and no event is raised.
                if (string.IsNullOrEmpty(value))
                    return;

                _text = value;
                LoadData(_text, "text/html", "utf-8");
                UpdatedHtmlContent();
            }
        }

        public event EventHandler HtmlContentChanged;

        private void UpdatedHtmlContent()
        {
            var handler = HtmlContentChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
