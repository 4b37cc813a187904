/*
 * Holds a fixed two-level navigation menu and renders it as nested HTML tables. The constructor
 * fills the top-level and sub-level lists once. Either BuildMenu overload then turns a selection
 * into markup. The string overload looks up the numeric IDs from a controller name and sub-item
 * text, then calls the int overload, which hands off to BuildHTMLTable. Top items are tied to
 * their sub items only by a shared menuID, and sub items are told apart within a group by
 * subMenuID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;

namespace ORMWebApplication.Helpers
{
    public class MenuHelper
    {
        /// <summary>
        /// Scratch references reused while filling the lists. After construction they still point
        /// at the last items added, the Orders top item and the "Order Inquiry" sub item.
        /// </summary>
        public TopLevelMenu topLevelMenuItems;
        public SubLevelMenu subLevelMenuItems;
        /// <summary>
        /// Public and mutable, so a caller that adds items changes what later BuildMenu calls
        /// render on this instance.
        /// </summary>
        public List<TopLevelMenu> topLevelMenu;
        public List<SubLevelMenu> subLevelMenu;


        public MenuHelper()
        {
            ConstructMenu();
        }

        /// <summary>
        /// Both arguments must match exactly, case included. If nothing matches, both IDs stay 0,
        /// and since no item has menuID 0 the output has every top item as a link and an empty sub
        /// menu. Example: ("Products", "Product Inquiry") gives menuID 2 and subMenuID 2.
        /// </summary>
        public string BuildMenu(string selectedMenuItem, string selectedSubMenuItem)
        {
            
            // find the selected controller and menu text in the sub level menu to get the menuID and subMenuID
            int selectedID = 0;
            int selectedSubID = 0;

            var subMenuList = subLevelMenu.Where(subMenuItems => subMenuItems.menuController == selectedMenuItem && subMenuItems.menuText == selectedSubMenuItem);
            // When several sub items match, the last one in list order wins.
            foreach (var col in subMenuList)
            {
                selectedID = col.menuID;
                selectedSubID = col.subMenuID;
            }

            return(BuildMenu(selectedID, selectedSubID));
        }


        /// <summary>
        /// Order of Add calls sets the left-to-right render order of both menus. Each sub item's
        /// menuID must equal its top item's menuID, or it will never be shown under that item.
        /// </summary>
        private void ConstructMenu()
        {
            topLevelMenu = new List<TopLevelMenu>();
            subLevelMenu = new List<SubLevelMenu>();

            // Customer Menu
            topLevelMenuItems = new TopLevelMenu();
            topLevelMenuItems.menuID = 1;
            topLevelMenuItems.menuText = "Customers";          
            topLevelMenuItems.menuAction = "Index";
            topLevelMenuItems.menuController = "Customer";
            topLevelMenu.Add(topLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 1;
            subLevelMenuItems.subMenuID = 1;
            subLevelMenuItems.menuText = "Customer Entry";
            subLevelMenuItems.menuAction = "Index";
            subLevelMenuItems.menuController = "Customer";
            subLevelMenu.Add(subLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 1;
            subLevelMenuItems.subMenuID = 2;
            subLevelMenuItems.menuText = "Customer Inquiry";
            subLevelMenuItems.menuAction = "CustomerInquiry";
            subLevelMenuItems.menuController = "Customer";
            subLevelMenu.Add(subLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 1;
            subLevelMenuItems.subMenuID = 3;
            subLevelMenuItems.menuText = "Customer Audit";
            subLevelMenuItems.menuAction = "CustomerAudit";
            subLevelMenuItems.menuController = "Customer";
            subLevelMenu.Add(subLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 1;
            subLevelMenuItems.subMenuID = 4;
            subLevelMenuItems.menuText = "Customer Reporting";
            subLevelMenuItems.menuAction = "CustomerReporting";
            subLevelMenuItems.menuController = "Customer";
            subLevelMenu.Add(subLevelMenuItems);

            // Products Menu
            topLevelMenuItems = new TopLevelMenu();
            topLevelMenuItems.menuID = 2;
            topLevelMenuItems.menuText = "Products";
            topLevelMenuItems.menuAction = "Index";
            topLevelMenuItems.menuController = "Products";
            topLevelMenu.Add(topLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 2;
            subLevelMenuItems.subMenuID = 1;
            subLevelMenuItems.menuText = "Create a product";
            subLevelMenuItems.menuAction = "ProductEntry";
            subLevelMenuItems.menuController = "Products";
            subLevelMenu.Add(subLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 2;
            subLevelMenuItems.subMenuID = 2;
            subLevelMenuItems.menuText = "Product Inquiry";
            subLevelMenuItems.menuAction = "ProductInquiry";
            subLevelMenuItems.menuController = "Products";
            subLevelMenu.Add(subLevelMenuItems);

            // Order Menu
            topLevelMenuItems = new TopLevelMenu();
            topLevelMenuItems.menuID = 3;
            topLevelMenuItems.menuText = "Orders";
            topLevelMenuItems.menuAction = "Index";
            topLevelMenuItems.menuController = "Orders";
            topLevelMenu.Add(topLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 3;
            subLevelMenuItems.subMenuID = 1;
            subLevelMenuItems.menuText = "Create a order";
            subLevelMenuItems.menuAction = "OrderEntry";
            subLevelMenuItems.menuController = "Orders";
            subLevelMenu.Add(subLevelMenuItems);

            subLevelMenuItems = new SubLevelMenu();
            subLevelMenuItems.menuID = 3;
            subLevelMenuItems.subMenuID = 2;
            subLevelMenuItems.menuText = "Order Inquiry";
            subLevelMenuItems.menuAction = "OrderInquiry";
            subLevelMenuItems.menuController = "Orders";
            subLevelMenu.Add(subLevelMenuItems);




        }

        /// <summary>
        /// Returns the HTML markup string, ready to be written into the page unchanged.
        /// </summary>
        public string BuildMenu(int selectedMenuItem, int selectedSubMenuItem)
        {
            return BuildHTMLTable(selectedMenuItem, selectedSubMenuItem);
        }

        /// <summary>
        /// Builds two wrapped tables: the top bar, then the sub bar for the selected top item only.
        /// Example: (2, 1) renders Customers and Orders as links, Products as shaded plain text,
        /// then "Create a product" as plain text on WhiteSmoke, a "|" cell, and "Product Inquiry"
        /// linking to /Products/ProductInquiry.
        /// </summary>
        private string BuildHTMLTable(int selectedMenuItem, int selectedSubMenuItem)
        {
            int cnt = 0;
            StringBuilder sbHTMLString = new StringBuilder();
            sbHTMLString.Append("<table id='MyMainMenuTable1' cellpadding=0 cellspacine=0 border=0; ><tr><td>");
            sbHTMLString.Append("<table id='MyMainMenuTable2' cellpadding=0 cellspacing=0><tr>");

            var topMenuList = from topMenu in topLevelMenu select topMenu;
            cnt = 0;
            // cnt counts items rendered so far, so the spacer below can be left out after the last
            // item.
            foreach (var col in topMenuList)
            {
                cnt = cnt + 1;
                // The selected top item gets a shaded cell with no link, and every other item
                // links to /controller/action.
                if (selectedMenuItem != col.menuID)
                {
                    sbHTMLString.Append("<td style='width:100px; text-align:center; padding: 5px 5px 5px 5px; background-color:White'>");
                    sbHTMLString.Append("<a href='/" + col.menuController + "/" + col.menuAction + "'/>");
                    sbHTMLString.Append(col.menuText);
                    sbHTMLString.Append("</td>");
                }
                else
                {
                    sbHTMLString.Append("<td style='width:100px; text-align:center; background-color:#D3DCE5'>");
                    sbHTMLString.Append(col.menuText);
                    sbHTMLString.Append("</td>");
                }

                // Count() runs the query again on each pass. With three top items, spacers go
                // after the first and second only.
                if (cnt < topMenuList.Count())
                {
                    sbHTMLString.Append("<td>&nbsp;</td>");
                }
                
            }

            sbHTMLString.Append("</tr></table>");
            sbHTMLString.Append("</td></tr></table>");

            // Keeps only sub items of the selected top group, so an unknown selectedMenuItem
            // leaves the sub bar empty.
            var subMenuList = subLevelMenu.Where(subMenuItems => subMenuItems.menuID == selectedMenuItem );

            // place second menu - must have two tables in order to render background colors
            sbHTMLString.Append("<table id='menuTable' style='width:100%; border=0; border-color:#D3DCE5;'><tr><td>");
            sbHTMLString.Append("<table id='SubMenuTable' cellpadding=0 cellspacing=0><tr>");
            
            cnt = 0;
            foreach (var col in subMenuList)
            {
                cnt = cnt + 1;
                // The matching sub item is shown as plain highlighted text. An unmatched
                // selectedSubMenuItem leaves every sub item as a link.
                if (selectedSubMenuItem == col.subMenuID)
                {
                    sbHTMLString.Append("<td style='background-color:WhiteSmoke'>");
                    sbHTMLString.Append(col.menuText);
                    sbHTMLString.Append("</td>");
                }
                else
                {
                    sbHTMLString.Append("<td>");
                    sbHTMLString.Append("<a href='/" + col.menuController + "/" + col.menuAction + "'/>");
                    sbHTMLString.Append(col.menuText);
                    sbHTMLString.Append("</a>");
                    sbHTMLString.Append("</td>");
                }
                // Adds a "|" separator between sub items but not after the last.
                if (cnt < subMenuList.Count()) sbHTMLString.Append("<td>|</td>");
            }
            sbHTMLString.Append("</tr></table>");
            sbHTMLString.Append("</td></tr></table>");


            return sbHTMLString.ToString();
        }
    }

   

    /// <summary>
    /// Plain data holder for one top-bar entry: its group ID, label and the controller/action pair
    /// used to build its link.
    /// </summary>
    public class TopLevelMenu
    {
        private int _menuID;
        private string _menuText;
        private string _menuController;
        private string _menuAction;

        public int menuID
        {
            get { return _menuID; }
            set { _menuID = value; }
        }

        public string menuText
        {
            get { return _menuText; }
            set { _menuText = value; }
        }

        public string menuController
        {
            get { return _menuController; }
            set { _menuController = value; }
        }

        public string menuAction
        {
            get { return _menuAction; }
            set { _menuAction = value; }
        }
    }

    /// <summary>
    /// Data holder for one sub-bar entry. menuID ties it to its top item, and subMenuID sets its
    /// position in that group for selection.
    /// </summary>
    public class SubLevelMenu
    {
        private int _menuID;
        private int _subMenuID;
        private string _menuText;
        private string _menuController;
        private string _menuAction;

        public int menuID
        {
            get { return _menuID; }
            set { _menuID = value; }
        }

        public int subMenuID
        {
            get { return _subMenuID; }
            set { _subMenuID = value; }
        }

        public string menuText
        {
            get { return _menuText; }
            set { _menuText = value; }
        }

        public string menuController
        {
            get { return _menuController; }
            set { _menuController = value; }
        }

        public string menuAction
        {
            get { return _menuAction; }
            set { _menuAction = value; }
        }
    }
}
