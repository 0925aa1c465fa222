// Stand-in for the CrissCross WPF WebView2 wrapper: a control that shows an inner WebView2 and forwards Source to it.
using System;
using System.Windows.Controls;

namespace CrissCross.WPF
{
    public class WebView2Wpf : ContentControl
    {
        // The host reads this field by name through reflection.
        private readonly Microsoft.Web.WebView2.Wpf.WebView2 _WebBrowser = new Microsoft.Web.WebView2.Wpf.WebView2();

        public WebView2Wpf()
        {
            Content = _WebBrowser;
        }

        public Uri Source
        {
            get => _WebBrowser.Source;
            set => _WebBrowser.Source = value;
        }
    }
}
