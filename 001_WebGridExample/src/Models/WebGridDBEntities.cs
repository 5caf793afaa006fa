/*
 * Entity Framework context connecting via the named WebGridDBEntities configuration entry;
 * OnModelCreating throws, so the model must come from that entry's mapping rather than code-first
 * conventions.
 */
namespace WebGridExample.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class WebGridDBEntities : DbContext
    {
        public WebGridDBEntities()
            : base("name=WebGridDBEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Employee> Employee { get; set; }
    }
}
