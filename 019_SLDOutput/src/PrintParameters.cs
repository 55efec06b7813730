/*
 * Positional records with value-based equality that group the settings passed for one print job;
 * the index settings sit in their own record held by PrintParameters.
 */
using System;
using BeltaLix.Enums;
using PrinterMedia=BeltaLix.PrinterMedia.PrinterDetail;
using GarveVex;

namespace SLDOutput;
public record PrintParameters(
	string Sender, 
	Guid SplitOrderId, 
	ISldPrintController SldPrintController, 
	PrinterMedia PrinterDetail, 
	int PageWidthMmx10,
	int Media,
	SLDPrintQuality SldQuality,
	double MaxFileSize,
	byte[] DevMode,
	IndexParameter IndexParameter,
	double BorderMm,
	double BorderLessMm);

/// <summary>
/// Carried inside PrintParameters as its IndexParameter member.
/// </summary>
public record IndexParameter(
	IndexIdPrint IndexIdPrint,
    string LogoFile,
	bool IsMetric
	);
