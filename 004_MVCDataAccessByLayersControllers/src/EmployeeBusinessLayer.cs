/*
 * Reads and writes the Employee table over ADO.NET, using the connection string named DBCS. Each
 * read and each write opens its own connection and disposes it before returning, so calls share no
 * connection state. The three write methods all go through Execute, which binds the same three
 * parameters for every statement.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;

namespace BusinessLayer
{
    public class EmployeeBusinessLayer
    {
        /// <summary>
        /// This is read when the object is constructed. If DBCS is missing from configuration, the
        /// indexer gives null and construction throws before any query runs.
        /// </summary>
        string connectionString = ConfigurationManager.ConnectionStrings["DBCS"].ConnectionString;

        /// <summary>
        /// Runs the query again on every get and returns a fully built list. Callers see the table
        /// as it is at that moment and can enumerate the result repeatedly without another round
        /// trip.
        /// </summary>
        public IEnumerable<Employee> Employees
        {
            get
            {
                List<Employee> employees = new List<Employee>();
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand cmd = new SqlCommand("SELECT EmployeeID, Name, City FROM Employee", con);
                    con.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Name and City go through ToString, so a database NULL arrives as an
                        // empty string. EmployeeID is cast directly and needs a non-null int
                        // column.
                        employees.Add(new Employee { EmployeeID = (int)rdr["EmployeeID"], Name = rdr["Name"].ToString(), City = rdr["City"].ToString() });
                    }
                }
                return employees;
            }
        }

        public void AddEmployee(Employee employee)
        {
            Execute("INSERT INTO Employee (Name, City) VALUES (@Name, @City)", employee);
        }

        public void UpdateEmployee(Employee employee)
        {
            Execute("UPDATE Employee SET Name = @Name, City = @City WHERE EmployeeID = @EmployeeID", employee);
        }

        public void DeleteEmployee(int id)
        {
            // Only the ID is used by this statement. Execute still binds the blank Name and City,
            // as empty strings.
            Execute("DELETE FROM Employee WHERE EmployeeID = @EmployeeID", new Employee { EmployeeID = id });
        }

        void Execute(string sql, Employee employee)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                SqlCommand cmd = new SqlCommand(sql, con);
                cmd.Parameters.AddWithValue("@EmployeeID", employee.EmployeeID);
                // A null is replaced by an empty string because a parameter whose value is null
                // counts as not supplied, and the command would fail.
                cmd.Parameters.AddWithValue("@Name", employee.Name ?? "");
                cmd.Parameters.AddWithValue("@City", employee.City ?? "");
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }
    }
}
