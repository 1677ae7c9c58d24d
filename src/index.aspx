<%@ Page Language="C#" %>
<%= Session["branchna"] %> <%= Session["branchid"] %>
