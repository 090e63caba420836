using System;
using System.Drawing;

namespace IxlaRel.OpenGL.UI.Controls
{
    /// <summary>
    /// Tabs side by side in a row at the top, or at the bottom unless TabsOnTop, with the selected
    /// tab's control shown in the rest of the area. Tapping a tab selects it.
    /// </summary>
    public class FNTabContainer : FNControl
    {
        public static Color DefaultButtonBorderColor = Color.DimGray;
        public static int DefaultButtonBorderWidth = FNCanvas.Scale(2);
        public static int DefaultSeparatorHeight = FNCanvas.Scale(20);
        public static int DefaultTabHeight = FNCanvas.Scale(44);

        protected FNTabList tabs = new FNTabList();
        protected FNTab selectedTab;
        protected bool tabsOnTop = true;

        public FNTabContainer(FNCanvas canvas, string name) : base(canvas, name)
        {
            InputTypes = FNInputType.Key | FNInputType.Tab;
        }

        public bool TabsOnTop
        {
            get { return tabsOnTop; }
            set
            {
                if (value != tabsOnTop)
                {
                    tabsOnTop = value;
                    foreach (var tab in tabs) tab.SetNeedsRefresh();
                    SetNeedsRefresh();
                }
            }
        }

        /// <summary>
        /// Adds the tab and its control; the first tab added is selected.
        /// </summary>
        public void AddTab(FNTab tab)
        {
            tabs.Add(tab);
            // the tabs come before every tab's control, so that tooltips number the tabs first
            Insert(tabs.Count - 1, tab);
            if (tab.Control != null)
            {
                tab.Control.Visible = false;
                Add(tab.Control);
            }
            tab.Tapped += HandleTabTapped;
            if (selectedTab == null) SelectedTab = tab;
            SetNeedsRefresh();
        }

        public FNTab SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (value != selectedTab)
                {
                    selectedTab = value;
                    foreach (var tab in tabs)
                    {
                        tab.Selected = tab == value;
                        if (tab.Control != null) tab.Control.Visible = tab == value;
                    }
                    SetNeedsRefresh();
                }
            }
        }

        private void HandleTabTapped(object sender, EventArgs e)
        {
            SelectedTab = (FNTab)sender;
        }

        public override void Refresh(bool force = false)
        {
            if ((needsRefresh || force) && tabs.Count > 0)
            {
                var tabY = tabsOnTop ? 0 : Height - DefaultTabHeight;
                var x = 0;
                for (var ii = 0; ii < tabs.Count; ii++)
                {
                    // the last tab takes what the division leaves
                    var width = ii == tabs.Count - 1 ? Width - x : Width / tabs.Count;
                    tabs[ii].Frame = new Rectangle(x, tabY, width, DefaultTabHeight);
                    x += width;
                    if (tabs[ii].Control != null)
                        tabs[ii].Control.Frame = new Rectangle(0, tabsOnTop ? DefaultTabHeight : 0, Width, Height - DefaultTabHeight);
                }
            }
            base.Refresh(force);
        }
    }
}
