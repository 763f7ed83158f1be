<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Refix.Repository.ViewModels.BrowseEntry>>" %>
<!DOCTYPE html>
<html>
<head><title>Refix repository</title></head>
<body>
  <h1>Refix repository</h1>
  <p><%= Html.ActionLink("Summary", "Summary", "Home") %></p>
  <ul>
  <% foreach (var entry in Model) { %>
    <li class="<%= Html.Encode(entry.Icon) %>">[<%= Html.Encode(entry.Icon) %>] <a href="<%= entry.Url %>"><%= Html.Encode(entry.Label) %></a>
    <% if (entry.CanUpload) { %> <a href="<%= entry.UploadUrl %>">upload</a><% } %></li>
  <% } %>
  </ul>
</body>
</html>
