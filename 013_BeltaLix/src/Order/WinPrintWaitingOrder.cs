using System.Runtime.CompilerServices;
using RegionData;
using BelnezoPrnData;
using BelnezoPrnData.Flickr;
using BelnezoPrnData.Models;
using BelnezoSftData;

namespace BeltaLix.Order;

/// <summary>
/// Pairs a waiting order with printer settings, size and borderless choice.
/// </summary>
public record WinPrintWaitingOrder(WaitingOrder WaitingOrder, byte[] DevMode, int Schema, bool BorderLess);
