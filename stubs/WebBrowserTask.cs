// Stand-in for the phone's browser launcher (Microsoft.Phone.Tasks): no browser is opened.
// Show writes the link it would open to standard output, one line.
using System;

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public string URL;

        public void Show()
        {
            Console.WriteLine(URL);
        }
    }
}
