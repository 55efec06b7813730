/*
 * Pairs a waiting order with DevMode bytes, schema and borderless flag.
 */
using System.Runtime.CompilerServices;

namespace BeltaLix.Order;

public record WinPrintWaitingOrder(WaitingOrder WaitingOrder, byte[] DevMode, int Schema, bool BorderLess);
