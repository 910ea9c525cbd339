// Stand-in for the outside AjaxControlToolkit library, which can't be had here: one tab of a TabContainer.
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>
    /// One tab. Its ContentTemplate is instantiated into the panel as soon as the parser sets it,
    /// so the controls inside exist from the start and bind to the page's fields.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class TabPanel : WebControl
    {
        ITemplate contentTemplate;

        public TabPanel() : base(HtmlTextWriterTag.Div) { }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? string.Empty; }
            set { ViewState["HeaderText"] = value; }
        }

        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [TemplateContainer(typeof(TabPanel))]
        public ITemplate ContentTemplate
        {
            get { return contentTemplate; }
            set
            {
                contentTemplate = value;
                Controls.Clear();
                if (value != null)
                    value.InstantiateIn(this);
            }
        }

        /// <summary>Set by the TabContainer just before it renders this panel.</summary>
        internal bool IsActive { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!IsActive)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            if (string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_panel");
            base.AddAttributesToRender(writer);
        }
    }
}
