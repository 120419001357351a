/*
 * Delegate types for HTTP web service events: data received, a needed file returned as a
 * MemoryStream, and a requested dynamic string.
 */
namespace QuataNex.LPE.Core.Protocols.HTTP.WebServices {
    public delegate void DataReceivedEventHandler(object sender, HTTPDataReceivedEventArgs e);


    public delegate System.IO.MemoryStream FileNeededEventHandler(object sender, FileNeededEventArgs e);

    public delegate string RequestDynamicStringEventHandler(object sender, LPE.Core.Protocols.HTTP.WebServices.RequestDynamicStringEventArgs e);
}
