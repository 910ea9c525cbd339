<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="RecipeStatus" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div>
        Client <asp:DropDownList ID="Client_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Client_Name_SelectedIndexChanged" />
        Site <asp:DropDownList ID="Site_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Site_Name_SelectedIndexChanged" />
        Crop <asp:DropDownList ID="Crop_Name" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </div>
    <div>Critical: <asp:Label ID="Faulty_Devices" runat="server" /></div>
    <div id="ShowError" runat="server" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
    <%-- Status must stay the 14th column (cell 13): GridView1_RowDataBound colours each row by it. --%>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true"
        OnPageIndexChanging="GridView1_PageIndexChanging" OnSorting="GridView1_Sorting" OnRowDataBound="GridView1_RowDataBound">
        <Columns>
            <asp:BoundField DataField="Client_Name" HeaderText="Client" SortExpression="Client_Name" />
            <asp:BoundField DataField="Site_Name" HeaderText="Site" SortExpression="Site_Name" />
            <asp:BoundField DataField="Crop_Name" HeaderText="Crop" SortExpression="Crop_Name" />
            <asp:BoundField DataField="Field_Id" HeaderText="Field" SortExpression="Field_Id" />
            <asp:BoundField DataField="GenerateTime" HeaderText="Generated" SortExpression="GenerateTime" />
            <asp:BoundField DataField="Last_Update" HeaderText="Last Update" SortExpression="Last_Update" />
            <asp:BoundField DataField="Irrigation_Amount" HeaderText="Irrigation Amount" SortExpression="Irrigation_Amount" />
            <asp:BoundField DataField="Irrigation_Time" HeaderText="Irrigation Time" SortExpression="Irrigation_Time" />
            <asp:BoundField DataField="REfill_Point" HeaderText="Refill Point" SortExpression="REfill_Point" />
            <asp:BoundField DataField="Current_Refill_Point" HeaderText="Current Refill Point" SortExpression="Current_Refill_Point" />
            <asp:BoundField DataField="rTmax" HeaderText="T max" SortExpression="rTmax" />
            <asp:BoundField DataField="rTmin" HeaderText="T min" SortExpression="rTmin" />
            <asp:BoundField DataField="rSolarRadiation" HeaderText="Solar Radiation" SortExpression="rSolarRadiation" />
            <asp:BoundField DataField="Status" HeaderText="Status" SortExpression="Status" />
            <asp:BoundField DataField="ETo" HeaderText="ETo" SortExpression="ETo" />
        </Columns>
    </asp:GridView>
</asp:Content>
