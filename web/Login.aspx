<%@ Page Language="C#" AutoEventWireup="true" Inherits="Login" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Sign in</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Irrigation management</h1>
        <div id="ErrorMessage" runat="server" visible="false">
            <asp:Label ID="lblMsg" runat="server" Visible="false"></asp:Label>
        </div>
        <div>
            User Name
            <asp:TextBox ID="txtUserName" runat="server"></asp:TextBox>
        </div>
        <div>
            Password
            <asp:TextBox ID="txtPwd" runat="server" TextMode="Password"></asp:TextBox>
        </div>
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <a href="forgotpassword.aspx">Forgot password?</a>
    </form>
</body>
</html>
