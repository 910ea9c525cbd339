using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// Implementing IRequiresSessionState gives the page read-write session access, which the click
/// handler needs to read "LastPage".
/// </summary>
public class UnAuthorize : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </summary>
    protected global::System.Web.UI.WebControls.ImageButton ImageButton1;

    /// <summary>
    /// UpdatePanel1 control.
    /// </summary>
    /// <remarks>
    /// Auto-generated field.
    /// To modify move field declaration from designer file to code-behind file.
    /// </remarks>
    protected global::System.Web.UI.UpdatePanel UpdatePanel1;

    /// <summary>Gets the Profile property.</summary>
    /// <remarks>This property is generated because the Inherits attribute in the @ Page directive for this page contains a value other than CodeFile.</remarks>
    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>Gets the ApplicationInstance property.</summary>
    /// <remarks>This property is generated because the Inherits attribute in the @ Page directive for this page contains a value other than CodeFile.</remarks>
    protected global::System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>Gets the Master property.</summary>
    /// <remarks>This property is generated because the Inherits attribute in the @ Page directive for this page contains a value other than CodeFile.</remarks>
    public new ReportMasterPage Master
    {
        get
        {
            // The cast throws InvalidCastException if the page is given a master page of any other
            // type.
            return ((ReportMasterPage)(base.Master));
        }
    }

    /// <summary>
    /// This runs on every request, including postbacks, so a button hidden by an earlier click is
    /// shown again on the next load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        this.ImageButton1.Visible = true;
    }

    protected void ImageButton1_Click(object sender, ImageClickEventArgs e)
    {
        // The button is hidden only when the session holds no "LastPage" value, so a user with
        // nowhere to return to cannot click it again on that response.
        if (Session["LastPage"] != null)
        {
            // The stored value is used as the redirect URL exactly as the session holds it.
            Response.Redirect(Session["LastPage"].ToString());
            return;
        }
        ImageButton1.Visible = false;
    }
}
