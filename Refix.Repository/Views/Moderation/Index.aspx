<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<IEnumerable<Refix.Repository.ViewModels.PendingUpload>>" %>
<!DOCTYPE html>
<html>
<head><title>Pending uploads</title></head>
<body>
  <h1>Pending uploads</h1>
  <table>
    <tr><th>Component</th><th>Version</th><th>Uploader</th><th></th></tr>
  <% foreach (var upload in Model) { %>
    <tr><td><%= Html.Encode(upload.ComponentName) %></td><td><%= Html.Encode(upload.Version) %></td><td><%= Html.Encode(upload.Uploader) %></td>
      <td><%= Html.ActionLink("Approve", "Approve", new { identifier = upload.Identifier }) %>
        <%= Html.ActionLink("Reject", "Reject", new { identifier = upload.Identifier }) %>
        <%= Html.ActionLink("Download", "Download", new { identifier = upload.Identifier }) %></td></tr>
  <% } %>
  </table>
</body>
</html>
