<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="RDS.ResearchDataStore" Assembly="RDS" %>
<html>
<head><title>Research Data Store</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:ResearchDataStore runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
