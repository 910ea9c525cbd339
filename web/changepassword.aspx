<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="ChangePassword" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div>
        Old Password
        <asp:TextBox ID="OldPwd" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="OldPwd" ErrorMessage="Old password required" Display="Dynamic" />
        <ajaxToolkit:ValidatorCalloutExtender ID="RequiredFieldValidator3_ValidatorCalloutExtender" runat="server" TargetControlID="RequiredFieldValidator3" />
    </div>
    <div>
        New Password
        <asp:TextBox ID="NewPwd" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="NewPwd" ErrorMessage="New password required" Display="Dynamic" />
        <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="RequiredFieldValidator1" />
    </div>
    <div>
        Confirm Password
        <asp:TextBox ID="ConfirmPwd" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ConfirmPwd" ErrorMessage="Confirm password required" Display="Dynamic" />
        <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="RequiredFieldValidator2" />
        <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="ConfirmPwd" ControlToCompare="NewPwd" ErrorMessage="Passwords do not match" Display="Dynamic" />
        <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender3" runat="server" TargetControlID="CompareValidator1" />
    </div>
    <asp:ImageButton ID="imgBtnAdd" runat="server" AlternateText="Save" OnClick="imgBtnAdd_Click" OnClientClick="return Page_ClientValidate('');" />
</asp:Content>
