/*
 * An employee record: model validation rejects an empty Name or City, while EmployeeID is not
 * checked.
 */
using System.ComponentModel.DataAnnotations;

namespace BusinessLayer
{
    public class Employee
    {
        public int EmployeeID { get; set; }
        [Required]
        public string Name { get; set; }
        [Required]
        public string City { get; set; }
    }
}
