<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="Disclaimer.Disclaimer" Assembly="Disclaimer" %>
<html>
<head><title>Disclaimer</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:Disclaimer runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
