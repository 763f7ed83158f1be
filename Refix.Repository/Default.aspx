<%@ Page Language="C#" Inherits="Refix.Repository.DefaultPage" %>
