<%@ Control Language="C#" Inherits="CreatePersonalSite.Create_Personal_Site.Create_Personal_SiteUserControl, CreatePersonalSite" %>
<div id="dvCreateSite" runat="server">
  <asp:ImageButton ID="imgBtnCreateSite" runat="server" ImageUrl="~/_layouts/CreatePersonalSite/CreateSite.png"
    AlternateText="Create my personal site" OnClick="imgBtnCreateSite_Click" />
</div>
<asp:Label ID="lblMsg" runat="server" />
