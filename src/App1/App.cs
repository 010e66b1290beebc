/*
 * Shared app whose start page is MainPage inside a NavigationPage.
 */
using NewApp.Views;
using Xamarin.Forms;

namespace NewApp
{
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
