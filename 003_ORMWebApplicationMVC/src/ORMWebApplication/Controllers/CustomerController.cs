/*
 * Serves the customer entry page: Index puts a menu built by MenuHelper into ViewBag.MainMenu for
 * the view to draw, then returns the action's default view.
 */
using System.Web.Mvc;
using ORMWebApplication.Helpers;

namespace ORMWebApplication.Controllers
{
    public class CustomerController : Controller
    {
        private MenuHelper _menuHelper;
        public CustomerController()
        {
            _menuHelper = new MenuHelper();
        }

        public ActionResult Index()
        {
            // Menu 1 is Customers and submenu 1 is "Customer Entry".
            ViewBag.MainMenu = _menuHelper.BuildMenu(1, 1);
            return View();
        }
    }
}
