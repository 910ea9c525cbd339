<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="FieldStatus" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div>
        Client <asp:DropDownList ID="Client_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Client_Name_SelectedIndexChanged" />
        Site <asp:DropDownList ID="Site_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Site_Name_SelectedIndexChanged" />
        Crop <asp:DropDownList ID="Crop_Name" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </div>
    <div>Inactive fields: <asp:Label ID="Faulty_Devices" runat="server" /></div>
    <div id="ShowError" runat="server" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true"
        OnPageIndexChanging="GridView1_PageIndexChanging" OnSorting="GridView1_Sorting">
        <Columns>
            <asp:BoundField DataField="Field_Id" HeaderText="Field" SortExpression="Field_Id" />
            <asp:BoundField DataField="Client_Name" HeaderText="Client" SortExpression="Client_Name" />
            <asp:BoundField DataField="Site_Name" HeaderText="Site" SortExpression="Site_Name" />
            <asp:BoundField DataField="Crop_Name" HeaderText="Crop" SortExpression="Crop_Name" />
            <asp:BoundField DataField="Planting_Date" HeaderText="Planting Date" SortExpression="Planting_Date" DataFormatString="{0:dd/MM/yyyy}" />
            <asp:BoundField DataField="Maximum_Lifecycle" HeaderText="Maximum Lifecycle" SortExpression="Maximum_Lifecycle" />
            <asp:BoundField DataField="Current_Age" HeaderText="Current Age" SortExpression="Current_Age" />
            <asp:BoundField DataField="DaysOver" HeaderText="Days Over" SortExpression="DaysOver" />
        </Columns>
    </asp:GridView>
</asp:Content>
