<%@ Page Language="C#" AutoEventWireup="true" CodeFile="forgotpassword.aspx.cs" Inherits="ForgotPassword" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Forgot Password</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="ShowError" runat="server">
            <asp:Label ID="ErrorMessage" runat="server"></asp:Label>
        </div>
        <div id="ShowMessage" runat="server">
            <asp:Label ID="lblMessage" runat="server"></asp:Label>
        </div>
        <div>
            User Name
            <asp:TextBox ID="UserName" runat="server"></asp:TextBox>
        </div>
        <div>
            Email
            <asp:TextBox ID="Email" runat="server"></asp:TextBox>
        </div>
        <asp:HiddenField ID="CEmail" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    </form>
</body>
</html>
