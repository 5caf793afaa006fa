<%@ Page Language="C#" Inherits="TreeView.WebForm1" %>
<head runat="server"><title>States and cities</title></head>
<form id="form1" runat="server">
    <asp:TreeView ID="tview" runat="server" />
</form>
