/*
 * Unity editor asset that holds OAuth2 client settings and tokens for Google Sheets access and
 * runs the manual authorization flow from the inspector context menu. Init first installs a
 * process-wide certificate check. It then either opens the consent page in a browser or, once an
 * access code has been pasted in, exchanges that code for tokens and logs them. Print builds a
 * GoogleSpreadSheetsGrabber from this asset and logs the title of every spreadsheet the stored
 * tokens can reach.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using UnityEngine;
using System.Net.Security;

using System.Security.Cryptography.X509Certificates;



using Google.GData.Client;
using Google.GData.Spreadsheets;

[CreateAssetMenu(fileName = "GoogleCredentials", menuName = "Web/GoogleCredentials")]
public class GoogleCredentials : ScriptableObject
{
    public string _ClientId;
    public string _ClientSecret;
    public string _AccessCode;

    /// <summary>
    /// GoogleSpreadSheet and GoogleSpreadSheetsGrabber read these two fields to authorize their
    /// requests; Init only logs new tokens and does not write them into these fields.
    /// </summary>
    public string _AccessToken;
    public string _RefreshToken;

    [Space]
    public string SpreadSheet;

    public class DumbSecurityCertificatePolicy
    {
        private static RemoteCertificateValidationCallback validationCallback = Validator;

        public DumbSecurityCertificatePolicy()
        {
        }
        public static bool Validator(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors policyErrors)
        {
            // only certificates without validation errors are accepted
            return policyErrors == SslPolicyErrors.None;
        }

        //use as needd: loops through all requests 
        public static void Instate()
        {
            // Assigns the static ServicePointManager callback, so it applies to every later HTTPS
            // request in the process, not only Google calls; calling it again just reassigns the
            // same delegate.
            ServicePointManager.ServerCertificateValidationCallback = Validator;
        }
    }

    [ContextMenu("Init credentials")]
    void Init()
    {
        DumbSecurityCertificatePolicy.Instate();

        // Stops only when both are empty; if either one is filled in, the flow continues.
        if (_ClientId == string.Empty && _ClientSecret == string.Empty)
        {
            Debug.Log("Please paste Client ID and Client Secret");
            return;
        }

        string clientId = _ClientId;
        string clientSecret = _ClientSecret;

        // SCOPE for Drive, Spreadsheets and Documents list
        string scopes = ("https://www.googleapis.com/auth/drive https://spreadsheets.google.com/feeds https://docs.google.com/feeds");

        // You can also request Google use another redirect URI or use a custom scheme
        string redirectUri = ("urn:ietf:wg:oauth:2.0:oob");

        // select Auth
        string tokenType = "refresh"; // use refresh or code


        OAuth2Parameters parameters = new OAuth2Parameters();
        parameters.ClientId = clientId;
        parameters.ClientSecret = clientSecret;
        parameters.RedirectUri = redirectUri;
        parameters.Scope = scopes;
        parameters.AccessType = "offline";
        parameters.TokenType = tokenType;

        string authorizationUrl = OAuthUtil.CreateOAuth2AuthorizationUrl(parameters);
        Debug.Log(authorizationUrl);
        Debug.Log("Please visit the URL above to authorize your OAuth "
            + "request token.  Once that is complete, type in your access code to "
            + "continue...");

        parameters.AccessCode = _AccessCode;

        // On the first run there is no access code, so the consent page opens and Init stops.
        // After the user pastes the code into _AccessCode, running Init again takes the exchange
        // path below.
        if (parameters.AccessCode == string.Empty)
        {
            Application.OpenURL(authorizationUrl);
            return;
        }

        // Exchanges the access code for tokens and stores them back on parameters, which is where
        // the next two lines read them.
        OAuthUtil.GetAccessToken(parameters);
        string accessToken = parameters.AccessToken;
        string refreshToken = parameters.RefreshToken;

        Debug.Log("OAuth Access Token: " + accessToken + "\n");
        Debug.Log("OAuth Refresh Token: " + refreshToken + "\n");
    }

    [ContextMenu("Print all Spreadsheets avalibale")]
    public void Print()
    {
        SpreadsheetFeed feed = null;
        try
        {

            GoogleSpreadSheetsGrabber grabber = new GoogleSpreadSheetsGrabber(this);
            feed = grabber.GetAllSpreadSheets();
        }
        catch (Exception e)
        {
            // Returning here keeps the loop below from reading a null feed.
            Debug.LogError("Execution failed " + e.Message); return;
        }

        foreach (var spreadsheet in feed.Entries)
        {
            Debug.Log(spreadsheet.Title.Text);
        }
    }

}
