/*
 * Like PACK1 in this namespace but with PSM_INFO_PAPER_2 for paper; it declares the same member
 * and type names as PACK2 in the D700 namespace, with the same read-only properties.
 */
using D700D800Wrapper.Common;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace D700D800Wrapper.Define.D8001000
{
    public struct PSM_INFO_PACK2
    {
        public PSM_INFO_PAPER_2 InfoPaper { get; private set; }

        public PSM_INFO_INKCARTRIDGE InfoInkCartridge { get; private set; }

        public PSM_INFO_MAINTENANCETANK InfoMaintenanceTank { get; private set; }
    }
}
