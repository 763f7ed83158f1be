<%@ Application Inherits="Refix.Repository.MvcApplication" Language="C#" %>
