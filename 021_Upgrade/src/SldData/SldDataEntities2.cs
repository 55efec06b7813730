/*
 * Maps the version 2 SQLite file with Entity Framework Core: a context with eight tables and their
 * row classes. Printer, Media and Source each point at a PrinterModel through a Guid
 * PrinterModelId and a navigation property, MediaSourceLookup pairs a Media with a Source, and
 * ColorManagement pairs a Printer with a Media and an ICC profile URL. As in version 1, the
 * constructor stores the path and then has EnsureCreated build the schema when the file has none.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BeltaLix.Data;
using BeltaLix.Enums;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace SldData.SldData2;

/// <summary>
/// The version 2 database. Sources and media belong to a printer model, and the media/source
/// lookups name no printer. The upgrade reads it.
/// </summary>
public class SldDataEntities2 : DbContext
{
    /// <summary>
    /// The default file name; the constructor opens whatever path it is given.
    /// </summary>
    public const string DataFile = "SldControllerData2.db";

    private readonly string _dataFile;

    public SldDataEntities2(string dataFile)
    {
        // Must come before EnsureCreated, which runs OnConfiguring and so needs the path.
        _dataFile = dataFile;
        Database.EnsureCreated();
    }

    public DbSet<HotfolderSetting> HotfolderSettings { get; set; }
    public DbSet<PrinterModel> PrinterModels { get; set; }
    public DbSet<Printer> Printers { get; set; }
    public DbSet<Media> Medias { get; set; }
    public DbSet<Source> Sources { get; set; }
    public DbSet<MediaSourceLookup> MediaSourceLookups { get; set; }
    public DbSet<ColorManagement> ColorManagements { get; set; }
    public DbSet<Setting> Settings { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = _dataFile }.ToString());
    }
}

/// <summary>
/// Same columns as the version 1 HotfolderSetting in SldData.SldData1.
/// </summary>
public class HotfolderSetting
{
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

public class PrinterModel
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public PrinterModelEnum Model { get; set; }
    public string? ModelName { get; set; }
}

public class Printer
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterModelId { get; set; }
    public PrinterModel? PrinterModel { get; set; }
    public string? PrinterName { get; set; }
}

public class Media
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterModelId { get; set; }
    public PrinterModel? PrinterModel { get; set; }
    public int MediaNumber { get; set; }
    public string? MediaName { get; set; }
}

public class Source
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterModelId { get; set; }
    public PrinterModel? PrinterModel { get; set; }
    public short SourceNumber { get; set; }
    public string? SourceName { get; set; }
    public MediaSource MediaSource { get; set; }
}

public class MediaSourceLookup
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid MediaId { get; set; }
    /// <summary>
    /// Set to null! only to quiet nullable warnings; Entity Framework leaves it null unless the
    /// query loads it, for instance with Include.
    /// </summary>
    public Media Media { get; set; } = null!;
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid SourceId { get; set; }
    public Source Source { get; set; } = null!;
}

public class ColorManagement
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    /// <summary>
    /// PrinterId and MediaId are both non-nullable, so each row must name an existing printer and
    /// an existing medium.
    /// </summary>
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterId { get; set; }
    public Printer? Printer { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid MediaId { get; set; }
    public Media? Media { get; set; }
    public string? IccProfileUrl { get; set; }
}

public class Setting
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public string? SettingName { get; set; }
    public string? Value { get; set; }
}
