<%@ Control Language="C#" Inherits="Disclaimer.Disclaimer.DisclaimerUserControl, Disclaimer" %>
<asp:Label ID="lblResults" runat="server" />
<div id="divPageContent" runat="server"></div>
