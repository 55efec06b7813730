using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SldData2;

namespace ObveDex;

/// <summary>
/// The SLDConnector database (sldData.db) on SQLite: settings, printers and the kiosk settings. A
/// new file gets its schema when the context is created.
/// </summary>
public class SldDataEntities : DbContext
{
    public const string DbFile = "sldData.db";

    private readonly string _dataFile;

    public SldDataEntities(string dataFile)
    {
        _dataFile = dataFile;
        Database.EnsureCreated();
    }

    public DbSet<Setting> Settings { get; set; }
    public DbSet<PrinterModel> PrinterModels { get; set; }
    public DbSet<Printer> Printers { get; set; }
    public DbSet<RalrenoKioskSettings> RalrenoKioskSettings { get; set; }
    public DbSet<RalrenoKioskFolder> RalrenoKioskFolders { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = _dataFile }.ToString());
    }

    /// <summary>
    /// This database keeps no media, sources or lookups.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PrinterModel>().Ignore(p => p.Medias);
        modelBuilder.Entity<Printer>().Ignore(p => p.PrinterMediaSourceLookups);
    }
}
