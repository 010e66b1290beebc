// Stands in for the phone: Mono.Android, Xamarin.Forms' Android platform, and a console for a screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    public static class Phone
    {
        public static void Main()
        {
            var activity = (FormsAppCompatActivity)Activator.CreateInstance(typeof(Phone).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            activity.Create();
            var page = (ContentPage)((NavigationPage)activity.Application.MainPage).CurrentPage;
            for (string line = ""; line != null; line = Console.ReadLine())
            {
                if (line == "back")
                {
                    page.SendBackButtonPressed();
                }
                else if (line == "offline" || line == "online")
                {
                    Connectivity.SetNetworkAccess(line == "online" ? NetworkAccess.Internet : NetworkAccess.None);
                }
                else if (Uri.IsWellFormedUriString(line, UriKind.Absolute))
                {
                    Visible(page.Content).OfType<WebView>().FirstOrDefault()?.FollowLink(line);
                }
                Visible(page.Content).OfType<Button>().FirstOrDefault(b => b.Text == line)?.SendClicked();
                Console.WriteLine("----\n" + string.Join("\n", Visible(page.Content).Select(view => view is Label label ? label.Text
                    : view is Button button ? "[" + button.Text + "]"
                    : "web: " + (((WebView)view).Shown.StartsWith("<") ? "(the HTML page)" : ((WebView)view).Shown))));
            }
        }

        private static IEnumerable<View> Visible(View view)
        {
            return !view.IsVisible ? new View[0] : (view as StackLayout)?.Children.SelectMany(Visible) ?? new[] { view };
        }
    }

    public class Activity
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);
    }

    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Does nothing in this stub, unlike Xamarin.Forms, where Init sets up Forms for the
        /// activity before any page is used.
        /// </summary>
        public static void Init(Android.App.Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        internal Application Application { get; private set; }
        /// <summary>
        /// This stub only stores the application, while Xamarin.Forms also builds the platform
        /// renderers and shows its MainPage.
        /// </summary>
        protected void LoadApplication(Application application) => Application = application;
    }
}
