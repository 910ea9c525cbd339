<%@ Page Language="C#" MasterPageFile="~/DashBoardMaster.master" AutoEventWireup="true" Inherits="ViewMap" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:RadioButtonList ID="GType" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="GType_SelectedIndexChanged">
        <asp:ListItem Value="Device">Device</asp:ListItem>
        <asp:ListItem Value="Site">Site</asp:ListItem>
        <asp:ListItem Value="Recipe">Recipe</asp:ListItem>
        <asp:ListItem Value="Field">Field</asp:ListItem>
    </asp:RadioButtonList>
    <asp:Label ID="lblView" runat="server" />
    <%-- The labels of the markers' Par1..Par6 values, set by the chosen view. --%>
    <asp:HiddenField ID="Par1" runat="server" />
    <asp:HiddenField ID="Par2" runat="server" />
    <asp:HiddenField ID="Par3" runat="server" />
    <asp:HiddenField ID="Par4" runat="server" />
    <asp:HiddenField ID="Par5" runat="server" />
    <asp:HiddenField ID="Par6" runat="server" />
    <div id="ShowError" runat="server" visible="false" class="error"><asp:Label ID="ErrorMessage" runat="server" /></div>
    <%-- The original drew these markers on an online map; here each is listed with its values. --%>
    <ul class="markers">
        <asp:Repeater ID="rptMarkers" runat="server">
            <ItemTemplate>
                <li class="marker">
                    <span class="client"><%# HttpUtility.HtmlEncode(Eval("Client_Name")) %></span> /
                    <span class="site"><%# HttpUtility.HtmlEncode(Eval("Site_Name")) %></span>
                    <ul>
                        <li><%# HttpUtility.HtmlEncode(Par1.Value) %><span class="par1"><%# HttpUtility.HtmlEncode(Eval("Par1")) %></span></li>
                        <li><%# HttpUtility.HtmlEncode(Par2.Value) %><span class="par2"><%# HttpUtility.HtmlEncode(Eval("Par2")) %></span></li>
                        <li><%# HttpUtility.HtmlEncode(Par3.Value) %><span class="par3"><%# HttpUtility.HtmlEncode(Eval("Par3")) %></span></li>
                        <li><%# HttpUtility.HtmlEncode(Par4.Value) %><span class="par4"><%# HttpUtility.HtmlEncode(Eval("Par4")) %></span></li>
                        <li><%# HttpUtility.HtmlEncode(Par5.Value) %><span class="par5"><%# HttpUtility.HtmlEncode(Eval("Par5")) %></span></li>
                        <li><%# HttpUtility.HtmlEncode(Par6.Value) %><span class="par6"><%# HttpUtility.HtmlEncode(Eval("Par6")) %></span></li>
                        <li>Latitude: <span class="lat"><%# HttpUtility.HtmlEncode(Eval("Latitude")) %></span>, Longitude: <span class="lng"><%# HttpUtility.HtmlEncode(Eval("Longitude")) %></span></li>
                    </ul>
                </li>
            </ItemTemplate>
        </asp:Repeater>
    </ul>
</asp:Content>
