<%@ Control Language="C#" Inherits="SELinks.SE_Links.SE_LinksUserControl, SELinks" %>
<asp:UpdatePanel ID="pnlSiteLink" runat="server">
  <ContentTemplate>
    <asp:TreeView ID="tvMyLinks" runat="server" ExpandDepth="1" />
    <asp:Label ID="lblMessage" runat="server" />
    <p>
      <asp:HyperLink ID="hlkAddLink" runat="server" Text="Add link" />
      <asp:HyperLink ID="hlkManageLink" runat="server" Text="Manage links" />
    </p>
  </ContentTemplate>
</asp:UpdatePanel>
