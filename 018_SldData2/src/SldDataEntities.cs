/*
 * An Entity Framework Core context over the SQLite file whose path the constructor receives, with
 * one table for each DbSet, from printer models and printers to hot-folder rules.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace SldData2;

/// <summary>
/// The SLDController database (SldControllerData3.db) on SQLite. A new file gets its schema when
/// the context is created.
/// </summary>
public class SldDataEntities : DbContext
{
    private readonly string _dataFile;

    public SldDataEntities(string dataFile)
    {
        // Set before EnsureCreated, because that first use of the database runs OnConfiguring,
        // which builds its connection string from this path.
        _dataFile = dataFile;
        Database.EnsureCreated();
    }

    public DbSet<PrinterModel> PrinterModels { get; set; }
    public DbSet<Printer> Printers { get; set; }
    public DbSet<Media> Medias { get; set; }
    public DbSet<Source> Sources { get; set; }
    public DbSet<PrinterSourceMediaLookup> PrinterSourceMediaLookups { get; set; }
    public DbSet<ColorManagement> ColorManagements { get; set; }
    public DbSet<Setting> Settings { get; set; }
    public DbSet<HotfolderSetting> HotfolderSettings { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = _dataFile }.ToString());
    }
}
