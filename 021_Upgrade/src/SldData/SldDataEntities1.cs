/*
 * Maps the version 1 SQLite file with Entity Framework Core: a context with two tables and the two
 * row classes it reads, each keyed by a Guid Id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BeltaLix.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace SldData.SldData1;

/// <summary>
/// The version 1 database: hot-folder lookup rules and settings only. The upgrade reads it.
/// </summary>
public class SldDataEntities1 : DbContext
{
    /// <summary>
    /// The default file name; the constructor still opens whatever path it is given.
    /// </summary>
    public const string DataFile = "SldControllerData.db";

    private readonly string _dataFile;

    public SldDataEntities1(string dataFile)
    {
        // Stored before EnsureCreated, whose first use of the database runs OnConfiguring with
        // this path.
        _dataFile = dataFile;
        Database.EnsureCreated();
    }

    public DbSet<HotfolderSetting> HotfolderSettings { get; set; }
    public DbSet<Setting> Settings { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = _dataFile }.ToString());
    }
}

public class HotfolderSetting
{
    /// <summary>
    /// When EnsureCreated makes the table, this sets the declared type of the Id column.
    /// </summary>
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public string? FolderName { get; set; }
    public double WidthIn { get; set; }
    public double LengthIn { get; set; }
    public int? MediaNumber { get; set; }
    public int? Border { get; set; }
    public IndexIdPrint IndexIdPrint { get; set; }
    public string? Printer { get; set; }
}

public class Setting
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public string? SettingName { get; set; }
    public string? Value { get; set; }
}
