<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="UserMaster" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <div>
                <asp:ImageButton ID="imgBtnAdd" runat="server" AlternateText="Add" CausesValidation="false" OnClick="imgBtnAdd_Click" />
                <asp:ImageButton ID="imgBtnSave" runat="server" AlternateText="Save" ValidationGroup="entry" OnClick="imgBtnSave_Click" OnClientClick="return Page_ClientValidate('entry');" />
                <asp:ImageButton ID="imgBtnDelete" runat="server" AlternateText="Delete" CausesValidation="false" OnClick="imgBtnDelete_Click" OnClientClick="return confirm('Delete this record?');" />
                <asp:ImageButton ID="imgBtnCancel" runat="server" AlternateText="Cancel" CausesValidation="false" OnClick="imgBtnCancel_Click" />
                <asp:ImageButton ID="imgBtnFirst" runat="server" AlternateText="First" CausesValidation="false" OnClick="imgBtnFirst_Click" />
                <asp:ImageButton ID="imgBtnPrevious" runat="server" AlternateText="Previous" CausesValidation="false" OnClick="imgBtnPrevious_Click" />
                <asp:ImageButton ID="imgBtnNext" runat="server" AlternateText="Next" CausesValidation="false" OnClick="imgBtnNext_Click" />
                <asp:ImageButton ID="imgBtnLast" runat="server" AlternateText="Last" CausesValidation="false" OnClick="imgBtnLast_Click" />
                <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Search" CausesValidation="false" />
            </div>
            <asp:Panel ID="Panel2" runat="server">
                Search
                <asp:DropDownList ID="ddSearch" runat="server">
                    <asp:ListItem Value="--Select--">--Select--</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.User_Name">User Name</asp:ListItem>
                    <asp:ListItem Value="sClient_Master.Client_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sGroup_Master.Group_Name">Group</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.Contact_No">Contact No</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.Email_Id">Email Id</asp:ListItem>
                    <asp:ListItem Value="sConvert(VARCHAR,Created_Date,103)">Created Date</asp:ListItem>
                    <asp:ListItem Value="sConvert(VARCHAR,Last_Login_Date,103)">Last Login</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="Search_Opr1" runat="server">
                    <asp:ListItem>Start With</asp:ListItem>
                    <asp:ListItem>End With</asp:ListItem>
                    <asp:ListItem>Like</asp:ListItem>
                    <asp:ListItem>=</asp:ListItem>
                    <asp:ListItem Text=">" Value=">" />
                    <asp:ListItem Text="<" Value="<" />
                </asp:DropDownList>
                <asp:TextBox ID="txtSearch" runat="server" />
                <asp:RadioButtonList ID="RadioButtonList1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                    <asp:ListItem Value=" AND " Selected="True">AND</asp:ListItem>
                    <asp:ListItem Value=" OR ">OR</asp:ListItem>
                </asp:RadioButtonList>
                <asp:DropDownList ID="ddSearch1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddSearch1_SelectedIndexChanged">
                    <asp:ListItem Value="--Select--">--Select--</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.User_Name">User Name</asp:ListItem>
                    <asp:ListItem Value="sClient_Master.Client_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sGroup_Master.Group_Name">Group</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.Contact_No">Contact No</asp:ListItem>
                    <asp:ListItem Value="sUser_Master.Email_Id">Email Id</asp:ListItem>
                    <asp:ListItem Value="sConvert(VARCHAR,Created_Date,103)">Created Date</asp:ListItem>
                    <asp:ListItem Value="sConvert(VARCHAR,Last_Login_Date,103)">Last Login</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="Search_Opr2" runat="server">
                    <asp:ListItem>Start With</asp:ListItem>
                    <asp:ListItem>End With</asp:ListItem>
                    <asp:ListItem>Like</asp:ListItem>
                    <asp:ListItem>=</asp:ListItem>
                    <asp:ListItem Text=">" Value=">" />
                    <asp:ListItem Text="<" Value="<" />
                </asp:DropDownList>
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtSearch1" Enabled="false" ValidationGroup="search" ErrorMessage="Second search value required" Display="Dynamic" />
                <asp:TextBox ID="txtSearch1" runat="server" />
                <asp:Button ID="BtnSearch" runat="server" Text="Search" ValidationGroup="search" OnClick="BtnSearch_Click" />
            </asp:Panel>
            <ajaxToolkit:CollapsiblePanelExtender ID="CollapsiblePanelExtender1" runat="server" TargetControlID="Panel2" ExpandControlID="ImageButton1" CollapseControlID="ImageButton1" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <ajaxToolkit:TabContainer ID="TabContainer1" runat="server" AutoPostBack="true" OnActiveTabChanged="TabContainer1_ActiveTabChanged">
                <ajaxToolkit:TabPanel ID="TabPanel1" runat="server" HeaderText="User">
                    <ContentTemplate>
                        <asp:Label ID="lblUniqueId" runat="server" Style="display:none" />
                        <div>User Name <asp:TextBox ID="User_Name" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="rfvUser_Name" runat="server" ControlToValidate="User_Name" ValidationGroup="entry" ErrorMessage="User name required" Display="Dynamic" /></div>
                        <div>Client <asp:DropDownList ID="Client" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Client_SelectedIndexChanged" /></div>
                        <div>Groups <asp:ListBox ID="User_Group" runat="server" SelectionMode="Multiple" Rows="4" /></div>
                        <div>Password <asp:TextBox ID="TxtPwd" runat="server" MaxLength="30" />
                            <asp:Button ID="btnResetPassword" runat="server" Text="Reset Password" CausesValidation="false" OnClick="btnResetPassword_Click" /></div>
                        <div>Email Id <asp:TextBox ID="Email_Id" runat="server" MaxLength="100" /></div>
                        <div>Contact No <asp:TextBox ID="Contact_No" runat="server" MaxLength="50" /></div>
                        <div>Active
                            <asp:DropDownList ID="UserIsActive" runat="server">
                                <asp:ListItem Value="True">Yes</asp:ListItem>
                                <asp:ListItem Value="False">No</asp:ListItem>
                            </asp:DropDownList></div>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
                <ajaxToolkit:TabPanel ID="TabPanel3" runat="server" HeaderText="Rights">
                    <ContentTemplate>
                        <div><asp:CheckBox ID="chkSelectAll" runat="server" Text="Select all rights" AutoPostBack="true" OnCheckedChanged="chkSelectAll_CheckedChanged" /></div>
                        <asp:GridView ID="gvRights" runat="server" AutoGenerateColumns="false" DataKeyNames="Form_Id">
                            <Columns>
                                <asp:BoundField DataField="Form_Desc" HeaderText="Form" />
                                <asp:TemplateField>
                                    <HeaderTemplate><asp:CheckBox ID="chkOpenAll" runat="server" Text="Open" AutoPostBack="true" OnCheckedChanged="chkOpenAll_CheckedChanged" /></HeaderTemplate>
                                    <ItemTemplate><asp:CheckBox ID="Form_Open" runat="server" Checked='<%# Convert.ToBoolean(Eval("Form_Open")) %>' AutoPostBack="true" OnCheckedChanged="Form_Open_CheckedChanged" /></ItemTemplate>
                                </asp:TemplateField>
                                <asp:TemplateField>
                                    <HeaderTemplate><asp:CheckBox ID="chkInsertAll" runat="server" Text="Insert" AutoPostBack="true" OnCheckedChanged="chkInsertAll_CheckedChanged" /></HeaderTemplate>
                                    <ItemTemplate><asp:CheckBox ID="Form_Insert" runat="server" Checked='<%# Convert.ToBoolean(Eval("Form_Insert")) %>' AutoPostBack="true" OnCheckedChanged="Form_Insert_CheckedChanged" /></ItemTemplate>
                                </asp:TemplateField>
                                <asp:TemplateField>
                                    <HeaderTemplate><asp:CheckBox ID="chkUpdateAll" runat="server" Text="Update" AutoPostBack="true" OnCheckedChanged="chkUpdateAll_CheckedChanged" /></HeaderTemplate>
                                    <ItemTemplate><asp:CheckBox ID="Form_Update" runat="server" Checked='<%# Convert.ToBoolean(Eval("Form_Update")) %>' AutoPostBack="true" OnCheckedChanged="Form_Update_CheckedChanged" /></ItemTemplate>
                                </asp:TemplateField>
                                <asp:TemplateField>
                                    <HeaderTemplate><asp:CheckBox ID="chkDeleteAll" runat="server" Text="Delete" AutoPostBack="true" OnCheckedChanged="chkDeleteAll_CheckedChanged" /></HeaderTemplate>
                                    <ItemTemplate><asp:CheckBox ID="Form_Delete" runat="server" Checked='<%# Convert.ToBoolean(Eval("Form_Delete")) %>' AutoPostBack="true" OnCheckedChanged="Form_Delete_CheckedChanged" /></ItemTemplate>
                                </asp:TemplateField>
                            </Columns>
                        </asp:GridView>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
                <ajaxToolkit:TabPanel ID="TabPanel2" runat="server" HeaderText="Search">
                    <ContentTemplate>
                        <div>
                            <asp:ImageButton ID="printButton" runat="server" AlternateText="Print" CausesValidation="false" OnClick="printButton_Click" />
                            <asp:ImageButton ID="printExcel" runat="server" AlternateText="Excel" CausesValidation="false" OnClick="printExcel_Click" />
                            <asp:ImageButton ID="printWord" runat="server" AlternateText="Word" CausesValidation="false" OnClick="printWord_Click" />
                        </div>
                        <asp:DataGrid ID="dgvSearchGrid" runat="server" AutoGenerateColumns="true" OnItemCommand="dgvSearchGrid_ItemCommand" OnItemDataBound="dgvSearchGrid_ItemDataBound">
                            <Columns>
                                <asp:ButtonColumn CommandName="Edit" Text="Edit" />
                            </Columns>
                        </asp:DataGrid>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
            </ajaxToolkit:TabContainer>
            <div>
                Record <asp:Label ID="lblCurrentPosition" runat="server" Text="0" />
                <asp:Label ID="lblRowId" runat="server" Text="0" Style="display:none" />
                <asp:Label ID="lblMode" runat="server" Style="display:none" />
                <asp:Label ID="lblAddRight" runat="server" Style="display:none" />
                <asp:Label ID="lblEditRight" runat="server" Style="display:none" />
                <asp:Label ID="lblDelRight" runat="server" Style="display:none" />
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server">
        <ProgressTemplate>Please wait...</ProgressTemplate>
    </asp:UpdateProgress>
</asp:Content>
