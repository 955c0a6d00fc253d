/*
 * Checks a remote XML file for a newer program version and raises NewVersionAvailable when one is
 * found. CheckForUpdates starts an asynchronous HTTP request and returns at once. UpdateChecked
 * runs on the callback thread, loads the response as XML and passes it to ProcessUpdates, which
 * compares TELLAVEL/Version with the fixed installed version. Every failure is swallowed, so a
 * failed check simply raises no event. Handlers run on the callback's thread.
 */
using System;
using System.Net;
using System.Xml;
using System.IO;

namespace SelveLix.Console
{
    public class VersionTracker
    {

        public VersionTracker()
        {
            // Sets the installed version compared against the feed, which is always "4.5.0".
            _appVersion = string.Format("{0}.{1}.{2}",
                            4,
                            5,
                            0);
        }

        public void CheckForUpdates()
        {
            try
            {
                HttpWebRequest _webRequest = (HttpWebRequest)HttpWebRequest.Create(URL);

                _webRequest.BeginGetResponse(new AsyncCallback(UpdateChecked), _webRequest);
            }
            catch (Exception)
            {

            }
        }

        private void UpdateChecked(IAsyncResult result)
        {
            try
            {
                HttpWebRequest _webRequest = (HttpWebRequest)result.AsyncState;
                HttpWebResponse _webResponse = (HttpWebResponse)_webRequest.EndGetResponse(result);

                using (Stream _istream = _webResponse.GetResponseStream())
                {
                    XmlDocument _versionDocument = new XmlDocument();
                    // With no resolver, the parser does not fetch external references such as a
                    // DTD while loading.
                    _versionDocument.XmlResolver = null;
                    _versionDocument.Load(_istream);
                    ProcessUpdates(_versionDocument);
                }
            }
            catch (Exception)
            {

            }
        }

        private int CompareVersions(string available, string arbitrary)
        {
            // Stays 0 when either string cannot be parsed as a Version, so ShouldAnnounce returns
            // false for malformed input.
            int _value = 0;

            try
            {
                Version _availableVersion = new Version(available);
                Version _arbitraryVersion = new Version(arbitrary);

                _value = _availableVersion.CompareTo(_arbitraryVersion);
            }
            catch
            {

            }

            return _value;
        }

        private bool ShouldAnnounce(string availableVersion, string installedVersion)
        {
            // Example: feed "4.6" against "4.5.0" compares minor 6 over 5, giving a positive
            // result, so the event is raised. Feed "4.5" has no build part (-1), which ranks below
            // build 0, so it does not count as newer than "4.5.0".
            return CompareVersions(availableVersion, installedVersion) > 0;
        }

        private void ProcessUpdates(XmlDocument document)
        {
            XmlNode _availableVersionNode = document.SelectSingleNode("TELLAVEL/Version");
            XmlNode _updateLocationNode = document.SelectSingleNode("TELLAVEL/URL");

            // Both nodes must exist, because the event carries the version together with the
            // download location.
            if ((_availableVersionNode != null) && (_updateLocationNode != null) && this.ShouldAnnounce(_availableVersionNode.InnerText, _appVersion))
            {
                // Copying the delegate first means an unsubscribe between the null check and the
                // call cannot lead to invoking null.
                NewVersionEventHandler _handler = NewVersionAvailable;

                if (_handler != null)
                {
                    NewVersionEventArguments _newVersionArgs = new NewVersionEventArguments(_availableVersionNode.InnerText, _updateLocationNode.InnerText);

                    _handler(this, _newVersionArgs); 
                }
            }
        }


        public delegate void NewVersionEventHandler(object sender, NewVersionEventArguments nvea);

        public event NewVersionEventHandler NewVersionAvailable;

        private const string URL = "https://updates.example/usb/downloads/versioning.xml";

        private string _appVersion;
    }

    public class NewVersionEventArguments : EventArgs
    {
        public NewVersionEventArguments(string newVersion, string newLocation)
        {
            _newVersion = newVersion;
            _newLocation = newLocation;
        }

        public string NewVersion
        {
            get { return _newVersion; }
        }
        public string NewLocation
        {
            get { return _newLocation; }
        }
        private string _newVersion;
        private string _newLocation;

    }
}
