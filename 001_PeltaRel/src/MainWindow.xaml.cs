/*
 * Hosts a web page in a WebView2 and shows an on-screen keyboard that appears while a page input
 * has focus and types into it. The constructor reads command-line switches first, then starts the
 * asynchronous WebView2 setup, then wires every key button. Injected script posts FOCUSED and
 * BLURRED messages that show or hide currentKeyboard. Each key click runs a script function that
 * edits the focused input. currentKeyboard is shared state: it is picked from the language switch
 * and hidden again after every navigation.
 */
using CrissCross.WPF;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Markup;

namespace PeltaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region JS-code

        /// <summary>
        /// Runs on each new document. After DOMContentLoaded it reports focus and blur only for
        /// input elements that exist at that moment. addSymbolToActiveInput acts only while an
        /// input is focused: ENTER submits the enclosing form; BACK removes a non-empty selection
        /// that does not start at 0, or else the last character; any other text is appended.
        /// </summary>
        private const string JS =
@"window.addEventListener( 'DOMContentLoaded', ( event ) => 
{
    let targetInputs = document.getElementsByTagName( ""input"" );
    for( let input of targetInputs ) 
    {
        input.addEventListener( 'focus', function(){ window.chrome.webview.postMessage( ""FOCUSED"" ); } ); 
        input.addEventListener( 'blur', function(){ window.chrome.webview.postMessage( ""BLURRED"" ); } ); 
    }
});

function findAncestor (el, cls) {
    while ((el = el.parentElement) && !el.classList.contains(cls));
    return el;
}

