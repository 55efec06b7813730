/*
 * Groups paper, ink cartridge and maintenance tank information into one struct value; code outside
 * the struct can read the three properties but not assign them.
 */
using D700D800Wrapper.Common;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace D700D800Wrapper.Define.D700
{
    public struct PSM_INFO_PACK1
    {
        public PSM_INFO_PAPER InfoPaper { get; private set; }

        public PSM_INFO_INKCARTRIDGE InfoInkCartridge { get; private set; }

        public PSM_INFO_MAINTENANCETANK InfoMaintenanceTank { get; private set; }
    }
}
