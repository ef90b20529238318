<%@ Page Language="C#" %>
visits: <%= Session["visits"] = (int)(Session["visits"] ?? 0) + 1 %>
