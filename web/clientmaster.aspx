<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="ClientMaster" %>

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
                    <asp:ListItem Value="sClient_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sClient_Address">Address</asp:ListItem>
                    <asp:ListItem Value="sContact_No">Contact No</asp:ListItem>
                    <asp:ListItem Value="sEmail_Id">Email Id</asp:ListItem>
                    <asp:ListItem Value="sCountry">Country</asp:ListItem>
                    <asp:ListItem Value="sTime_Zone">Time Zone</asp:ListItem>
                    <asp:ListItem Value="nClient_Id">Client Id</asp:ListItem>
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
                    <asp:ListItem Value="sClient_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sClient_Address">Address</asp:ListItem>
                    <asp:ListItem Value="sContact_No">Contact No</asp:ListItem>
                    <asp:ListItem Value="sEmail_Id">Email Id</asp:ListItem>
                    <asp:ListItem Value="sCountry">Country</asp:ListItem>
                    <asp:ListItem Value="sTime_Zone">Time Zone</asp:ListItem>
                    <asp:ListItem Value="nClient_Id">Client Id</asp:ListItem>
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
                <ajaxToolkit:TabPanel ID="TabPanel1" runat="server" HeaderText="Client">
                    <ContentTemplate>
                        <asp:Label ID="lblUniqueId" runat="server" Style="display:none" />
                        <div>Client Name <asp:TextBox ID="Client_Name" runat="server" MaxLength="100" />
                            <asp:RequiredFieldValidator ID="rfvClient_Name" runat="server" ControlToValidate="Client_Name" ValidationGroup="entry" ErrorMessage="Client name required" Display="Dynamic" /></div>
                        <div>Address <asp:TextBox ID="Address" runat="server" TextMode="MultiLine" /></div>
                        <div>Contact No <asp:TextBox ID="Contact_No" runat="server" MaxLength="50" /></div>
                        <div>Email Id <asp:TextBox ID="Email_Id" runat="server" MaxLength="100" /></div>
                        <div>Country
                            <asp:DropDownList ID="Country" runat="server">
                                <asp:ListItem Value="0">--Select--</asp:ListItem>
                                <asp:ListItem>Australia</asp:ListItem>
                                <asp:ListItem>New Zealand</asp:ListItem>
                                <asp:ListItem>India</asp:ListItem>
                                <asp:ListItem>United Kingdom</asp:ListItem>
                                <asp:ListItem>United States</asp:ListItem>
                            </asp:DropDownList></div>
                        <div>Time Zone
                            <asp:DropDownList ID="Time_Zone" runat="server">
                                <asp:ListItem Value="0">--Select--</asp:ListItem>
                                <asp:ListItem Value="AUS Eastern Standard Time">(UTC+10:00) Canberra, Melbourne, Sydney</asp:ListItem>
                                <asp:ListItem Value="E. Australia Standard Time">(UTC+10:00) Brisbane</asp:ListItem>
                                <asp:ListItem Value="Cen. Australia Standard Time">(UTC+09:30) Adelaide</asp:ListItem>
                                <asp:ListItem Value="W. Australia Standard Time">(UTC+08:00) Perth</asp:ListItem>
                                <asp:ListItem Value="New Zealand Standard Time">(UTC+12:00) Auckland, Wellington</asp:ListItem>
                                <asp:ListItem Value="India Standard Time">(UTC+05:30) Chennai, Kolkata, Mumbai, New Delhi</asp:ListItem>
                                <asp:ListItem Value="GMT Standard Time">(UTC) Dublin, Edinburgh, Lisbon, London</asp:ListItem>
                                <asp:ListItem Value="Pacific Standard Time">(UTC-08:00) Pacific Time (US and Canada)</asp:ListItem>
                            </asp:DropDownList></div>
                        <div>Active
                            <asp:DropDownList ID="ClientIsActive" runat="server">
                                <asp:ListItem Value="True">Yes</asp:ListItem>
                                <asp:ListItem Value="False">No</asp:ListItem>
                            </asp:DropDownList></div>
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
