/*
 * Serves the home and about pages. Index also passes a greeting through ViewBag.Message.
 */
using System.Web.Mvc;

namespace ORMWebApplicationMVC.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Message = "Welcome to ASP.NET MVC!";

            return View();
        }

        public ActionResult About()
        {
            return View();
        }
    }
}
