<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="CompanySetup" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <asp:ImageButton ID="imgBtnSave" runat="server" AlternateText="Save" OnClick="imgBtnSave_Click" OnClientClick="return Page_ClientValidate('');" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <ajaxToolkit:TabContainer ID="TabContainer1" runat="server">
                <ajaxToolkit:TabPanel ID="TabPanel1" runat="server" HeaderText="Company">
                    <ContentTemplate>
                        <asp:Label ID="lblUniqueId" runat="server" Style="display:none" />
                        <div>Company Name <asp:TextBox ID="Company_Name" runat="server" MaxLength="200" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="Company_Name" ErrorMessage="Company name required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="RequiredFieldValidator3_ValidatorCalloutExtender" runat="server" TargetControlID="RequiredFieldValidator3" /></div>
                        <div>Address <asp:TextBox ID="Company_Address" runat="server" TextMode="MultiLine" /></div>
                        <div>Contact Number <asp:TextBox ID="Contact_Number" runat="server" MaxLength="50" /></div>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
                <ajaxToolkit:TabPanel ID="TabPanel2" runat="server" HeaderText="Mail settings">
                    <ContentTemplate>
                        <div>Email Id <asp:TextBox ID="Email_Id" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Email_Id" ErrorMessage="Email id required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="RequiredFieldValidator1" /></div>
                        <div>User Name <asp:TextBox ID="User_Name" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="User_Name" ErrorMessage="User name required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="RequiredFieldValidator2" /></div>
                        <div>Password <asp:TextBox ID="Password" runat="server" TextMode="Password" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="Password" ErrorMessage="Password required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender3" runat="server" TargetControlID="RequiredFieldValidator4" /></div>
                        <div>POP3 Server <asp:TextBox ID="POP3_Server" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="POP3_Server" ErrorMessage="POP3 server required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender4" runat="server" TargetControlID="RequiredFieldValidator5" /></div>
                        <div>POP3 Port <asp:TextBox ID="POP3_Port" runat="server" MaxLength="5" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="POP3_Port" ErrorMessage="POP3 port required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender5" runat="server" TargetControlID="RequiredFieldValidator6" />
                            <asp:CheckBox ID="POP3_isSSL" runat="server" Text="SSL" /></div>
                        <div>SMTP Server <asp:TextBox ID="SMTP_Server" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="SMTP_Server" ErrorMessage="SMTP server required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender6" runat="server" TargetControlID="RequiredFieldValidator7" /></div>
                        <div>SMTP Port <asp:TextBox ID="SMTP_Port" runat="server" MaxLength="5" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="SMTP_Port" ErrorMessage="SMTP port required" Display="Dynamic" />
                            <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender7" runat="server" TargetControlID="RequiredFieldValidator8" />
                            <asp:CheckBox ID="SMTP_isSSL" runat="server" Text="SSL" /></div>
                        <div>Security Protocol
                            <asp:DropDownList ID="Security_Protocol" runat="server">
                                <asp:ListItem>None</asp:ListItem>
                                <asp:ListItem>SSL</asp:ListItem>
                                <asp:ListItem>TLS</asp:ListItem>
                            </asp:DropDownList>
                            <asp:Button ID="btnTestSettings" runat="server" Text="Test Settings" CausesValidation="false" OnClick="btnTestSettings_Click" /></div>
                        <div>SMS API <asp:TextBox ID="SMS_API" runat="server" TextMode="MultiLine" /></div>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
            </ajaxToolkit:TabContainer>
        </ContentTemplate>
    </asp:UpdatePanel>
    <div>
        <asp:Label ID="lblCurrentPosition" runat="server" Text="0" Style="display:none" />
        <asp:Label ID="lblRowId" runat="server" Text="0" Style="display:none" />
        <asp:Label ID="lblMode" runat="server" Style="display:none" />
        <asp:Label ID="lblAddRight" runat="server" Style="display:none" />
        <asp:Label ID="lblEditRight" runat="server" Style="display:none" />
        <asp:Label ID="lblDelRight" runat="server" Style="display:none" />
    </div>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
</asp:Content>
