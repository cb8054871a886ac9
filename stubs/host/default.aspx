<%-- Stand-in host page: each site collection's home, with links to the part pages. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<html>
<head><title>Home</title></head>
<body>
<h1><%= HttpUtility.HtmlEncode(SPContext.Current.Site.Url) %></h1>
<p>Signed in as <%= HttpUtility.HtmlEncode(User.Identity.Name) %></p>
<ul>
<% foreach (string name in new[] { "SearchLiterature", "SELinks", "SummonSearch", "Disclaimer", "ResearchDataStore", "CreatePersonalSite" }) { %>
<li><a href="<%= SPContext.Current.Site.Url + "/" + name + ".aspx" %>"><%= name %></a></li>
<% } %>
</ul>
</body>
</html>
