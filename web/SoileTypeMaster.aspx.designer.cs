public partial class SoilTypeMaster
{
    protected System.Web.UI.WebControls.ImageButton imgBtnAdd;
    protected System.Web.UI.WebControls.ImageButton imgBtnSave;
    protected System.Web.UI.WebControls.ImageButton imgBtnDelete;
    protected System.Web.UI.WebControls.ImageButton imgBtnCancel;
    protected System.Web.UI.WebControls.ImageButton ImageButton1;
    protected System.Web.UI.WebControls.DropDownList ddSearch;
    protected System.Web.UI.WebControls.TextBox txtSearch;
    protected System.Web.UI.WebControls.DropDownList Search_Opr1;
    protected System.Web.UI.WebControls.RadioButtonList RadioButtonList1;
    protected System.Web.UI.WebControls.DropDownList ddSearch1;
    protected System.Web.UI.WebControls.DropDownList Search_Opr2;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
    protected System.Web.UI.WebControls.TextBox txtSearch1;
    protected System.Web.UI.WebControls.Button BtnSearch;
    protected System.Web.UI.WebControls.Panel Panel2;
    protected AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender1;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Label lblUniqueId;
    protected System.Web.UI.WebControls.TextBox Soil_Type;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
    protected AjaxControlToolkit.ValidatorCalloutExtender RequiredFieldValidator3_ValidatorCalloutExtender;
    protected System.Web.UI.WebControls.TextBox Total_Available_Water;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender1;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender1;
    protected System.Web.UI.WebControls.TextBox Readily_Available_Water;
    protected AjaxControlToolkit.NumericUpDownExtender NumericUpDownExtender2;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
    protected AjaxControlToolkit.ValidatorCalloutExtender ValidatorCalloutExtender2;
    protected AjaxControlToolkit.TabPanel TabPanel1;
    protected System.Web.UI.WebControls.ImageButton printButton;
    protected System.Web.UI.WebControls.ImageButton printExcel;
    protected System.Web.UI.WebControls.ImageButton printWord;
    protected System.Web.UI.WebControls.DataGrid dgvSearchGrid;
    protected AjaxControlToolkit.TabPanel TabPanel2;
    protected AjaxControlToolkit.TabContainer TabContainer1;
    protected System.Web.UI.UpdatePanel UpdatePanel2;
    protected System.Web.UI.WebControls.Label lblCurrentPosition;
    protected System.Web.UI.WebControls.Label lblRowId;
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.Label lblAddRight;
    protected System.Web.UI.WebControls.Label lblEditRight;
    protected System.Web.UI.WebControls.Label lblDelRight;
    protected System.Web.UI.UpdateProgress UpdateProgress1;

    public new Administrator_MasterPage Master
    {
        get
        {
            return (Administrator_MasterPage)base.Master;
        }
    }
}
