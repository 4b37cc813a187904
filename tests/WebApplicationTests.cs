/*
 * Tests the MVC site in two ways: MenuHelperTests call the menu and model-state helpers directly,
 * while SiteTests drive a running copy of the site over HTTP. SiteTests share one SiteFixture,
 * which starts the site with a bash start script on port 18080, waits until it answers, and kills
 * it once the class's tests finish. xUnit builds a new SiteTests instance for each test, so each
 * test gets its own cookie-keeping client and a random user name and registers its own account.
 * Redirects are not followed, so tests can check the status and Location header that each action
 * returns.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Mvc;
using ORMWebApplication.Helpers;
using Xunit;

namespace ORMTests
{
    public class MenuHelperTests
    {
        [Fact]
        public void BuildMenuLeavesTheSelectedEntriesUnlinkedAndSpacesOnlyBetweenItems()
        {
            // The assertions show that indexes 2 and 1 select Products and Create a product, and
            // that each selected entry is drawn as a styled cell rather than a link.
            string menu = new MenuHelper().BuildMenu(2, 1);

            Assert.Contains("background-color:#D3DCE5'>Products</td>", menu);
            Assert.Contains("<a href='/Customer/Index'/>Customers</td>", menu);
            Assert.Contains("<a href='/Orders/Index'/>Orders</td>", menu);
            Assert.Contains("background-color:WhiteSmoke'>Create a product</td>", menu);
            Assert.Contains("<a href='/Products/ProductInquiry'/>Product Inquiry</a>", menu);
            // Exact counts of spacer and separator cells pin the spacing, so an extra cell at
            // either end of a row fails the test.
            Assert.Equal(2, Regex.Matches(menu, "<td>&nbsp;</td>").Count);
            Assert.Equal(1, Regex.Matches(menu, "<td>\\|</td>").Count);
        }

        [Fact]
        public void BuildMenuByNameSelectsTheMatchingEntryAndAnUnknownOneNothing()
        {
            // Selecting by names must produce exactly the same HTML as selecting by indexes, and
            // "Product Inquiry" corresponds to sub-index 2.
            Assert.Equal(new MenuHelper().BuildMenu(2, 2), new MenuHelper().BuildMenu("Products", "Product Inquiry"));

            // An unknown sub-entry name leaves no entry highlighted and renders an empty submenu
            // row.
            string menu = new MenuHelper().BuildMenu("Products", "Nothing");
            Assert.DoesNotContain("background-color:#D3DCE5'>", menu);
            Assert.Contains("<table id='SubMenuTable' cellpadding=0 cellspacing=0><tr></tr></table>", menu);
        }

        [Fact]
        public void UpdateModelStateMarksEachKeyInvalid()
        {
            ModelStateDictionary modelState = new ModelStateDictionary();
            // A null value still marks its key invalid, so only the key's presence in the table
            // matters.
            ModelStateHelper.UpdateModelState(modelState, new Hashtable { { "CustomerCode", "taken" }, { "CompanyName", null } });

            Assert.False(modelState.IsValidField("CustomerCode"));
            Assert.False(modelState.IsValidField("CompanyName"));
            // A key that is not in the table stays valid.
            Assert.True(modelState.IsValidField("ContactName"));
        }
    }

    /// <summary>
    /// Starts the site as the README does, on port 18080, and stops it after the tests.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1:18080";
        private Process _site;

        public SiteFixture()
        {
            // The relative script path is resolved from the test process's working directory.
            _site = Process.Start(new ProcessStartInfo("bash", "../../../../003_ORMWebApplicationMVC/start 18080") { UseShellExecute = false });
            // Polls up to 121 times, 500 ms apart (about 60 s in all). The exception filter stops
            // catching after attempt 120, so the last failure propagates out of the constructor.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    // Each attempt uses a new client and blocks on .Result until the request
                    // completes.
                    new HttpClient().GetAsync(Url + "/Home/About").Result.EnsureSuccessStatusCode();
                    return;
                }
                catch (Exception) when (attempt < 120)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            // Sends the default kill signal to the started process's id and waits for the kill
            // command before waiting on the site itself.
            Process.Start("kill", _site.Id.ToString()).WaitForExit();
            _site.WaitForExit();
        }
    }

    public class SiteTests : IClassFixture<SiteFixture>
    {
        private HttpClient _browser = Browser();
        /// <summary>
        /// Twelve hex characters of a new Guid make a user name that won't collide with other tests
        /// or earlier runs.
        /// </summary>
        private string _userName = "user" + Guid.NewGuid().ToString("N").Substring(0, 12);

        static HttpClient Browser()
        {
            // Disabling redirects makes responses arrive as redirects with a Location header, and
            // the cookie container keeps the sign-in cookie across requests made on the same
            // client.
            return new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(SiteFixture.Url) };
        }

        static HttpResponseMessage Post(HttpClient browser, string path, string form)
        {
            return browser.PostAsync(path, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        }

        static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        HttpResponseMessage Register(HttpClient browser)
        {
            // The password secret1 is the one the log-on and change-password tests expect.
            return Post(browser, "/Account/Register", "UserName=" + _userName + "&Email=" + _userName + "@example.com&Password=secret1");
        }

        [Theory]
        [InlineData("/", "background-color:WhiteSmoke'>Customer Entry</td>")]
        [InlineData("/Products", "background-color:WhiteSmoke'>Create a product</td>")]
        [InlineData("/Products/ProductInquiry", "background-color:WhiteSmoke'>Product Inquiry</td>")]
        [InlineData("/Home", "Welcome to ASP.NET MVC!")]
        [InlineData("/Home/About", "<h2>About</h2>")]
        [InlineData("/Account/LogOn", "<a href=\"/Account/Register\">Register</a>")]
        [InlineData("/Account/Register", "a minimum of 6 characters")]
        public void PageAnswersWithItsMenuOrMessage(string path, string text)
        {
            HttpResponseMessage response = _browser.GetAsync(path).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains(text, Text(response));
        }

        [Fact]
        public void RegisterSignsInAndGoesHomeAndATakenUserNameShowsItsError()
        {
            // The comparison uses the relative Location exactly as sent.
            Assert.Equal("/Home", Register(_browser).Headers.Location.OriginalString);
            Assert.Contains("Welcome <strong>" + _userName + "</strong>", Text(_browser.GetAsync("/Home").Result));

            // A fresh client registering the same name gets the error page instead of a redirect.
            Assert.Contains("User name already exists.", Text(Register(Browser())));
        }

        [Fact]
        public void LogOnFollowsOnlyALocalReturnUrlAndAWrongPasswordShowsItsError()
        {
            // Registering on a separate client leaves _browser signed out for the log-on checks.
            Register(Browser());

            Assert.Equal("/Products", Post(_browser, "/Account/LogOn?returnUrl=/Products", "UserName=" + _userName + "&Password=secret1").Headers.Location.OriginalString);
            // An absolute external returnUrl is ignored and the redirect falls back to /Home.
            Assert.Equal("/Home", Post(Browser(), "/Account/LogOn?returnUrl=http://example.com/", "UserName=" + _userName + "&Password=secret1").Headers.Location.OriginalString);
            Assert.Contains("The user name or password provided is incorrect.", Text(Post(Browser(), "/Account/LogOn", "UserName=" + _userName + "&Password=secret2")));
        }

        [Fact]
        public void ChangePasswordSucceedsOnlyWithTheOldPasswordAndAMatchingConfirmation()
        {
            Register(_browser);

            Assert.Contains("The current password is incorrect", Text(Post(_browser, "/Account/ChangePassword", "OldPassword=secret2&NewPassword=secret3&ConfirmPassword=secret3")));
            Assert.Contains("The new password and confirmation password do not match.", Text(Post(_browser, "/Account/ChangePassword", "OldPassword=secret1&NewPassword=secret3&ConfirmPassword=secret4")));
            Assert.Equal("/Account/ChangePasswordSuccess", Post(_browser, "/Account/ChangePassword", "OldPassword=secret1&NewPassword=secret3&ConfirmPassword=secret3").Headers.Location.OriginalString);
            // A fresh client proves the new password now signs in.
            Assert.Equal(HttpStatusCode.Redirect, Post(Browser(), "/Account/LogOn", "UserName=" + _userName + "&Password=secret3").StatusCode);
        }

        [Fact]
        public void LogOffSignsOutSoAuthorizeSendsToLogOn()
        {
            Register(_browser);

            Assert.Equal("/Home", _browser.GetAsync("/Account/LogOff").Result.Headers.Location.OriginalString);
            // Once signed out, a page requiring authorization redirects to LogOn and carries the
            // requested path as ReturnUrl.
            Assert.StartsWith("/Account/LogOn?ReturnUrl=", _browser.GetAsync("/Account/ChangePassword").Result.Headers.Location.OriginalString);
        }
    }
}
