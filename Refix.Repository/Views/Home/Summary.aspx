<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<List<Refix.Repository.ViewModels.SummaryEntry>>" %>
<!DOCTYPE html>
<html>
<head><title>Refix repository summary</title></head>
<body>
  <h1>Summary</h1>
  <table>
    <tr><th>Component</th><th>Versions</th><th>Highest version</th><th>Local revision</th><th>Remote revision</th></tr>
  <% foreach (var entry in Model) { %>
    <tr><td><%= Html.Encode(entry.Component) %></td><td><%= entry.VersionCount %></td><td><%= Html.Encode(entry.MaximumVersion) %></td><td><%= entry.LocalRevision %></td><td><%= entry.RemoteRevision %></td></tr>
  <% } %>
  </table>
</body>
</html>
