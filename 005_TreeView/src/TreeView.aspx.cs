/*
 * On the first request only, one batched query loads states and cities, links them by S_Id and
 * fills tview with one node per state holding its cities as children.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web.UI.WebControls;
namespace TreeView
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Page.IsPostBack == false)
            {
               string constring = ConfigurationManager.ConnectionStrings["connstring"].ConnectionString;
               SqlConnection con = new SqlConnection(constring);
               try
               {
                   string Sqlstring = "Select * from IN_State", SqlString1 = "Select * from IN_City";
                   // Joining both SELECTs with a semicolon lets a single Fill return two result
                   // tables, in statement order.
                   string Query1 = Sqlstring + ";" + SqlString1;
                   DataSet ds = new DataSet();
                   SqlDataAdapter adapter = new SqlDataAdapter(Query1, con);
                   adapter.Fill(ds);
                   // Fill names the tables Table and Table1, so they are renamed before the
                   // relation looks them up by name.
                   ds.Tables[0].TableName = "IN_State";
                   ds.Tables[1].TableName = "IN_City";

                   // The relation adds constraints by default, so duplicate state S_Id values or a
                   // city S_Id with no matching state make Add throw.
                   DataRelation relation = new DataRelation("StateCity", ds.Tables["IN_State"].Columns["S_Id"], ds.Tables["IN_City"].Columns["S_Id"]);
                   ds.Relations.Add(relation);
                   foreach (DataRow row in ds.Tables["IN_State"].Rows)
                   {
                       TreeNode pnode = new TreeNode();
                       pnode.Text = row["S_Name"].ToString();
                       pnode.Value = row["S_Id"].ToString();
                       tview.Nodes.Add(pnode);
                       // A state without matching cities yields no rows and stays a leaf node.
                       foreach (DataRow datarow in row.GetChildRows("StateCity"))
                       {
                           TreeNode node = new TreeNode();
                           node.Text = datarow["C_Name"].ToString();
                           node.Value = datarow["C_Id"].ToString();
                           pnode.ChildNodes.Add(node);
                       }
                   }
               }
               finally
               {
                   // Disposing in finally frees the connection even when filling or building the
                   // tree throws.
                   if (con != null) con.Dispose();
               }
            }
        }
    }
}
