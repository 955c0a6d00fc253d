using Microsoft.EntityFrameworkCore;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Common.Utils;

namespace Secure.Auth.Suite.Common.Data
{
    /// <summary>
    /// Absent from the first commit: the app's local SQLite database (file Constants.DB_NAME in the app data folder),
    /// written from its callers. isTracking turns change tracking on for queries; auditRequired stamps the
    /// created/modified times of the rows saved.
    /// </summary>
    public class SASDbContext : DbContext
    {
        private readonly bool _auditRequired;

        public DbSet<Account> Accounts { get; set; }
        public DbSet<Models.Data.Device> Devices { get; set; }
        public DbSet<Certificate> Certificates { get; set; }
        public DbSet<Profile> Profiles { get; set; }
        public DbSet<Models.Data.Attribute> DeviceAttributes { get; set; }

        public SASDbContext(bool isTracking = false, bool auditRequired = false)
        {
            _auditRequired = auditRequired;
            ChangeTracker.QueryTrackingBehavior = isTracking ? QueryTrackingBehavior.TrackAll : QueryTrackingBehavior.NoTracking;
            Database.EnsureCreated();
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            optionsBuilder.UseSqlite($"Data Source={Path.Combine(folder, Constants.DB_NAME)}");
        }

        public override int SaveChanges()
        {
            if (_auditRequired)
            {
                DateTime now = DateTime.UtcNow;
                foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Added || e.State == EntityState.Modified))
                {
                    if (entry.State == EntityState.Added && entry.Metadata.FindProperty("CreatedTime") != null)
                        entry.Property("CreatedTime").CurrentValue = now;
                    if (entry.Metadata.FindProperty("ModifiedTime") != null)
                        entry.Property("ModifiedTime").CurrentValue = now;
                }
            }
            return base.SaveChanges();
        }
    }
}
