<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="HistoricalData" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <Triggers>
            <%-- The export writes an attachment, which only a full postback can deliver. --%>
            <asp:PostBackTrigger ControlID="btnToExcel" />
        </Triggers>
        <ContentTemplate>
            <div>
                From <asp:TextBox ID="FromDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="FromDate_CalendarExtender" runat="server" TargetControlID="FromDate" Format="dd/MM/yyyy" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator" runat="server" ControlToValidate="FromDate" ErrorMessage="From date required" Display="Dynamic" />
                <ajaxToolkit:ValidatorCalloutExtender ID="RequiredFieldValidator_ValidatorCalloutExtender" runat="server" TargetControlID="RequiredFieldValidator" />
                To <asp:TextBox ID="ToDate" runat="server" />
                <ajaxToolkit:CalendarExtender ID="ToDate_CalendarExtender" runat="server" TargetControlID="ToDate" Format="dd/MM/yyyy" />
                (dd/MM/yyyy)
            </div>
            <div>
                Client <asp:DropDownList ID="Client_name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Site_Name_SelectedIndexChanged" />
                Site <asp:DropDownList ID="Site_Name" runat="server" AutoPostBack="true" OnSelectedIndexChanged="Site_Name_SelectedIndexChanged" />
                Device <asp:DropDownList ID="Device_Name" runat="server" />
                <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
                <asp:Button ID="btnToExcel" runat="server" Text="Export to Excel" OnClick="btnSearch_Click" />
            </div>
            <div id="ShowError" runat="server" visible="false" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
            <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="GridView1_Sorting">
                <Columns>
                    <asp:BoundField DataField="Client_Name" HeaderText="Client" SortExpression="Client_Name" />
                    <asp:BoundField DataField="Site_name" HeaderText="Site" SortExpression="Site_name" />
                    <asp:BoundField DataField="Device_Name" HeaderText="Device" SortExpression="Device_Name" />
                    <asp:BoundField DataField="IMEI" HeaderText="IMEI" SortExpression="IMEI" />
                    <asp:BoundField DataField="Bus_1_Reading" HeaderText="Bus 1" SortExpression="Bus_1_Reading" />
                    <asp:BoundField DataField="Bus_2_Reading" HeaderText="Bus 2" SortExpression="Bus_2_Reading" />
                    <asp:BoundField DataField="Bus_3_Reading" HeaderText="Bus 3" SortExpression="Bus_3_Reading" />
                    <asp:BoundField DataField="Bus_4_Reading" HeaderText="Bus 4" SortExpression="Bus_4_Reading" />
                    <asp:BoundField DataField="insertion_date_text" HeaderText="Date" SortExpression="insertion_date" />
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
