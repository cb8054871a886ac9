<%@ Control Language="C#" Inherits="MetaSearch.Search_Literature.Search_LiteratureUserControl, MetaSearch" %>
<asp:MultiView ID="mvwStudyPlanning" runat="server" ActiveViewIndex="0">
  <asp:View ID="vwReviewLiterature" runat="server">
    <asp:Panel ID="pnlReviewLiterature" runat="server">
      <asp:TextBox ID="txtSearch" runat="server" />
      <asp:ImageButton ID="btnSearch" runat="server" ImageUrl="~/_layouts/SearchLiterature/search.png" AlternateText="Search" OnClick="btnSearch_Click" />
      <asp:ImageButton ID="btnSaveQuery" runat="server" ImageUrl="~/_layouts/SearchLiterature/Save-Query-disable.png" AlternateText="Save Query" Enabled="false" OnClick="btnSaveQuery_Click" />
      <asp:CheckBoxList ID="chkSearchSources" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="Bing" Text="Bing" />
        <asp:ListItem Value="UKPMC" Text="UKPMC" />
      </asp:CheckBoxList>
      <div id="divmessage" runat="server"></div>
      <asp:LinkButton ID="lnkBingSearch" runat="server" Text="Bing Search" Visible="false" OnClick="lnkBingSearch_Click" />
      <asp:LinkButton ID="lnkUKPMCSearch" runat="server" Text="UKPMC Search " Visible="false" OnClick="lnkUKPMCSearch_Click" />
      <asp:Label ID="lblPageText" runat="server" Visible="false" />
      <asp:LinkButton ID="lnkSaveBookmarks" runat="server" Text="Bookmark" Visible="false" OnClick="lnkSaveBookmarks_Click" />
      <asp:Label ID="lblResults" runat="server" />
      <asp:GridView ID="grdBingSearch" runat="server" AutoGenerateColumns="false" ShowHeader="false" GridLines="None">
        <Columns>
          <asp:TemplateField>
            <ItemTemplate>
              <asp:CheckBox ID="chkSearch" runat="server" />
              <asp:Label ID="lblTitle" runat="server" Text='<%# Eval("Title") %>' />
              <asp:Label ID="lblURL" runat="server" Text='<%# Eval("Url") %>' />
              <asp:Label ID="lblDescription" runat="server" Text='<%# Eval("Description") %>' />
              <%# Eval("DateTime") %>
            </ItemTemplate>
          </asp:TemplateField>
        </Columns>
      </asp:GridView>
      <asp:GridView ID="grdUKPMCSearch" runat="server" AutoGenerateColumns="false" ShowHeader="false" GridLines="None">
        <Columns>
          <asp:TemplateField>
            <ItemTemplate>
              <asp:CheckBox ID="chkSearch" runat="server" />
              <asp:Label ID="lblTitle" runat="server" Text='<%# Eval("Title") %>' />
              <asp:Label ID="lblURL" runat="server" Text='<%# Eval("Link") %>' />
              <asp:Label ID="lblDescription" runat="server" Text='<%# Eval("Description") %>' />
              <%# Eval("Author") %>
            </ItemTemplate>
          </asp:TemplateField>
        </Columns>
      </asp:GridView>
      <asp:ImageButton ID="btnPrev" runat="server" ImageUrl="~/_layouts/SearchLiterature/prev-disable.png" AlternateText="Previous" Visible="false" OnClick="btnPrev_Click" />
      <asp:ImageButton ID="btnNext" runat="server" ImageUrl="~/_layouts/SearchLiterature/next-disable.png" AlternateText="Next" Visible="false" OnClick="btnNext_Click" />
    </asp:Panel>
  </asp:View>
  <asp:View ID="vwSaveQuery" runat="server">
    <asp:Panel ID="pnlQueryDesc" runat="server">
      <asp:Label ID="lblSaveQuery" runat="server" Text="Save Query" />
      <asp:Label ID="lblQueryTitle" runat="server" Text="Query" AssociatedControlID="txtQuery" />
      <asp:TextBox ID="txtQuery" runat="server" ReadOnly="true" />
      <asp:Label ID="lblQueryDesc" runat="server" Text="Query Description" AssociatedControlID="txtQueryDesc" />
      <asp:TextBox ID="txtQueryDesc" runat="server" />
      <asp:ImageButton ID="btnSave" runat="server" ImageUrl="~/_layouts/SearchLiterature/save.png" AlternateText="Save" OnClick="btnSave_Click" />
      <asp:ImageButton ID="btnCancel" runat="server" ImageUrl="~/_layouts/SearchLiterature/cancel.png" AlternateText="Cancel" OnClick="btnCancel_Click" />
    </asp:Panel>
  </asp:View>
</asp:MultiView>
