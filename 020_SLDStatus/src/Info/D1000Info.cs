/*
 * Reads a printer's paper sources through the PSM SDK and turns them into the app's own shapes.
 * Each reader makes two SDK calls. The first, with no buffer, asks how many bytes are needed, and
 * the second fills an array sized from that answer. One public path gives InfoPaper entries plus
 * an error string, and the other gives D1000Papersource copies of the raw SDK records.
 */
using D700D800Wrapper;
using D700D800Wrapper.Common;
using D700D800Wrapper.D800D1000D500;
using BeltaLix.Enums;
using System;
using System.Collections.Generic;
using PSM_INFO_ID = D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_INFO_ID;
using PSMERROR = D700D800Wrapper.Common.PSMSDKCommonDefines.PSMERROR;
using PSM_INFO_PAPERSOURCE = D700D800Wrapper.Define.D8001000.PSM_INFO_PAPERSOURCE;
using PSM_PAPERSOURCE_TYPE = D700D800Wrapper.Define.D8001000.PSM_PAPERSOURCE_TYPE;

namespace SLDStatus.Info;

public static class D1000Info
{
    #region D1000
    public static string GetD1000PaperSourceInfo(IntPtr printerHandle, out IList<InfoPaper> infopapers)
    {
        IntPtr pSizeNeeded = IntPtr.Zero;
        // A null buffer with length 0 makes this a size query: the SDK writes the needed byte
        // count into pSizeNeeded, and only the second call reads real data.
        var retinfo = PSMSDKLib.PSM_GetPaperSources(printerHandle, PSM_INFO_ID.PSM_INFO_ID_PAPERSOURCE_INFO, null, 0, ref pSizeNeeded);
        uint numNeeded = (uint)pSizeNeeded;
        // The entry count is the byte count divided by 60 with the remainder dropped. For example,
        // 180 bytes gives 3 entries, and anything under 60 gives an empty array, so nothing is
        // converted.
        uint papersourceCount = numNeeded / 60;
        var outPrinterInfo = new PSM_INFO_PAPERSOURCE[papersourceCount];

        var error = PSMSDKLib.PSM_GetPaperSources(printerHandle, PSM_INFO_ID.PSM_INFO_ID_PAPERSOURCE_INFO, outPrinterInfo, numNeeded, ref pSizeNeeded);
        infopapers = ConvertPaper(outPrinterInfo);
        // Only the second call's error becomes the returned string, and infopapers is built from
        // the array whatever that error is.
        return StatusHelper.GetError(error);
    }
    /// <summary>
    /// A field-for-field copy of the SDK paper-source record, nPaperSize included, for callers that
    /// want the raw values instead of InfoPaper.
    /// </summary>
    public struct D1000Papersource
    {
        public PSM_PAPERSOURCE_TYPE ePaperSource;
        public Boolean bPaperRemain;
        public int nPaperRemain;
        public int nPaperType;
        public int nPaperSize;
        public int nPaperWidth;
        public int nPaperLength;
    }
    public static IList<D1000Papersource> GetD1000PaperSources(IntPtr printerHandle)
    {
        IList<D1000Papersource> papersources = new List<D1000Papersource>();
        // The out argument is an array, so this binds to the private overload; the PSMERROR it
        // returns is not looked at here.
        GetD1000PaperSourceInfo(printerHandle, out PSM_INFO_PAPERSOURCE[] PaperSources);

        foreach(var paperSource in PaperSources)
        {
            var src = new D1000Papersource()
            {
                bPaperRemain = paperSource.bPaperRemain,
                ePaperSource = paperSource.ePaperSource,
                nPaperLength = paperSource.nPaperLength,
                nPaperRemain = paperSource.nPaperRemain,
                nPaperSize = paperSource.nPaperSize,
                nPaperType = paperSource.nPaperType,
                nPaperWidth = paperSource.nPaperWidth,
            };
            papersources.Add(src);
        }
        return papersources;
    }
    private static PSMERROR GetD1000PaperSourceInfo(IntPtr printerHandle, out PSM_INFO_PAPERSOURCE[] outPrinterInfo)
    {
        IntPtr pSizeNeeded = IntPtr.Zero;
        var retinfo = PSMSDKLib.PSM_GetPaperSources(printerHandle, PSM_INFO_ID.PSM_INFO_ID_PAPERSOURCE_INFO, null, 0, ref pSizeNeeded);
        uint numNeeded = (uint)pSizeNeeded;
        uint papersourceCount = numNeeded / 60;
        outPrinterInfo = new PSM_INFO_PAPERSOURCE[papersourceCount];
        return PSMSDKLib.PSM_GetPaperSources(printerHandle, PSM_INFO_ID.PSM_INFO_ID_PAPERSOURCE_INFO, outPrinterInfo, numNeeded, ref pSizeNeeded);
    }
    private static MediaSource GetMediaSource(PSM_PAPERSOURCE_TYPE type)
    {
        // ROLL3 maps to Roll2 and ROLL1 to Roll1; every other source type ends as Roll.
        switch (type)
        {
            case PSM_PAPERSOURCE_TYPE.PSM_PAPERSOURCE_TYPE_PAPER_ROLL3:
                return MediaSource.Roll2;
            case PSM_PAPERSOURCE_TYPE.PSM_PAPERSOURCE_TYPE_PAPER_ROLL1:
                return MediaSource.Roll1;

            default:
                if ((int)type == 541)
                {
                    return MediaSource.Roll;
                }
                return MediaSource.Roll;
        }
    }
    /// <summary>
    /// Builds one InfoPaper per SDK record in array order. Width and length are copied as the SDK
    /// gives them, with no scaling, and nPaperSize is not carried over.
    /// </summary>
    private static IList<InfoPaper> ConvertPaper(PSM_INFO_PAPERSOURCE[] outPrinterInfo)
    {
        List<InfoPaper> infoPapers = new List<InfoPaper>();
        foreach (var paper in outPrinterInfo)
        {
            var infoPaper = new InfoPaper();
            infoPaper.MediaSource = GetMediaSource(paper.ePaperSource);
            infoPaper.PaperRemaining = paper.nPaperRemain;
            infoPaper.PaperWidthMmx10 = paper.nPaperWidth;
            infoPaper.PaperType = paper.nPaperType;
            infoPaper.PaperLengthMmx10 = paper.nPaperLength;
            infoPapers.Add(infoPaper);
        }
        return infoPapers;
    }

    #endregion
}
