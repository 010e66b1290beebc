/*
 * Shows one WebView limited to pages on two allowed domains and swaps in an offline message when
 * there is no internet. Each constructor wires the view's Navigating and Navigated events, sets a
 * starting source, subscribes to connectivity changes and then runs ConnectivityCheck once.
 * Navigating cancels requests whose host is outside the allowed domains and stores accepted URLs
 * in _lastURL, which ConnectivityCheck reloads when the network is available. The back and forward
 * controls and the hardware back key move through the WebView history before leaving the page. A
 * loading label is shown from Navigating until Navigated.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        private const string C_URL = "https://www.restaurant.example";
        private const string C_URLCheck = "restaurant.example";
        private const string C_URLCheck2 = "bluebirdapps.example";
        /// <summary>
        /// Most recent allowed URL; while empty, ConnectivityCheck loads C_URL instead.
        /// </summary>
        private string _lastURL = string.Empty;

        public MainPage()
        {
            InitializeComponent();

            webView.Navigating += WebBrowserNavigating;
            webView.Navigated += WebOnEndNavigating;
            webView.Source = new UrlWebViewSource
            {
                Url = C_URL
            };
            // Each connectivity change reruns the check, so the page switches between the site and
            // the offline state without user action.
            Connectivity.ConnectivityChanged += (sender, args) =>
            {
                ConnectivityCheck();
            };
            // The event fires only on changes, so the current state is checked once here; when
            // online this replaces the source set above with _lastURL or C_URL.
            ConnectivityCheck();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Builds the WebView in code rather than using the XAML one, then sets it as the page
        /// Content, stores it in the webView field used by every handler and adds it to mainStack.
        /// </summary>
        public void init_old()
        {
            InitializeComponent();
            WebView webView = new WebView();
            webView.Source = C_URL;
            Content = webView;
            this.webView = webView;

            webView.IsVisible = true;
            webView.Navigating += WebBrowserNavigating;
            webView.Navigated += WebOnEndNavigating;

            webView.WidthRequest = 1000;
            webView.HeightRequest = 1000;

            mainStack.Children.Add(webView);

            Connectivity.ConnectivityChanged += (sender, args) =>
            {
                ConnectivityCheck();
            };
            ConnectivityCheck();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void WebBrowserNavigating(object sender, WebNavigatingEventArgs e)
        {
            LoadingLabel.IsVisible = true;
            // Cancelling keeps the WebView on its current page, and the rejected URL is never
            // stored, so a later reconnect reloads the last allowed page.
            if (!IsAllowedUrl(e.Url))
            {
                e.Cancel = true;
                return;
            }
            _lastURL = e.Url;
        }

        private static bool IsAllowedUrl(string url)
        {
            // Relative, unparsable or host-less URLs are refused; for example "about:blank" parses
            // as absolute but has an empty host.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || string.IsNullOrEmpty(uri.Host))
            {
                return false;
            }
            // Lower-casing makes the match case-insensitive because both domain constants are
            // lower case.
            string host = uri.Host.ToLowerInvariant();
            return IsHostOf(host, C_URLCheck) || IsHostOf(host, C_URLCheck2);
        }

        private static bool IsHostOf(string host, string domain)
        {
            return host == domain || host.EndsWith("." + domain, StringComparison.Ordinal);
        }

        private void ShowNoInternetConnection()
        {
            // Inline page with a right-to-left block and a left-to-right block, each saying the
            // app needs an internet connection.
            HtmlWebViewSource internetMsgHtml = new HtmlWebViewSource
            {
                Html = @"<html>
                                    <body>
                                        <div dir=""rtl"">
                                            <font color=""red"">
                                               <h1>لا يوجد انترنت</h1>
                                               <p>هذا التطبيق يحتاج للانترنت ليعمل.</p>
                                            </font>
                                            <p>أهلاً بك في تطبيقات الطائر الأزرق.</p>
                                            <p>تفضل بزيارة موقعنا لمعرفة تطبيقاتنا وبرامجنا الأخرى:</p>
                                            <font color=""blue"">
                                                <p>https://www.bluebirdapps.example</p>
                                            </font>
                                            <br\>
                                            <br\>
                                            <br\>
                                         </div>
 
                                        <div dir=""ltr"">
                                            <font color=""red"">
                                                <h1>No internet Connection</h1>
                                                <p>This App Need internet connection to work.</p>
                                            </font>
                                            <p>Welcome to Bluebird Apps.</p>
                                            <br\>
                                            <p>You can visit our website to see our apps and software:</p>
                                            <font color=""blue"">
                                                <p>https://www.bluebirdapps.example</p>
                                            </font>
                                            <br\>
                                         </div>
                                   </body>
                              </html>"
            };
            webView.Source = internetMsgHtml;
        }

        /// <summary>
        /// The URL is stored in _lastURL as well, so the ConnectivityCheck below reloads it instead
        /// of falling back to C_URL.
        /// </summary>
        public MainPage(string URL = C_URLCheck)
        {
            InitializeComponent();

            webView.Navigating += WebBrowserNavigating;
            webView.Navigated += WebOnEndNavigating;

            webView.Source = _lastURL = URL;

            Connectivity.ConnectivityChanged += (sender, args) =>
            {
                ConnectivityCheck();
            };
            ConnectivityCheck();
        }

        private void ConnectivityCheck()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Empty only until a first allowed navigation or a constructor stores a URL.
                if (_lastURL == string.Empty)
                {
                    _lastURL = C_URL;
                }
                // When online, the WebView source is reset to _lastURL on every check.
                webView.Source = _lastURL;

                NavControls.IsVisible = true;
                webView.IsVisible = true;
                lblConnectivity.IsVisible = false;
            }
            else
            {
                // Offline: loads the message page, hides the navigation controls and the WebView,
                // and shows the connectivity label.
                ShowNoInternetConnection();
                NavControls.IsVisible = false;
                webView.IsVisible = false;
                lblConnectivity.IsVisible = true;
            }
        }

        /// <summary>
        /// Both branches return true, telling the platform the press is handled; web history is
        /// used first, and only when it is exhausted is the page popped without awaiting.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
                return true;
            }
            else
            {
                Navigation.PopAsync();
                return true;
            }
        }

        /// <summary>
        /// Same order as the hardware back key: web history first, then leaving the page.
        /// </summary>
        private void BackButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        private void ForwardButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }

        void WebOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            LoadingLabel.IsVisible = false;
        }

        /// <summary>
        /// Always returns to the start URL, whatever _lastURL holds; Navigating then records it as
        /// the new _lastURL.
        /// </summary>
        private void openLinkAgain(object sender, EventArgs e)
        {
            webView.Source = new UrlWebViewSource
            {
                Url = C_URL
            };
        }
    }
}
