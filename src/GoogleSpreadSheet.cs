/*
 * Unity asset that names one spreadsheet and fetches it through GoogleSpreadSheetsGrabber, using
 * the linked GoogleCredentials. The fetched entry is cached in a private field. PrintWorkSheets
 * and GetWorkSheet fetch it on first use and reuse it afterwards. GetWorkSheet finds a worksheet
 * by exact title and queries its list feed through its own authorized service, returning the rows
 * as a ListFeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Client;
using Google.GData.Spreadsheets;
using UnityEngine;


[CreateAssetMenu(menuName = "Settings/Google/SpreadSheet", fileName = "SpreadSheet")]
public class GoogleSpreadSheet : ScriptableObject
{
    public GoogleCredentials _credentials;

    public string SpreadSheetName;
    /// <summary>
    /// Private and without SerializeField, so Unity does not save it; after a reload, the first
    /// lookup fetches the spreadsheet again.
    /// </summary>
    private SpreadsheetEntry _spreadsheet;

    [ContextMenu("Get and store spread Sheet")]
    public void GetSpreadSheet()
    {
        if (_credentials == null || string.IsNullOrEmpty(SpreadSheetName)) { Debug.Log("Fill required fields"); return; }
        GoogleSpreadSheetsGrabber grabber = new GoogleSpreadSheetsGrabber(_credentials);

        try
        {
            // The grabber logs and returns null when no title matches. It throws when the account
            // has no spreadsheets or the request fails, and then this field keeps its previous
            // value.
            _spreadsheet = grabber.GetSpreadSheet(SpreadSheetName);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + " List feed empty");
        }
        // Logged even after a failure or an unmatched title, so check for an earlier error line.
        Debug.Log("Done ");
    }

    [ContextMenu("Print worksheet")]
    public void PrintWorkSheets()
    {
        if (_spreadsheet == null) GetSpreadSheet();
        // GetSpreadSheet has logged why nothing was fetched.
        if (_spreadsheet == null) return;
        AtomEntryCollection worksheetentries = _spreadsheet.Worksheets.Entries;

        foreach (AtomEntry entry in worksheetentries)
        {
            WorksheetEntry worksheet = entry as WorksheetEntry;
            if (worksheet != null)
                Debug.Log(worksheet.Title.Text);
        }
    }

    public ListFeed GetWorkSheet(string WorkSheetName)
    {
        //https://developers.google.com/google-apps/spreadsheets/data
        if (_spreadsheet == null) GetSpreadSheet();
        if (_spreadsheet == null)
        {
            throw new Exception("Missing Spreadsheet with name " + SpreadSheetName);
        }

        AtomEntryCollection worksheetentries = _spreadsheet.Worksheets.Entries;

        // Exact, case-sensitive title match; if several worksheets share the title, the first in
        // feed order is used.
        WorksheetEntry WorkSheet = worksheetentries
            .Where((t) => string.Compare(t.Title.Text, WorkSheetName, System.StringComparison.Ordinal) == 0).Cast<WorksheetEntry>().FirstOrDefault();

        if (WorkSheet == null)
        {
            throw new Exception("Missing Worksheet with name " + WorkSheetName);
        }

        // The ListRel link is the URL of the worksheet's row-based list feed, which the query
        // below fetches.
        AtomLink link = WorkSheet.Links.FindService(GDataSpreadsheetsNameTable.ListRel, null);

        SpreadsheetsService service = GetService();
        ListQuery query = new ListQuery(link.HRef.ToString());

        return service.Query(query);
    }

    private SpreadsheetsService GetService()
    {
        GoogleCredentials.DumbSecurityCertificatePolicy.Instate();
        // The certificate check is installed before the factory and service exist, so their HTTPS
        // calls go through it.
        var requestFactory = RefreshAuthenticate();

        var service = new SpreadsheetsService("MySpreadsheetIntegration-v1");
        service.RequestFactory = requestFactory;
        return service;
    }

    public GOAuth2RequestFactory RefreshAuthenticate()
    {
        OAuth2Parameters parameters = new OAuth2Parameters
        {
            RefreshToken = _credentials._RefreshToken,
            AccessToken = _credentials._AccessToken,
            ClientId = _credentials._ClientId,
            ClientSecret = _credentials._ClientSecret,
            Scope = ("https://www.googleapis.com/auth/drive https://spreadsheets.google.com/feeds"),
            AccessType = "offline",
            TokenType = "refresh"
        };

        string authorizationUrl = OAuthUtil.CreateOAuth2AuthorizationUrl(parameters);

        // The factory authorizes each request the service sends, using these OAuth2 parameters
        // taken from the credentials asset.
        return new GOAuth2RequestFactory("spreadsheet", "MySpreadsheetIntegration-v1", parameters);
    }
}
