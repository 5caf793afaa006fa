/*
 * A web page that loads every row of the Item table into the GridItem grid and shows two totals in
 * its footer: the sum of the prices on the visible page, and the total of the third column across
 * all rows. The grand total is computed on the first bind and kept in view state. The page sum
 * builds up in a field as each data row is bound, and the footer row is bound after those rows.
 * Changing page sets the new index and rebinds the whole table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace Gridviewsum
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        private String connection = "Data Source=.; Initial Catalog=gridview; User id=sa;password=YOUR_PASSWORD;";
        /// <summary>
        /// Page_Sum starts at zero on each request, so it only counts the rows bound during the
        /// current request.
        /// </summary>
        decimal Page_Sum;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding happens only on the first load; a page change rebinds through its own
            // handler.
            if (!IsPostBack)
            {
                BindItemList();
            }
        }
        private void BindItemList()
        {
            string CommandText = "SELECT * FROM Item";
            using (SqlConnection cn = new SqlConnection(connection))
            using (SqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandText = CommandText;
                cn.Open();
                /* Create a new data table */
                DataTable dt = new DataTable();

                /* Use the SqlDataAdapter to populate the data table */
                SqlDataAdapter ad = new SqlDataAdapter();
                ad.SelectCommand = cmd;
                ad.Fill(dt);

                /* Compute the overall total only once and keep it in the view state. */
                if (this.ViewState["TotalPrice"] == null)
                {
                    decimal TotalPrice = 0;
                    for (int i = 0; i <= dt.Rows.Count - 1; i++)
                    {
                        TotalPrice = TotalPrice + dt.Rows[i].Field<decimal>(2);
                    }
                    // For example, prices of 10, 20 and 5 store 35, and later binds skip this
                    // loop.
                    this.ViewState["TotalPrice"] = TotalPrice;
                }

                /* Now you can use this data table as the data source */
                GridItem.DataSource = dt;
                GridItem.DataBind();
            }
        }
        protected void GridItem_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The index must be set before rebinding so the grid renders the requested page.
            GridItem.PageIndex = e.NewPageIndex;
            BindItemList();
        }
        protected void GridItem_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                Label lblPrice = (Label)e.Row.FindControl("lblPrice");
                // The label text must parse as a decimal in the current culture.
                Page_Sum += decimal.Parse(lblPrice.Text);
            }
            if (e.Row.RowType == DataControlRowType.Footer)
            {
                // When the prices on the current page add up to zero, both footer labels are left
                // unset.
                if (this.ViewState["TotalPrice"] != null && Page_Sum != 0)
                {
                    Label lblTotal = (Label)e.Row.FindControl("lblTotal");
                    lblTotal.Text = Page_Sum.ToString();
                    Label lblTotalPrice = (Label)e.Row.FindControl("lblTotalPrice");
                    lblTotalPrice.Text = this.ViewState["TotalPrice"].ToString();
                }
            }
        }
    }
}
