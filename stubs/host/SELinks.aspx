<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="SELinks.SE_Links" Assembly="SELinks" %>
<html>
<head><title>SE Links</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:SE_Links runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
