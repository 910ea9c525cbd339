<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="DeviceStatus" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div>
        Client <asp:DropDownList ID="Client_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Client_Name_SelectedIndexChanged" />
        Site <asp:DropDownList ID="Site_Name" runat="server" />
        Device <asp:DropDownList ID="Device_Name" runat="server" />
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </div>
    <div>Faulty devices: <asp:Label ID="Faulty_Devices" runat="server" /></div>
    <div id="ShowError" runat="server" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true"
        OnPageIndexChanging="GridView1_PageIndexChanging" OnSorting="GridView1_Sorting">
        <Columns>
            <asp:BoundField DataField="Client_Name" HeaderText="Client" SortExpression="Client_Name" />
            <asp:BoundField DataField="Site_Name" HeaderText="Site" SortExpression="Site_Name" />
            <asp:BoundField DataField="Device_Name" HeaderText="Device" SortExpression="Device_Name" />
            <asp:BoundField DataField="IMEI" HeaderText="IMEI" SortExpression="IMEI" />
            <asp:BoundField DataField="Bus_1_Reading" HeaderText="Bus 1" SortExpression="Bus_1_Reading" />
            <asp:BoundField DataField="Bus_2_Reading" HeaderText="Bus 2" SortExpression="Bus_2_Reading" />
            <asp:BoundField DataField="Bus_3_Reading" HeaderText="Bus 3" SortExpression="Bus_3_Reading" />
            <asp:BoundField DataField="Bus_4_Reading" HeaderText="Bus 4" SortExpression="Bus_4_Reading" />
            <asp:BoundField DataField="LastEntry" HeaderText="Last Entry" SortExpression="LastEntry" />
        </Columns>
    </asp:GridView>
</asp:Content>
