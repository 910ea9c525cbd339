<%@ Page Language="C#" MasterPageFile="~/ReportMasterPage.master" AutoEventWireup="true" Inherits="UnAuthorize" %>

<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <p>You are not authorised to open this page.</p>
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="Back" OnClick="ImageButton1_Click" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
