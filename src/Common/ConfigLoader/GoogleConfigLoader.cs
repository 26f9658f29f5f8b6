/*
 * On Start, builds a GoogleSpreadSheetsGrabber from the assigned credentials and reads the "Score"
 * worksheet as a list feed. It then logs every custom column value of every row to the console.
 */
using UnityEngine;
using Google.GData.Spreadsheets;

namespace Common.ConfigLoader
{
    public class GoogleConfigLoader : MonoBehaviour
    {
        public GoogleCredentials Spreadsheet;

        // Use this for initialization
        void Start()
        {
            GoogleSpreadSheetsGrabber grabber = new GoogleSpreadSheetsGrabber(Spreadsheet);
            ListFeed feed = grabber.GetListFeed(Spreadsheet.SpreadSheet, "Score");

            foreach(ListEntry item in feed.Entries)
            {
                ListEntry.CustomElementCollection collection = item.Elements;
                for(int i=0; i < collection.Count; i++)
                {
                    Debug.Log(collection[i].Value);
                }
            }
        }



    }
}
