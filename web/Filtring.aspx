<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="Filtring" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div>
        Clients <asp:ListBox ID="Client_Name" runat="server" SelectionMode="Multiple" AutoPostBack="true" OnSelectedIndexChanged="Client_Name_SelectedIndexChanged" />
        Sites <asp:ListBox ID="Site_Name" runat="server" SelectionMode="Multiple" />
    </div>
    <div>
        <asp:RadioButtonList ID="MapType" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="Device" Selected="True">Device</asp:ListItem>
            <asp:ListItem Value="Site">Site</asp:ListItem>
            <asp:ListItem Value="Recipe">Recipe</asp:ListItem>
            <asp:ListItem Value="Field">Field</asp:ListItem>
        </asp:RadioButtonList>
        <asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" />
        <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
    </div>
    <div id="ShowError" runat="server" visible="false" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
</asp:Content>
