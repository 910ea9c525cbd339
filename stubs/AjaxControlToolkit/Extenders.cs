// Stand-in for the outside AjaxControlToolkit library, which can't be had here: the extenders, kept as
// plain controls that hold what the markup sets and render nothing (their client-side effects are not needed).
using System.Web.UI;

namespace AjaxControlToolkit
{
    public abstract class ExtenderControlBase : Control
    {
        public string TargetControlID { get; set; }
        public string BehaviorID { get; set; }
        public bool Enabled { get; set; } = true;

        protected override void Render(HtmlTextWriter writer) { }
    }

    public class ValidatorCalloutExtender : ExtenderControlBase
    {
        public string HighlightCssClass { get; set; }
        public string Width { get; set; }
    }

    public class CollapsiblePanelExtender : ExtenderControlBase
    {
        public string CollapseControlID { get; set; }
        public string ExpandControlID { get; set; }
        public string Collapsed { get; set; }
        public string TextLabelID { get; set; }
        public string ExpandedText { get; set; }
        public string CollapsedText { get; set; }
        public string ImageControlID { get; set; }
        public string ExpandedImage { get; set; }
        public string CollapsedImage { get; set; }
        public string SuppressPostBack { get; set; }
        public string ExpandDirection { get; set; }
    }

    public class NumericUpDownExtender : ExtenderControlBase
    {
        public string Width { get; set; }
        public string Minimum { get; set; }
        public string Maximum { get; set; }
        public string Step { get; set; }
    }

    public class CalendarExtender : ExtenderControlBase
    {
        public string Format { get; set; }
        public string PopupButtonID { get; set; }
    }
}
