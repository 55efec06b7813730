/*
 * Data holders for consumable levels and paper details, shaped from the SDK's pack-1 structure.
 */
using System;
using D700D800Wrapper.Define.D700;
using BeltaLix.Enums;

namespace GarveVex;

public class InfoPack1
{
    public Int32 TotalPrints;
    public InfoPaper InfoPaper = null!;
    public Int32 MaintTankRemaining;
    public Int32[] InkRemaining = Array.Empty<Int32>();
}

public class InfoPaper
{
    public MediaSource MediaSource;
    public Int32 PaperType;
    public Int32 PaperRemaining;
    public Int32 PaperWidth;
}
