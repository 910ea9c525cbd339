<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="SiteMaster" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <div class="toolbar">
                <asp:ImageButton ID="imgBtnAdd" runat="server" AlternateText="Add" ToolTip="Add" CausesValidation="false" OnClick="imgBtnAdd_Click" />
                <asp:ImageButton ID="imgBtnSave" runat="server" AlternateText="Save" ToolTip="Save" ValidationGroup="entry" OnClick="imgBtnSave_Click" OnClientClick="return Page_ClientValidate('entry');" />
                <asp:ImageButton ID="imgBtnDelete" runat="server" AlternateText="Delete" ToolTip="Delete" CausesValidation="false" OnClick="imgBtnDelete_Click" OnClientClick="return confirm('Delete this record?');" />
                <asp:ImageButton ID="imgBtnCancel" runat="server" AlternateText="Cancel" ToolTip="Cancel" CausesValidation="false" OnClick="imgBtnCancel_Click" />
                <asp:ImageButton ID="imgBtnFirst" runat="server" AlternateText="First" ToolTip="First" CausesValidation="false" OnClick="imgBtnFirst_Click" />
                <asp:ImageButton ID="imgBtnPrevious" runat="server" AlternateText="Previous" ToolTip="Previous" CausesValidation="false" OnClick="imgBtnPrevious_Click" />
                <asp:ImageButton ID="imgBtnNext" runat="server" AlternateText="Next" ToolTip="Next" CausesValidation="false" OnClick="imgBtnNext_Click" />
                <asp:ImageButton ID="imgBtnLast" runat="server" AlternateText="Last" ToolTip="Last" CausesValidation="false" OnClick="imgBtnLast_Click" />
                <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Search" ToolTip="Show/hide search" CausesValidation="false" OnClientClick="return false;" />
            </div>
            <asp:Panel ID="Panel2" runat="server" CssClass="search">
                Search
                <asp:DropDownList ID="ddSearch" runat="server">
                    <asp:ListItem Value="--Select--">--Select--</asp:ListItem>
                    <asp:ListItem Value="sClient_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sSite_Name">Site Name</asp:ListItem>
                    <asp:ListItem Value="sSite_Address">Site Address</asp:ListItem>
                    <asp:ListItem Value="sArea">Area</asp:ListItem>
                    <asp:ListItem Value="sLocation">Location</asp:ListItem>
                    <asp:ListItem Value="sLongitude">Longitude</asp:ListItem>
                    <asp:ListItem Value="sLatitude">Latitude</asp:ListItem>
                    <asp:ListItem Value="sSite_Master.Description">Description</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="Search_Opr1" runat="server">
                    <asp:ListItem>Start With</asp:ListItem>
                    <asp:ListItem>End With</asp:ListItem>
                    <asp:ListItem>Like</asp:ListItem>
                    <asp:ListItem>=</asp:ListItem>
                    <asp:ListItem Value="&gt;" Text="&gt;" />
                    <asp:ListItem Value="&lt;" Text="&lt;" />
                </asp:DropDownList>
                <asp:TextBox ID="txtSearch" runat="server" />
                <asp:RadioButtonList ID="RadioButtonList1" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                    <asp:ListItem Value=" AND " Selected="True">AND</asp:ListItem>
                    <asp:ListItem Value=" OR ">OR</asp:ListItem>
                </asp:RadioButtonList>
                <asp:DropDownList ID="ddSearch1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddSearch1_SelectedIndexChanged">
                    <asp:ListItem Value="--Select--">--Select--</asp:ListItem>
                    <asp:ListItem Value="sClient_Name">Client Name</asp:ListItem>
                    <asp:ListItem Value="sSite_Name">Site Name</asp:ListItem>
                    <asp:ListItem Value="sSite_Address">Site Address</asp:ListItem>
                    <asp:ListItem Value="sArea">Area</asp:ListItem>
                    <asp:ListItem Value="sLocation">Location</asp:ListItem>
                    <asp:ListItem Value="sLongitude">Longitude</asp:ListItem>
                    <asp:ListItem Value="sLatitude">Latitude</asp:ListItem>
                    <asp:ListItem Value="sSite_Master.Description">Description</asp:ListItem>
                </asp:DropDownList>
                <asp:DropDownList ID="Search_Opr2" runat="server">
                    <asp:ListItem>Start With</asp:ListItem>
                    <asp:ListItem>End With</asp:ListItem>
                    <asp:ListItem>Like</asp:ListItem>
                    <asp:ListItem>=</asp:ListItem>
                    <asp:ListItem Value="&gt;" Text="&gt;" />
                    <asp:ListItem Value="&lt;" Text="&lt;" />
                </asp:DropDownList>
                <asp:TextBox ID="txtSearch1" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtSearch1" ErrorMessage="Second search value required" Display="Dynamic" Enabled="false" ValidationGroup="search" />
                <asp:Button ID="BtnSearch" runat="server" Text="Search" ValidationGroup="search" OnClick="BtnSearch_Click" />
            </asp:Panel>
            <ajaxToolkit:CollapsiblePanelExtender ID="CollapsiblePanelExtender1" runat="server" TargetControlID="Panel2" CollapseControlID="ImageButton1" ExpandControlID="ImageButton1" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server">
        <ContentTemplate>
            <ajaxToolkit:TabContainer ID="TabContainer1" runat="server" ActiveTabIndex="0" AutoPostBack="true" OnActiveTabChanged="TabContainer1_ActiveTabChanged">
                <ajaxToolkit:TabPanel ID="TabPanel1" runat="server" HeaderText="Site">
                    <ContentTemplate>
                        <asp:Label ID="lblUniqueId" runat="server" Style="display:none" />
                        <table class="entry">
                            <tr><td>Client</td><td><asp:DropDownList ID="Client" runat="server" /></td></tr>
                            <tr><td>Site Name</td><td>
                                <asp:TextBox ID="Site_Name" runat="server" MaxLength="100" />
                                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ValidationGroup="entry" ControlToValidate="Site_Name" ErrorMessage="Site Name required" Display="Dynamic" />
                                <ajaxToolkit:ValidatorCalloutExtender ID="RequiredFieldValidator3_ValidatorCalloutExtender" runat="server" TargetControlID="RequiredFieldValidator3" />
                            </td></tr>
                            <tr><td>Site Address</td><td>
                                <asp:TextBox ID="Site_Address" runat="server" TextMode="MultiLine" MaxLength="500" />
                                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ValidationGroup="entry" ControlToValidate="Site_Address" ErrorMessage="Site Address required" Display="Dynamic" />
                                <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender1" runat="server" TargetControlID="RequiredFieldValidator1" />
                            </td></tr>
                            <tr><td>Area</td><td>
                                <asp:TextBox ID="Area" runat="server" MaxLength="100" />
                                <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ValidationGroup="entry" ControlToValidate="Area" ErrorMessage="Area required" Display="Dynamic" />
                                <ajaxToolkit:ValidatorCalloutExtender ID="ValidatorCalloutExtender2" runat="server" TargetControlID="RequiredFieldValidator4" />
                            </td></tr>
                            <tr><td>Location</td><td><asp:TextBox ID="Location" runat="server" MaxLength="200" /></td></tr>
                            <tr><td>Longitude</td><td><asp:TextBox ID="Longitude" runat="server" MaxLength="50" /></td></tr>
                            <tr><td>Latitude</td><td><asp:TextBox ID="Latitude" runat="server" MaxLength="50" /></td></tr>
                            <tr><td>Description</td><td><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" MaxLength="500" /></td></tr>
                            <tr><td>Active</td><td>
                                <asp:DropDownList ID="SiteIsActive" runat="server">
                                    <asp:ListItem Value="True">Yes</asp:ListItem>
                                    <asp:ListItem Value="False">No</asp:ListItem>
                                </asp:DropDownList>
                            </td></tr>
                        </table>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
                <ajaxToolkit:TabPanel ID="TabPanel2" runat="server" HeaderText="Search">
                    <ContentTemplate>
                        <div class="print">
                            <asp:ImageButton ID="printButton" runat="server" AlternateText="Print" ToolTip="Print" CausesValidation="false" OnClick="printButton_Click" />
                            <asp:ImageButton ID="printExcel" runat="server" AlternateText="Excel" ToolTip="Export to Excel" CausesValidation="false" OnClick="printExcel_Click" />
                            <asp:ImageButton ID="printWord" runat="server" AlternateText="Word" ToolTip="Export to Word" CausesValidation="false" OnClick="printWord_Click" />
                        </div>
                        <asp:DataGrid ID="dgvSearchGrid" runat="server" AutoGenerateColumns="true" OnItemCommand="dgvSearchGrid_ItemCommand" OnItemDataBound="dgvSearchGrid_ItemDataBound">
                            <Columns>
                                <asp:ButtonColumn CommandName="Edit" Text="Edit" ButtonType="LinkButton" CausesValidation="false" />
                            </Columns>
                        </asp:DataGrid>
                    </ContentTemplate>
                </ajaxToolkit:TabPanel>
            </ajaxToolkit:TabContainer>
            <div class="position">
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
