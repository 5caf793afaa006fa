<%@ Page Language="C#" Inherits="DropDownGridView.Default" %>
<head runat="server"><title>Managers and their teams</title></head>
<form id="form1" runat="server">
    <asp:DropDownList ID="ddlManager" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlManager_SelectedIndexChanged" />
    <asp:GridView ID="GridViewEmployee" runat="server" />
</form>
