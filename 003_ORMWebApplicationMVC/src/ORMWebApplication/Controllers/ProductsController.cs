/*
 * Renders the product entry and product inquiry views, each with a menu string from a MenuHelper
 * built once per controller instance and passed through ViewBag.MainMenu. The numbers (2, 1) and
 * (2, 2) pick the Products top menu and its first or second sub item.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.DataAnnotations;
using ORMWebApplication.Helpers;


namespace ORMWebApplication.Controllers
{
    public class ProductsController : Controller
    {
        private MenuHelper _menuHelper;
        public ProductsController()
        {
            _menuHelper = new MenuHelper();
        }

        public ActionResult Index()
        {
            ViewBag.MainMenu = _menuHelper.BuildMenu(2, 1);
            return View("ProductEntry");
        }

        public ActionResult ProductInquiry()
        {
            ViewBag.MainMenu = _menuHelper.BuildMenu(2, 2);
            return View("ProductInquiry");
        }
           
        public ActionResult ProductEntry()
        {
            // Same view and menu selection as Index, so /Products and /Products/ProductEntry look
            // the same.
            ViewBag.MainMenu = _menuHelper.BuildMenu(2, 1);
            return View("ProductEntry");
        }
    }
}
