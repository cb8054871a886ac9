<%@ Control Language="C#" Inherits="SummonSearch.Summon_Search.Summon_SearchUserControl, SummonSearch" %>
<iframe id="frame1" runat="server" width="100%" height="600" frameborder="0"></iframe>
