<%@ Application Language="C#" Inherits="Enterprise.MvcApplication" %>
