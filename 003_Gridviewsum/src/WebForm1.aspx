<%@ Page Language="C#" Inherits="Gridviewsum.WebForm1" %>
<head runat="server"><title>Items</title></head>
<form id="form1" runat="server">
    <asp:GridView ID="GridItem" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="3" ShowFooter="true"
        OnPageIndexChanging="GridItem_PageIndexChanging" OnRowDataBound="GridItem_RowDataBound">
        <Columns>
            <asp:BoundField DataField="Name" HeaderText="Item" />
            <asp:TemplateField HeaderText="Price">
                <ItemTemplate><asp:Label ID="lblPrice" runat="server" Text='<%# Eval("Price") %>' /></ItemTemplate>
                <FooterTemplate>Page sum: <asp:Label ID="lblTotal" runat="server" /> Total: <asp:Label ID="lblTotalPrice" runat="server" /></FooterTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</form>
