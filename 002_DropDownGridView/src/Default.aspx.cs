/*
 * Shows a drop-down of managers and, when one is picked, fills a grid with the employees who
 * report to that manager. On the first request, managers are loaded from the EmployeeTeam table
 * and bound to the list, with a prompt item placed first. Changing the selection converts the
 * chosen value to an integer and runs a parameterized query on Manager_ID. Both queries share one
 * connection field, which each adapter's Fill opens and closes itself.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls;

namespace DropDownGridView
{
    public class Default : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected DropDownList ddlManager;
        protected GridView GridViewEmployee;

        /// <summary>
        /// Created once per page instance from the EMPCON connection string and never opened
        /// explicitly here.
        /// </summary>
        SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["EMPCON"].ConnectionString);

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's selection; rebinding on postback
            // would replace the items before SelectedIndexChanged runs.
            if (!Page.IsPostBack)
            {
                BindAllManagerDropDown();
            }
        }

        //Bind the DropDownList with all Managers
        protected void BindAllManagerDropDown()
        {
            SqlCommand dCmd = new SqlCommand();
            SqlDataAdapter dDa = new SqlDataAdapter();
            DataTable tblEmployee = new DataTable();
            try
            {
                dCmd = new SqlCommand("Select * from EmployeeTeam WHERE IsManager=1", con);
                dDa.SelectCommand = dCmd;
                dDa.Fill(tblEmployee);
                ddlManager.DataSource = tblEmployee;
                ddlManager.DataTextField = "Name";
                ddlManager.DataValueField = "Employee_Id";
                ddlManager.DataBind();
                // Inserted after DataBind so binding does not remove it; its value is its own
                // text, so choosing it makes Convert.ToInt32 throw.
                ddlManager.Items.Insert(0, "-- Select Manager --");
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                dCmd.Dispose();
                dDa.Dispose();
                tblEmployee.Clear();
                tblEmployee.Dispose();
            }
        }

        //SelectedIndexChanged Event of DropDownList Control
        protected void ddlManager_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting the prompt raises a FormatException that is swallowed, leaving the grid
            // showing its previous rows.
            try
            {
                //If Manager Selected
                int managerID = Convert.ToInt32(ddlManager.SelectedValue);
                BindManagerEMPLOYEE(managerID);
            }
            catch (FormatException)
            {
            }
        }

        /// <summary>
        /// bind all the employee reporting to selected manager
        /// </summary>
        /// <param name="managerID">ID of employee selected manager</param>
        private void BindManagerEMPLOYEE(int managerID)
        {
            DataTable tblManagerEmployee = new DataTable();
            SqlDataAdapter dDa = new SqlDataAdapter();
            try
            {
                SqlCommand dCmd = new SqlCommand("select *  from EmployeeTeam where Manager_ID=@ManagerID ", con);
                // A typed Int parameter keeps the ID out of the SQL text.
                dCmd.Parameters.Add("@ManagerID", SqlDbType.Int).Value = managerID;
                dDa.SelectCommand = dCmd;
                dDa.Fill(tblManagerEmployee);
                if (tblManagerEmployee.Rows.Count > 0)
                {
                    GridViewEmployee.DataSource = tblManagerEmployee;
                    GridViewEmployee.DataBind();
                }
                else
                {
                    // Binding null with no matching rows still clears the previous manager's
                    // employees from the grid.
                    GridViewEmployee.DataSource = null;
                    GridViewEmployee.DataBind();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The grid copied its rows during DataBind, so clearing the table afterwards
                // leaves the displayed output intact.
                tblManagerEmployee.Clear();
                tblManagerEmployee.Dispose();
                dDa.Dispose();
            }
        }
    }
}
