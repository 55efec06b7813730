/*
 * Holds one named setting as a string value, keyed by a Guid.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace SldData2;

public class Setting
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }

    public string SettingName { get; set; }

    public string Value { get; set; }
}
