<%-- Stand-in host page: places one web part in the stand-in zone, as a SharePoint page would. --%>
<%@ Page Language="C#" %>
<%@ Register TagPrefix="Part" Namespace="CreatePersonalSite.Create_Personal_Site" Assembly="CreatePersonalSite" %>
<html>
<head><title>Create Personal Site</title></head>
<body>
<form runat="server">
<asp:ScriptManager runat="server" />
<WebPartPages:WebPartZone runat="server" ID="Zone"><Part:Create_Personal_Site runat="server" ID="Part" /></WebPartPages:WebPartZone>
</form>
</body>
</html>
