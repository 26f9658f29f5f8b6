/*
 * Wraps the GData spreadsheets API for one GoogleCredentials asset. Every public lookup builds a
 * fresh SpreadsheetsService authorized from the stored tokens, queries all spreadsheets visible to
 * the account, and narrows them down by title. GetListFeed goes further: it picks a worksheet by
 * exact title and fetches its rows through the worksheet's list-feed link. GetListFeed reports a
 * missing spreadsheet or worksheet by throwing, whereas GetSpreadSheet(string) logs an error and
 * returns null for an unmatched title.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Google.GData.Client;
using Google.GData.Spreadsheets;
using UnityEngine;

public class GoogleSpreadSheetsGrabber
{
    /// <summary>
    /// Only read when a service is built; the grabber holds no other state, so one instance can
    /// serve several lookups.
    /// </summary>
    private GoogleCredentials _credentials;

    public GoogleSpreadSheetsGrabber (GoogleCredentials credentials)
    {
        this._credentials = credentials;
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

        // Built the same way as GoogleSpreadSheet.RefreshAuthenticate, so the two produce
        // equivalent authorization only while both stay in step.
        return new GOAuth2RequestFactory("spreadsheet", "MySpreadsheetIntegration-v1", parameters);
    }

    private SpreadsheetsService GetService()
    {
        GoogleCredentials.DumbSecurityCertificatePolicy.Instate();
        var requestFactory = RefreshAuthenticate();

        var service = new SpreadsheetsService("MySpreadsheetIntegration-v1");
        service.RequestFactory = requestFactory;
        return service;
    }
    #region Google.GData.Spreadsheets.Sample

    private SpreadsheetFeed RequestAllSpreadSheets(SpreadsheetsService service, SpreadsheetQuery getSpreadsheetsQuery)
    {
        return service.Query(getSpreadsheetsQuery);
    }

    public SpreadsheetFeed GetAllSpreadSheets()
    {
        var getSpreadsheetsQuery = new SpreadsheetQuery();
        SpreadsheetsService service = GetService();
        SpreadsheetFeed feed = null;
        try
        {
            feed = RequestAllSpreadSheets(service, getSpreadsheetsQuery);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            // Rethrown after logging so callers such as GoogleCredentials.Print and
            // GoogleSpreadSheet.GetSpreadSheet still see the failure in their own catch blocks.
            throw;
        }
        return feed;
    }

    public ListFeed GetListFeed(string SpreadSheetName, string WorkSheetName)
    {
        SpreadsheetFeed feed = GetAllSpreadSheets();
        // Checked separately so that an account with no spreadsheets gets a clearer message than
        // the name lookup below would give.
        if (feed.Entries.Count == 0)
        {
            throw new Exception("There are no spreadsheets in your docs.");
        }

        SpreadsheetsService service = GetService();
        SpreadsheetEntry spreadsheet = GetSpreadSheet(feed, SpreadSheetName);
        if (spreadsheet == null)
        {
            throw new Exception("Missing Spreadsheet with name " + SpreadSheetName);
        }

        AtomEntryCollection worksheetentries = spreadsheet.Worksheets.Entries;
        // Takes the first worksheet whose title equals WorkSheetName exactly (ordinal,
        // case-sensitive).
        WorksheetEntry WorkSheet = worksheetentries
            .Where((t) => string.Compare(t.Title.Text, WorkSheetName, StringComparison.Ordinal) == 0).Cast<WorksheetEntry>().FirstOrDefault();

        if(WorkSheet == null)
        {
            throw new Exception("Missing Worksheet with name " + WorkSheetName);
        }

        AtomLink link = WorkSheet.Links.FindService(GDataSpreadsheetsNameTable.ListRel, null);

        ListQuery query = new ListQuery(link.HRef.ToString());

        return service.Query(query);

    }

    public SpreadsheetEntry GetSpreadSheet(string SpreadSheetName)
    {
        var feed = GetAllSpreadSheets();
        if (feed.Entries.Count == 0)
        {
            throw new System.Exception("There are no spreadsheets in your docs.");
        }

        SpreadsheetsService service = GetService();
        return GetSpreadSheet(feed, SpreadSheetName);
    }
    private SpreadsheetEntry GetSpreadSheet(SpreadsheetFeed feed, string name)
    {
        SpreadsheetEntry spreadsheet = null;

        // Scans the whole feed without stopping, so with duplicate titles the last match wins: for
        // titles A, B, A and the name A, the third entry is returned.
        foreach (SpreadsheetEntry entry in feed.Entries)
        {
            if (entry.Title.Text == name)
            {
                spreadsheet = entry;
            }
        }
        // Logs and returns null instead of throwing. The string overload passes that null on to
        // its caller, while GetListFeed turns it into an exception.
        if (spreadsheet == null )
        {
            Debug.LogError("There is no such spreadsheet with such title in your docs.");
            return null;
        }
        return spreadsheet;
    }
    #endregion
}
