/*
 * Immutable record pairing a printer's id and name with its model's id, model text and enum value.
 */
using BeltaLix.Enums;

namespace BeltaLix.Data;

public record PrinterItem(Guid PrinterId,
      Guid PrinterModelId,
      string PrinterName,
      string PrinterModel,
      PrinterModelEnum PrinterModelEnum);
