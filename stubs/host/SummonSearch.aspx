<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="SummonSearch.Summon_Search" Assembly="SummonSearch" %>
<html>
<head><title>Summon Search</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:Summon_Search runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
