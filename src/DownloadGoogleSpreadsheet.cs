/*
 * Returns an empty string for any key, sheet, range or output format, without contacting any
 * service.
 */
using UnityEngine;

public static class DownloadGoogleSpreadsheet
{
	public static string DownloadSpreadsheetAsCSV(string key, string sheetid, string range = null, string output = "csv")
	{
		return string.Empty;
	}
}
