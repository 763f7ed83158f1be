<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<Refix.Repository.ViewModels.LogOnModel>" %>
<!DOCTYPE html>
<html>
<head><title>Log on</title></head>
<body>
  <h1>Log on</h1>
  <% using (Html.BeginForm()) { %>
    <%= Html.ValidationSummary(true) %>
    <p><%= Html.LabelFor(m => m.UserName) %> <%= Html.TextBoxFor(m => m.UserName) %> <%= Html.ValidationMessageFor(m => m.UserName) %></p>
    <p><%= Html.LabelFor(m => m.Password) %> <%= Html.PasswordFor(m => m.Password) %> <%= Html.ValidationMessageFor(m => m.Password) %></p>
    <p><%= Html.CheckBoxFor(m => m.RememberMe) %> <%= Html.LabelFor(m => m.RememberMe) %></p>
    <p><input type="submit" value="Log on" /></p>
  <% } %>
</body>
</html>
