/*
 * Describes a printer model by its enum value and unique name, along with the media defined for
 * it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using BeltaLix.Data;

namespace SldData2;

[Index(nameof(ModelName), IsUnique = true)]
public class PrinterModel
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public PrinterModelEnum Model { get; set; }
    public string ModelName { get; set; }
    public ICollection<Media> Medias { get; set; }
}
