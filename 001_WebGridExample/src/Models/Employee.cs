/*
 * Entity holding one employee row; MobileNo may be null.
 */
namespace WebGridExample.Models
{
    using System;
    
    public partial class Employee
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        public Nullable<long> MobileNo { get; set; }
    }
}
