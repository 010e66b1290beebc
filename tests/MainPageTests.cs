/*
 * Drives MainPage through App and the stub platform, checking which URL the web view shows and
 * which panels are visible. The constructor sets the network back to Internet before building a
 * fresh App, because Connectivity keeps its state between tests. It then takes the root
 * StackLayout's three children by position: navigation controls, connectivity panel and web view.
 * Each test fires events through FollowLink and the Send methods and then reads WebView.Shown.
 */
using System;
using System.IO;
using NewApp;
using NewApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

// Connectivity and Console are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainPageTests
{
    private const string Site = "https://www.restaurant.example";
    private const string Menu = Site + "/menu";
    private readonly MainPage _page;
    private readonly StackLayout _navControls;
    private readonly StackLayout _lblConnectivity;
    private readonly WebView _webView;

    public MainPageTests()
    {
        Connectivity.SetNetworkAccess(NetworkAccess.Internet);
        _page = (MainPage)((NavigationPage)new App().MainPage).CurrentPage;
        var views = ((StackLayout)_page.Content).Children;
        // A change in the order of the page's root children breaks every test, since they are
        // picked by index.
        _navControls = (StackLayout)views[0];
        _lblConnectivity = (StackLayout)views[1];
        _webView = (WebView)views[2];
    }

    [Fact]
    public void StartOpensTheSiteWithoutNavigationBar()
    {
        Assert.Equal(Site, _webView.Shown);
        Assert.True(_webView.IsVisible && _navControls.IsVisible);
        Assert.False(NavigationPage.GetHasNavigationBar(_page) || _lblConnectivity.IsVisible || _navControls.Children[0].IsVisible);
    }

    [Theory]
    [InlineData(Menu, true)]
    [InlineData("https://shop.bluebirdapps.example/", true)]
    [InlineData("https://notrestaurant.example/", false)]
    [InlineData("/menu", false)]
    public void OnlyLinksWithinTheSitesOpen(string url, bool opens)
    {
        bool loading = false;
        // The page's own Navigating handler was subscribed first and so runs first; loading is
        // true only if that handler makes the first navigation control visible.
        _webView.Navigating += (sender, e) => loading = _navControls.Children[0].IsVisible;
        _webView.FollowLink(url);

        Assert.True(loading);
        // A refused link leaves Shown at the site root, because Load returns when Cancel is set,
        // before it changes the history or Shown.
        Assert.Equal(opens ? url : Site, _webView.Shown);
    }

    [Fact]
    public void WithoutInternetThePanelShowsAndTheLastPageComesBack()
    {
        _webView.FollowLink(Menu);
        // This link is outside the site, so it is refused and Menu stays the last page, which is
        // what comes back once the network returns.
        _webView.FollowLink("https://other.example/");
        Connectivity.SetNetworkAccess(NetworkAccess.None);

        Assert.StartsWith("<html>", _webView.Shown);
        Assert.True(_lblConnectivity.IsVisible && !_webView.IsVisible && !_navControls.IsVisible);

        Connectivity.SetNetworkAccess(NetworkAccess.Internet);

        Assert.Equal(Menu, _webView.Shown);
        Assert.True(!_lblConnectivity.IsVisible && _webView.IsVisible && _navControls.IsVisible);
    }

    [Fact]
    public void PhoneStartsTheAppAndRetryOpensTheSiteAgain()
    {
        var screens = new StringWriter();
        Console.SetOut(screens);
        // The lines are: follow the menu link, go offline, click the button that has the third
        // line's text, then go online. Each line prints a screen after "----".
        Console.SetIn(new StringReader(Menu + "\noffline\nاعادة المحاولة\nonline"));
        Android.App.Phone.Main();

        // Only the last screen is checked: after the retry and the reconnection, the web view
        // shows the site root and not Menu.
        Assert.EndsWith("----\nweb: " + Site + "\n", screens.ToString());
    }

    [Fact]
    public void BackAndForwardFollowTheHistory()
    {
        _webView.FollowLink(Menu);
        // Back returns true while the web view has history. Clicking Children[1] then goes forward
        // to Menu, and clicking Children[2] goes back to the site.
        Assert.True(_page.SendBackButtonPressed());
        Assert.Equal(Site, _webView.Shown);
        ((Button)_navControls.Children[1]).SendClicked();
        Assert.Equal(Menu, _webView.Shown);
        ((Button)_navControls.Children[2]).SendClicked();
        Assert.Equal(Site, _webView.Shown);
        // At the first history entry, back still returns true, so the page handles the button even
        // when there is no earlier page.
        Assert.True(_page.SendBackButtonPressed());
    }

    [Fact]
    public void PageOpensOnTheGivenUrl()
    {
        // The constructor that takes a URL opens that URL instead of the site root.
        Assert.Equal(Menu, ((WebView)((StackLayout)new MainPage(Menu).Content).Children[2]).Shown);
    }

    [Fact]
    public void InitOldMakesOneWebViewTheContent()
    {
        // After init_old the page's Content is a single WebView rather than the StackLayout.
        _page.init_old();

        Assert.Equal(Site, ((WebView)_page.Content).Shown);
    }
}
