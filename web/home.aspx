<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="Home" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="counts">
        <tr><td>Clients</td><td><asp:Label ID="Clients" runat="server" Text="0" /></td></tr>
        <tr><td>Sites</td><td><asp:Label ID="Sites" runat="server" Text="0" /></td></tr>
        <tr><td>Devices</td><td><asp:Label ID="Devices" runat="server" Text="0" /></td></tr>
        <tr><td>Users</td><td><asp:Label ID="Users" runat="server" Text="0" /></td></tr>
    </table>
    <asp:HiddenField ID="DeviceActive" runat="server" />
    <asp:HiddenField ID="DeviceInactive" runat="server" />
    <asp:HiddenField ID="FieldsActive" runat="server" />
    <asp:HiddenField ID="FieldsInActive" runat="server" />
    <asp:HiddenField ID="RecentVal" runat="server" />
    <asp:HiddenField ID="CautionVal" runat="server" />
    <asp:HiddenField ID="CriticalVal" runat="server" />
    <ul id="charts">
        <li>Active devices: <span data-field="DeviceActive"></span></li>
        <li>Inactive devices: <span data-field="DeviceInactive"></span></li>
        <li>Active fields: <span data-field="FieldsActive"></span></li>
        <li>Inactive fields: <span data-field="FieldsInActive"></span></li>
        <li>Recent recipes: <span data-field="RecentVal"></span></li>
        <li>Caution recipes: <span data-field="CautionVal"></span></li>
        <li>Critical recipes: <span data-field="CriticalVal"></span></li>
    </ul>
    <script type="text/javascript">
        // The figures of the hidden fields, shown beside their names.
        var spans = document.querySelectorAll("#charts span[data-field]");
        for (var i = 0; i < spans.length; i++)
            spans[i].textContent = document.querySelector("input[id$='_" + spans[i].getAttribute("data-field") + "']").value;
    </script>
</asp:Content>
