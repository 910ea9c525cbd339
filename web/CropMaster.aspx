<%@ Page Language="C#" MasterPageFile="~/Masterpage.master" AutoEventWireup="true" Inherits="CropMaster" %>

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
                    <asp:ListItem Value="sCrop_Name">Crop Name</asp:ListItem>
                    <asp:ListItem Value="nInitial_Groth_Phase">Initial Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Groth_Phase">Middle Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMature_Groth_Phase">Mature Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMaximum_Lifecycle">Maximum Lifecycle</asp:ListItem>
                    <asp:ListItem Value="nInitial_Root_Depth">Initial Root Depth</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Root_Depth">Middle Root Depth</asp:ListItem>
                    <asp:ListItem Value="nMature_Root_Depth">Mature Root Depth</asp:ListItem>
                    <asp:ListItem Value="nInitial_Crop_Coefficient">Initial Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Crop_Coefficient">Middle Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nMature_Crop_Coefficient">Mature Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nDepletion_Factor">Depletion Factor</asp:ListItem>
                    <asp:ListItem Value="nEffictiv_Area">Effective Area</asp:ListItem>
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
                    <asp:ListItem Value="sCrop_Name">Crop Name</asp:ListItem>
                    <asp:ListItem Value="nInitial_Groth_Phase">Initial Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Groth_Phase">Middle Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMature_Groth_Phase">Mature Growth Phase</asp:ListItem>
                    <asp:ListItem Value="nMaximum_Lifecycle">Maximum Lifecycle</asp:ListItem>
                    <asp:ListItem Value="nInitial_Root_Depth">Initial Root Depth</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Root_Depth">Middle Root Depth</asp:ListItem>
                    <asp:ListItem Value="nMature_Root_Depth">Mature Root Depth</asp:ListItem>
                    <asp:ListItem Value="nInitial_Crop_Coefficient">Initial Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nMiddle_Crop_Coefficient">Middle Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nMature_Crop_Coefficient">Mature Crop Coefficient</asp:ListItem>
                    <asp:ListItem Value="nDepletion_Factor">Depletion Factor</asp:ListItem>
                    <asp:ListItem Value="nEffictiv_Area">Effective Area</asp:ListItem>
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
                <ajaxToolkit:TabPanel ID="TabPanel1" runat="server" HeaderText="Crop">
                    <ContentTemplate>
                        <asp:Label ID="lblUniqueId" runat="server" Style="display:none" />
                        <table class="entry">
                            <tr><td>Crop Name</td><td>
                                <asp:TextBox ID="Crop_Name" runat="server" MaxLength="100" />
                                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ValidationGroup="entry" ControlToValidate="Crop_Name" ErrorMessage="Crop Name required" Display="Dynamic" />
                                <ajaxToolkit:ValidatorCalloutExtender ID="RequiredFieldValidator3_ValidatorCalloutExtender" runat="server" TargetControlID="RequiredFieldValidator3" />
                            </td></tr>
                            <tr><td>Initial Growth Phase</td><td>
                                <asp:TextBox ID="Initial_Groth_Phase" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender1" runat="server" TargetControlID="Initial_Groth_Phase" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Middle Growth Phase</td><td>
                                <asp:TextBox ID="Middle_Groth_Phase" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender3" runat="server" TargetControlID="Middle_Groth_Phase" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Mature Growth Phase</td><td>
                                <asp:TextBox ID="Mature_Groth_Phase" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender2" runat="server" TargetControlID="Mature_Groth_Phase" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Maximum Lifecycle</td><td>
                                <asp:TextBox ID="Maximum_Lifecycle" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender4" runat="server" TargetControlID="Maximum_Lifecycle" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Initial Root Depth</td><td>
                                <asp:TextBox ID="Initial_Root_Depth" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender5" runat="server" TargetControlID="Initial_Root_Depth" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Middle Root Depth</td><td>
                                <asp:TextBox ID="Middle_Root_Depth" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender6" runat="server" TargetControlID="Middle_Root_Depth" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Mature Root Depth</td><td>
                                <asp:TextBox ID="Mature_Root_Depth" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender7" runat="server" TargetControlID="Mature_Root_Depth" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Initial Crop Coefficient</td><td>
                                <asp:TextBox ID="Initial_Crop_Coefficient" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender9" runat="server" TargetControlID="Initial_Crop_Coefficient" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Middle Crop Coefficient</td><td>
                                <asp:TextBox ID="Middle_Crop_Coefficient" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender10" runat="server" TargetControlID="Middle_Crop_Coefficient" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Mature Crop Coefficient</td><td>
                                <asp:TextBox ID="Mature_Crop_Coefficient" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender11" runat="server" TargetControlID="Mature_Crop_Coefficient" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Depletion Factor</td><td>
                                <asp:TextBox ID="Depletion_Factor" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender12" runat="server" TargetControlID="Depletion_Factor" Width="120" Minimum="0" Maximum="100000" Step="1" />
                            </td></tr>
                            <tr><td>Effective Area</td><td>
                                <asp:TextBox ID="Effictiv_Area" runat="server" />
                                <ajaxToolkit:NumericUpDownExtender ID="NumericUpDownExtender13" runat="server" TargetControlID="Effictiv_Area" Width="120" Minimum="0" Maximum="100000" Step="1" />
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
