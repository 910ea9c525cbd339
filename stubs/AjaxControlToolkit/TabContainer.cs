// Stand-in for the outside AjaxControlToolkit library, which can't be had here: a server-side tab strip.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>
    /// A row of tab headers (each a postback link) over a set of TabPanel children.
    /// Every panel stays in the control tree and is rendered; all but the active one are hidden
    /// with display:none, so their fields keep view state and still post back.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class TabContainer : WebControl, IPostBackEventHandler
    {
        static readonly object ActiveTabChangedKey = new object();

        public TabContainer() : base(HtmlTextWriterTag.Div) { }

        [DefaultValue(0)]
        public int ActiveTabIndex
        {
            get { object o = ViewState["ActiveTabIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        [DefaultValue(false)]
        public bool AutoPostBack
        {
            get { object o = ViewState["AutoPostBack"]; return o != null && (bool)o; }
            set { ViewState["AutoPostBack"] = value; }
        }

        public event EventHandler ActiveTabChanged
        {
            add { Events.AddHandler(ActiveTabChangedKey, value); }
            remove { Events.RemoveHandler(ActiveTabChangedKey, value); }
        }

        protected virtual void OnActiveTabChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[ActiveTabChangedKey];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>The TabPanel children, in markup order.</summary>
        public TabPanel[] Tabs
        {
            get
            {
                var list = new System.Collections.Generic.List<TabPanel>();
                foreach (Control c in Controls)
                    if (c is TabPanel) list.Add((TabPanel)c);
                return list.ToArray();
            }
        }

        public TabPanel ActiveTab
        {
            get
            {
                TabPanel[] tabs = Tabs;
                int i = ActiveTabIndex;
                return i >= 0 && i < tabs.Length ? tabs[i] : null;
            }
        }

        protected override void AddParsedSubObject(object obj)
        {
            // Only the panels are kept; the white space between them is dropped.
            if (obj is TabPanel)
                base.AddParsedSubObject(obj);
            else if (!(obj is LiteralControl))
                throw new HttpParseException("TabContainer accepts only TabPanel children, not " + obj.GetType().Name + ".");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.ClientScript.GetPostBackEventReference(this, string.Empty); // makes sure __doPostBack is written
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_xp");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            TabPanel[] tabs = Tabs;
            int active = ActiveTabIndex;

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_header");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < tabs.Length; i++)
            {
                if (!tabs[i].Visible)
                    continue;
                string arg = i.ToString(CultureInfo.InvariantCulture);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, i == active ? "ajax__tab_active" : "ajax__tab_tab");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_tab" + arg);
                // Each visible header is a link that posts the page back with its tab index, so
                // every tab switch is a round trip to the server. The toolkit's TabContainer
                // switches tabs in the browser and posts back only when AutoPostBack is set.
                string href = Page != null
                    ? Page.ClientScript.GetPostBackClientHyperlink(this, arg, true)
                    : "#";
                writer.AddAttribute(HtmlTextWriterAttribute.Href, href);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(tabs[i].HeaderText ?? string.Empty);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_body");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].IsActive = i == active;
                tabs[i].RenderControl(writer);
            }
            writer.RenderEndTag();
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (Page != null)
                Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
            int index;
            if (!int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                return;
            if (index < 0 || index >= Tabs.Length || index == ActiveTabIndex)
                return;
            ActiveTabIndex = index;
            if (AutoPostBack)
                OnActiveTabChanged(EventArgs.Empty);
        }
    }
}
