// Stand-in for the Google GData client library (Google.GData.Client): OAuth 2 parameters, authorisation URL and request factory.
using System;
using System.Collections.Generic;
using System.Text;

namespace Google.GData.Client
{
    /// <summary>The client details and tokens of an OAuth 2 sign-in.</summary>
    public class OAuth2Parameters
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectUri { get; set; } = "urn:ietf:wg:oauth:2.0:oob";
        public string Scope { get; set; }
        public string AccessType { get; set; } = "offline";
        public string ApprovalPrompt { get; set; } = "auto";
        public string ResponseType { get; set; } = "code";
        public string TokenType { get; set; }
        public string AccessCode { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string AuthUri { get; set; } = "https://accounts.google.com/o/oauth2/auth";
    }

    public static class OAuthUtil
    {
        /// <summary>
        /// The address of Google's consent page for these parameters: the authorisation endpoint with
        /// the client id, redirect URI, scope, response type, access type and approval prompt in its
        /// query string, each value URL-escaped.
        /// </summary>
        public static string CreateOAuth2AuthorizationUrl(OAuth2Parameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            var query = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("access_type", parameters.AccessType),
                new KeyValuePair<string, string>("approval_prompt", parameters.ApprovalPrompt),
                new KeyValuePair<string, string>("client_id", parameters.ClientId),
                new KeyValuePair<string, string>("redirect_uri", parameters.RedirectUri),
                new KeyValuePair<string, string>("response_type", parameters.ResponseType),
                new KeyValuePair<string, string>("scope", parameters.Scope),
            };

            var url = new StringBuilder(parameters.AuthUri);
            char separator = parameters.AuthUri.Contains("?") ? '&' : '?';
            foreach (var pair in query)
            {
                if (string.IsNullOrEmpty(pair.Value)) continue;
                url.Append(separator).Append(pair.Key).Append('=').Append(Uri.EscapeDataString(pair.Value));
                separator = '&';
            }
            return url.ToString();
        }

        /// <summary>
        /// The token exchange, without Google's server: fills AccessToken and RefreshToken from the
        /// given AccessCode.
        /// </summary>
        public static void GetAccessToken(OAuth2Parameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));
            if (string.IsNullOrEmpty(parameters.AccessCode))
            {
                throw new ArgumentException("An access code is needed to get an access token.");
            }
            parameters.AccessToken = "access-" + parameters.AccessCode;
            parameters.RefreshToken = "refresh-" + parameters.AccessCode;
        }
    }

    /// <summary>Makes the requests of a service.</summary>
    public interface IGDataRequestFactory
    {
    }

    /// <summary>A request factory that signs requests with OAuth 2 tokens; here it keeps nothing.</summary>
    public class GOAuth2RequestFactory : IGDataRequestFactory
    {
        public GOAuth2RequestFactory(string service, string applicationName, OAuth2Parameters parameters)
        {
        }
    }
}
