// Stands in for Xamarin.Forms (views, web view renderer, XAML loader) and Xamarin.Essentials (network).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    public enum LayoutOptions { Start, Center, EndAndExpand }
    public enum NamedSize { Large }

    public class Application
    {
        public Page MainPage { get; set; }
    }

    public class Page
    {
        internal bool HasNavigationBar = true;
        public NavigationPage Navigation { get; internal set; }
        protected virtual bool OnBackButtonPressed() => false;
        public bool SendBackButtonPressed() => OnBackButtonPressed();
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class NavigationPage : Page
    {
        public NavigationPage(Page root)
        {
            CurrentPage = root;
            root.Navigation = this;
        }

        /// <summary>
        /// Fixed to the root page in this stub, while in Xamarin.Forms it changes as pages are
        /// pushed and popped.
        /// </summary>
        public Page CurrentPage { get; }
        public static void SetHasNavigationBar(Page page, bool value) => page.HasNavigationBar = value;
        public static bool GetHasNavigationBar(Page page) => page.HasNavigationBar;

        /// <summary>
        /// Pops nothing here and completes with null, unlike Xamarin.Forms, which removes the top
        /// page and returns it.
        /// </summary>
        public Task<Page> PopAsync() => Task.FromResult<Page>(null);
    }

    public class View
    {
        public bool IsVisible { get; set; } = true;
        public double WidthRequest { get; set; }
        public double HeightRequest { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
    }

    public class StackLayout : View
    {
        public StackOrientation Orientation { get; set; }
        public IList<View> Children { get; } = new List<View>();
    }

    public class Label : View
    {
        public string Text { get; set; }
        public NamedSize FontSize { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
    }

    public class WebNavigatingEventArgs : EventArgs
    {
        public string Url { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : EventArgs
    {
    }

    public class WebView : View
    {
        private readonly List<string> _history = new List<string>();
        private int _index = -1;

        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;

        // The URL loaded, or the HTML given.
        public string Shown { get; private set; }

        /// <summary>
        /// This stub's Source has no getter, unlike Xamarin.Forms, where the source can be read
        /// back.
        /// </summary>
        public WebViewSource Source
        {
            set
            {
                if (value is HtmlWebViewSource html)
                {
                    Shown = html.Html;
                }
                else
                {
                    FollowLink(((UrlWebViewSource)value).Url);
                }
            }
        }

        public bool CanGoBack => _index > 0;
        public bool CanGoForward => _index < _history.Count - 1;
        public void GoBack() => Load(_history[_index - 1], -1);
        public void GoForward() => Load(_history[_index + 1], 1);
        public void FollowLink(string url) => Load(url, 0);

        private void Load(string url, int step)
        {
            var args = new WebNavigatingEventArgs { Url = url };
            Navigating?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            _index += step;
            if (step == 0 && (_index < 0 || _history[_index] != url))
            {
                _history.RemoveRange(++_index, _history.Count - _index);
                _history.Add(url);
            }
            Shown = url;
            Navigated?.Invoke(this, new WebNavigatedEventArgs());
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Compile }

    public class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Unlike the Xamarin.Forms loader, this one skips attribute values that start with a
        /// brace, so markup extensions and bindings are never applied.
        /// </summary>
        public static void LoadFromXaml(this Page view, Type callingType)
        {
            Build(view, XDocument.Load(callingType.Assembly.GetManifestResourceStream(callingType.FullName + ".xaml")).Root, view);
        }

        private static void Build(object page, XElement element, object target)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && !a.Value.StartsWith("{")))
            {
                string name = attribute.Name.LocalName;
                if (name == "Name")
                {
                    page.GetType().GetField(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, target);
                }
                else if (target.GetType().GetEvent(name) is EventInfo handled)
                {
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, page, attribute.Value));
                }
                else if (target.GetType().GetProperty(name) is PropertyInfo property)
                {
                    property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                {
                    Build(page, child, target);
                    continue;
                }
                var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Xamarin.Forms." + child.Name.LocalName));
                Build(page, child, view);
                if (target is StackLayout layout)
                {
                    layout.Children.Add(view);
                }
                else
                {
                    ((ContentPage)target).Content = view;
                }
            }
        }
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public static class Connectivity
    {
        /// <summary>
        /// Read once from the host's network interfaces and then changed only by SetNetworkAccess,
        /// a method Xamarin.Essentials does not have; there the value follows the device's network.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } =
            NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs());
        }
    }
}
