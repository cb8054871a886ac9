<%@ Control Language="C#" Inherits="RDS.ResearchDataStore.ResearchDataStoreUserControl, RDS" %>
<asp:HyperLink ID="hlkUrl" runat="server" Target="_blank" />
