<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="MetaSearch.Search_Literature" Assembly="MetaSearch" %>
<html>
<head><title>Search Literature</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:Search_Literature runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