function addSymbolToActiveInput( s )
{
    const active = document.activeElement;
    if( active.tagName.toLowerCase() !== ""input"" )
        return;

    if( s === ""ENTER"" )
    {
        active.closest(""form"").submit();
        return;
    }

    if( s === ""BACK"" )
    {
        if( active.selectionStart != null && active.selectionEnd != null )
        {
            if( active.selectionStart != active.selectionEnd && active.selectionStart != 0 )
            {
                active.value = active.value.substr(0, active.selectionStart) + active.value.substr(active.selectionEnd);
                return;
            }
        }
        active.value = active.value.slice( 0, -1 );
        return;
    }
    
    active.value += s;
}";

        #endregion

        #region Initial values

        private const float INITIAL_WIDTH = 1440f;
        /// <summary>
        /// Set to the -rect width divided by INITIAL_WIDTH, so a width of 720 gives 0.5; stays 2
        /// without -rect.
        /// </summary>
        public float Scale { get; set; } = 2f;


        #endregion


        private StackPanel currentKeyboard = null;
        /// <summary>
        /// Reads the non-public _WebBrowser field of webView by reflection on every access; all
        /// CoreWebView2 work goes through this object.
        /// </summary>
        public Microsoft.Web.WebView2.Wpf.WebView2 internalWebView => (Microsoft.Web.WebView2.Wpf.WebView2)webView.GetType().GetField("_WebBrowser", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(webView);

        public static object[] FindControls(FrameworkElement f, Type childType, int maxDepth)
        {
            return RecursiveFindControls(f, childType, 1, maxDepth);
        }
        private void AddSymbolToActiveInput( string target )
        {
            // Backslashes are doubled before quotes are escaped, so the text reaches the
            // JavaScript string literal unchanged; a null key becomes an empty string. The script
            // call is not awaited.
            string escaped = ( target ?? string.Empty ).Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" );
            internalWebView.CoreWebView2.ExecuteScriptAsync($"addSymbolToActiveInput(\"{escaped}\");");
        }
        /// <summary>
        /// Looks only through a content property named Content or Children. A UIElementCollection
        /// is scanned item by item, keeping items whose exact type name matches (subclasses do not
        /// match). Other content whose direct base type is named Panel is descended into. maxDepth
        /// 0 means unlimited. With FindControls(this, …, 6) the window is depth 1, and a call at
        /// depth 6 still checks its items but goes no deeper.
        /// </summary>
        public static object[] RecursiveFindControls(object o, Type childType, int depth, int maxDepth = 0)

        {

            List<object> list = new List<object>();

            var atts = o.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true);

            if (atts?.Length > 0)

            {

                string name = ((ContentPropertyAttribute)atts[0]).Name;

                if (string.Equals(name, "Content") || string.Equals(name, "Children"))

                {

                    object value = o.GetType().GetProperty(name).GetValue(o, null);

                    if (value is UIElementCollection)

                    {

                        foreach (var v in (UIElementCollection)value)

                        {

                            if (v.GetType().FullName == childType.FullName)

                                list.Add(v);

                            if (maxDepth == 0 || depth < maxDepth)
                                list.AddRange(RecursiveFindControls(v, childType, depth + 1, maxDepth));

                        }

                    }

                    else if (value != null && value.GetType().BaseType.Name == "Panel")
                    {

                        if (maxDepth == 0 || depth < maxDepth)
                            list.AddRange(RecursiveFindControls(value, childType, depth + 1, maxDepth));

                    }

                }

            }
            return list.ToArray();
        }

        public MainWindow()
        {
            InitializeComponent();

            // Must run before InitializeWebView, which uses targetUrl and creates the environment
            // after the cache variable is set. The async setup returns at its first await, and
            // then InitializeKeyboard runs.
            ProcessArguments();
            
            // Async
            InitializeWebView();

            // Sync
            InitializeKeyboard();
        }
        string targetUrl = "https://google.com";
        private void ProcessArguments()
        {
            // -rect 0,0,1440,960 -lang ru
            Dictionary<string, string> args = GetArguments();

            if (args.ContainsKey("-rect"))
            {
                // Values are split on commas and parsed as integers, which throws on anything
                // non-numeric; four values are then used as x, y, width, height.
                int[] rect = args["-rect"]
                    .Trim()
                    .Split(',')
                    .Select(v => int.Parse(v))
                    .ToArray();

                UpdateWindowParams(rect);
            }
            if (args.ContainsKey("-url"))
            {
                targetUrl = args["-url"];
            }
            currentKeyboard = keyboardRu;
            if (args.ContainsKey("-lang"))
            {
                string lang = args["-lang"];
                // Only "en" selects the English layout and label; any other value keeps Russian,
                // which is also the default without -lang.
                currentKeyboard = lang == "en" ? keyboardEn : keyboardRu;
                backLabel.Content = lang == "en" ? "BACK" : "НАЗАД";
            }
            if (args.ContainsKey("-cachePath"))
            {
                string cachePath = args["-cachePath"];
                Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", cachePath);
            }
            // Both layouts start hidden; the chosen one is shown only when a page input reports
            // focus.
            keyboardRu.Visibility = Visibility.Collapsed;
            keyboardEn.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Each argument starting with a dash becomes a key whose value is the next argument, so
        /// "-rect 0,0,1440,960 -lang ru" gives -rect = "0,0,1440,960" and -lang = "ru". A repeated
        /// switch makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> GetArguments()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string[] args = Environment.GetCommandLineArgs();

            List<int> argumentIndexes = new List<int>();
            for( int i = 0; i < args.Length; i++ )
            {
                if( args[i].StartsWith( "-" ) )
                {
                    argumentIndexes.Add( i );
                }
            }
            foreach( var i in argumentIndexes )
            {
                result.Add( args[i], args[i + 1] );
            }
            return result;
        }
        private async void InitializeWebView()
        {
            CoreWebView2EnvironmentOptions environmentOptions = new CoreWebView2EnvironmentOptions( "--disable-features=ElasticOverscroll,OverscrollHistoryNavigation,msExperimentalScrolling" );

            // Null folders let the environment use its defaults, including the
            // WEBVIEW2_USER_DATA_FOLDER variable set from -cachePath.
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync( null, null, environmentOptions );

            await internalWebView.EnsureCoreWebView2Async(env);

            // Registers the script and the message handler before Source is set below, so the
            // first page already has them.
            await InitEvents();
            
            var settings = internalWebView.CoreWebView2.Settings;

            settings.AreBrowserAcceleratorKeysEnabled = false;
            settings.AreDefaultContextMenusEnabled = false;
            settings.IsGeneralAutofillEnabled = false;
            settings.IsPasswordAutosaveEnabled = false;
            settings.IsPinchZoomEnabled = false;
            settings.IsReputationCheckingRequired = false;
            settings.IsStatusBarEnabled = false;
            settings.IsSwipeNavigationEnabled = false;
            settings.IsZoomControlEnabled = false;

            webView.Source = new Uri(targetUrl);
        }
        private void InitializeKeyboard()
        {
            foreach( KeyboardKeyButton keyboardKeyButton in FindControls( this, typeof(KeyboardKeyButton), 6 ) )
            {
                // Read once here, so later changes to Key or OverrideKey do not change what a
                // wired button sends.
                string targetKey = keyboardKeyButton.ActualKey;

                // Takes the first Button within two levels of the key control; First throws if
                // none is found.
                var button = FindControls( keyboardKeyButton, typeof(Button), 2 ).Cast<Button>().First();

                button.Click += ( sender, ev ) => 
                {
                    // SYMBOLS is handled inside the window and is never sent to the page.
                    if( targetKey == "SYMBOLS" )
                    {
                        ToggleSymbols();
                        return;
                    }

                    AddSymbolToActiveInput( targetKey );
                };
            }
            keyboardRu.Visibility = Visibility.Collapsed;
        }

        private void ToggleSymbols()
        {
            // Flips the number and symbol rows of both layouts on every press, so they stay in
            // step whichever layout is shown.
            ruNumbersRow.Visibility = ruNumbersRow.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            ruSymbolsRow.Visibility = ruSymbolsRow.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            enNumbersRow.Visibility = enNumbersRow.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            enSymbolsRow.Visibility = enSymbolsRow.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        private async Task InitEvents()
        {
            await internalWebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(JS);

            internalWebView.CoreWebView2.WebMessageReceived += webView_WebMessageReceived;
            internalWebView.NavigationCompleted += webView_NavigationCompleted;

            // Activation and deactivation of the window are written as text to standard output.
            Activated += MainWindow_Activated;
            Deactivated += MainWindow_Deactivated;
        }
        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            Console.Out.WriteLine( "BLURRED" );
        }
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            Console.Out.WriteLine( "FOCUSSED" );
        }

        private void UpdateWindowParams(int[] rect)
        {
            Scale = rect[2] / INITIAL_WIDTH;
            UpdateWindowRect( rect );
        }
        private void UpdateWindowRect(int[] rect)
        {
            Left = rect[0];
            Top = rect[1];
            Width = rect[2];
            Height = rect[3];
        }
        private void webView_WebMessageReceived( object sender, CoreWebView2WebMessageReceivedEventArgs ev )
        {
            string message = ev.TryGetWebMessageAsString();

            // Only the exact strings FOCUSED and BLURRED show or hide the current keyboard; any
            // other message is ignored.
            if ( message == "FOCUSED")
            {
                currentKeyboard.Visibility = Visibility.Visible;
                return;
            }
            if( message == "BLURRED" )
            {
                currentKeyboard.Visibility = Visibility.Collapsed;
                return;
            }
        }
        private void webView_NavigationCompleted( object sender, CoreWebView2NavigationCompletedEventArgs e )
        {
            // The exit button appears only when the page address is targetUrl, compared as addresses,
            // so the browser's normalised form (https://host reported as https://host/) still matches.
            exitButton.Visibility = new Uri( internalWebView.CoreWebView2.Source ) == new Uri( targetUrl ) ? Visibility.Visible : Visibility.Collapsed;
            // Hides the keyboard after each navigation, so a keyboard opened for the previous page
            // does not stay open.
            currentKeyboard.Visibility = Visibility.Collapsed;
        }
        private void Button_Click( object sender, RoutedEventArgs e )
        {
            Application.Current.Shutdown();
        }
    }
}
