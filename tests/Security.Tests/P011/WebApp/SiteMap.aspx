<%@ Page Language="C#" EnableSessionState="False" %>
<%= SiteMap.Provider.GetType().Name %>: <%= SiteMap.RootNode.Title %><% foreach (SiteMapNode node in SiteMap.RootNode.ChildNodes) { %> / <%= node.Title %> <%= node.Url %><% } %>
