/*
 * Serves files from a root folder over HTTP on the virtual TCP stack, and lets a host supply
 * content through events. WebServiceWorker passes each received request to HTTPReceive.
 * HTTPReceive splits off the version, maps the URL onto a local directory and file, refuses paths
 * that resolve outside the root, collects query arguments and calls respond. respond asks
 * FileNeededEvent for an in-memory stream and otherwise reads the file from disk, running ~token~
 * substitution through RequestDynamicStringEvent on .htm, .html and .json files. Each reply is a
 * header, a body, then a disconnect, matching the Connection: close header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using log4net;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.NetworkStacks.TCP;

namespace QuataNex.LPE.Core.Protocols.HTTP.WebServices
{
	public class WebServices : ITick
	{
		WebServiceWorker Worker;
		string rootWebServer;
		ILog Log;

		private void WriteLine(string message)
		{
			Log?.Debug(message);
		}

		/// <summary>
		/// Port defaults to 80. An exception here is logged at Debug level; if it comes before the
		/// worker is created, Worker stays null and Tick does nothing.
		/// </summary>
		public WebServices( string path, VirtualTCPLayer tcpLayer, ILog log, int Port = 80)
		{
			Log = log;
			try
			{
				// Callers may end the folder with a backslash, which Linux takes as part of the name.
				path = path.Replace('\\', '/');
				if (!path.EndsWith("/"))
				{
					path += "/";
				}
				rootWebServer = path;

				WriteLine("Web services starting");
				Worker = new WebServiceWorker(Port, tcpLayer, Log);
				Worker.DataReceivedEvent += HTTPReceive;

			}
			catch (Exception eX)
			{
				WriteLine("HTTP failed:" + eX.ToString());
			}
		}

		public void ShutDown()
		{
			Worker.DataReceivedEvent -= HTTPReceive;
			Worker.ShutDown();
			WriteLine("Disconnecting ...");
		}

		/// <summary>
		/// The version is found by searching for "HTTP" from index 1. For "GET /a/b.htm HTTP/1.1"
		/// it sits at 13, giving version "HTTP/1.1" (8 chars) and request "GET /a/b.htm" with the
		/// space before it dropped. Text without "HTTP" closes the connection with no reply.
		/// </summary>
		internal void HTTPReceive(object sender, HTTPDataReceivedEventArgs e)
		{
			EndPoint dest = Worker.getEndPoint(e.ConnectionId);

			int i = 0;
			i = e.RxString.IndexOf("HTTP", 1);
			if (i < 0)
			{
				Worker.Disconnect(e.ConnectionId);
				return;
			}

			string sHttpVersion = e.RxString.Substring(i, 8);
			string szRequest = e.RxString.Substring(0, i - 1);
			string sRequestedFile, sDirName, sLocalDir;
			try
			{
				getRequestStrings(szRequest, out sRequestedFile, out sDirName, out sLocalDir);
			}
			catch
			{
				return;
			}
			WriteLine(">>>HTTP Receive: " + szRequest + " Port " + dest.ToString());

			if (sLocalDir.Length == 0)
			{
				string sErrorMessage = "<H2>Error!! Requested Directory does not exists</H2><Br>";
				WriteLine("HTTP folder not found: " + rootWebServer + sDirName);
				SendHeader(e.ConnectionId, sHttpVersion, "", " 404 Not Found");
				SendStringToBrowser(e.ConnectionId, sErrorMessage, sLocalDir);
			}
			// An empty file name means a directory URL, answered with the first existing file
			// listed in that directory's Default.Dat.
			if (sRequestedFile.Length == 0)
			{
				// The directory is checked against the root before Default.Dat is read from it.
				if (!IsWithinRoot(sLocalDir))
				{
					FileNotFoundError(e, sHttpVersion, sLocalDir);
					return;
				}
				sRequestedFile = GetTheDefaultFileName(sLocalDir);
				if (sRequestedFile == "")
				{
					string sErrorMessage = "<H2>Error!! No Default File Name Specified</H2>";
					SendHeader(e.ConnectionId, sHttpVersion, "", " 404 Not Found");
					SendStringToBrowser(e.ConnectionId, sErrorMessage, sRequestedFile);
					WriteLine("HTTP: no file request error");
					return;
				}
			}

			//Look for a request for a .png file.  Assume its actually a gif file.
			if (sRequestedFile.IndexOf("_") > -1)
				if (sRequestedFile.IndexOf(".png") > -1)
				{
					// Only names holding both "_" and ".png" are switched: "btn_ok.png" becomes
					// "btn_ok.gif", while "logo.png" is left as it is.
					string sNewRequest = sRequestedFile.Replace(".png", ".gif");
					WriteLine("HTTP Translating file type: " + sNewRequest);
					sRequestedFile = sNewRequest;
				}
			string sPhysicalFilePath = sLocalDir + sRequestedFile;
			// The full path is checked as well, so a file name with ".." cannot leave the root
			// even when its directory passed.
			if (!IsWithinRoot(sPhysicalFilePath))
			{
				FileNotFoundError(e, sHttpVersion, sPhysicalFilePath);
				return;
			}

			//
			// If there are arguments in the URL string, pull them out for use later.        
			Dictionary<string, string> arguments = new Dictionary<string, string>();
			// Arguments come from the text after the first '?', split on '&' then '='. Only pieces
			// with exactly one '=' are kept and values are not URL-decoded, so "a=1&b&c=2=3" gives
			// just {a: 1}. A repeated key makes Add throw, which sends the 500 reply.
			int URLargs = szRequest.IndexOf('?');
			if (URLargs > 0)
			{
				try
				{
					foreach (string arg in szRequest.Remove(0, URLargs + 1).Split('&'))
					{
						string[] parts = arg.Split('=');
						if (parts.Length == 2)
						{
							arguments.Add(parts[0], parts[1]);
						}
					}
				}
				catch
				{
					string sErrorMessage = "<H2>Failed to parse URL Arguments</H2>";
					SendHeader(e.ConnectionId, sHttpVersion, "", " 500 Arguments error");
					SendStringToBrowser(e.ConnectionId, sErrorMessage, sRequestedFile);
					WriteLine("HTTP: Failed to parse URL Arguments");
					return;
				}
			}
			respond(e, arguments, sRequestedFile, sPhysicalFilePath, sDirName);
		}


		/// <summary>
		/// GetFullPath resolves "." and ".." before the comparison, so "/a/../../etc/" under root
		/// "/srv/web/" becomes "/etc/" and fails the prefix test. The test ignores case, and any
		/// path GetFullPath rejects returns false.
		/// </summary>
		private bool IsWithinRoot(string path)
		{
			try
			{
				string root = Path.GetFullPath(rootWebServer);
				string full = Path.GetFullPath(path);
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Far from perfect. Works for a single level, one or two nodes.
		/// </summary>		
		/// <param name="sRequest">Client request in the form of /dir1/dir2.
		/// Last line must end in '\r'</param>
		/// <param name="sRequestedFile">Client requested file </param>
		/// <param name="sDirName">directory part from the client request</param>
		/// <param name="sLocalDir">full path of the directory</param>
		/// <exception cref="System.Exception">This is no proper HTTP request.</exception>
		public void getRequestStrings(string sRequest, out string sRequestedFile, out string sDirName, out string sLocalDir)
		{
			//change \ to / in sRequest
			sRequest = sRequest.Replace(@"\", "/");
			// A request with no dot after its first char and no trailing slash is treated as a
			// directory: "GET /docs" becomes "GET /docs/", giving an empty file name and directory
			// "/docs/".
			if ((sRequest.IndexOf(".") < 1) && (!sRequest.EndsWith("/")))
				sRequest = sRequest + "/";
			//get the filename Requested
			int iStartPos = sRequest.LastIndexOf("/") + 1;
			// The file name is the text after the last '/', URL-decoded; for "GET /a/b.htm?x=1" it
			// is "b.htm?x=1", which the next step cuts to "b.htm".
			sRequestedFile = System.Web.HttpUtility.UrlDecode(sRequest.Substring(iStartPos));
			//URI may contain "?", ignore the "?" and Query string
			int iSplPos = 0;
			iSplPos = sRequestedFile.IndexOf("?");
			if (iSplPos >= 0)
			{
				sRequestedFile = System.Web.HttpUtility.UrlDecode(sRequestedFile.Remove(iSplPos, sRequestedFile.Length - iSplPos));
			}

			//Get the directory name
			if (sRequest.Contains("www."))
			{
				throw new Exception("Can not process WWW request");
			}

			//Remove PathTo This Web Server
			sDirName = System.Web.HttpUtility.UrlDecode(sRequest.Substring(sRequest.IndexOf("/"), sRequest.LastIndexOf("/") - sRequest.IndexOf("/") + 1));
			// sDirName runs from the first '/' to the last inclusive, "/a/" for "GET /a/b.htm",
			// and GetLocalPath turns that into root + "a/".
			if (sDirName == "/")
			{
				sLocalDir = rootWebServer;
			}
			else
			{
				sLocalDir = GetLocalPath(rootWebServer, sDirName);
			}
		}

		/// <summary>
		/// The version is parsed again from the raw text, the same way HTTPReceive does.
		/// FileNeededEventArgs carries the name and the directory plus name in lower case and the
		/// physical path unchanged. A null stream, including when no handler is subscribed, falls
		/// through to the disk file and then to a 404.
		/// </summary>
		public void respond(HTTPDataReceivedEventArgs e, Dictionary<string, string> arguments, string sRequestedFile, string sPhysicalFilePath, string sDirName)
		{
			string sHttpVersion;
			int i = e.RxString.IndexOf("HTTP", 1);
			sHttpVersion = e.RxString.Substring(i, 8);

			//
			//  Send the Get Data Event?
			MemoryStream stream = null;
			FileNeededEventArgs fileNeededEvnt = new FileNeededEventArgs(sRequestedFile.ToLower(),
				(sDirName + sRequestedFile).ToLower(),
				sPhysicalFilePath,
				arguments);
			stream = OnFileNeeded(fileNeededEvnt);

			if (stream != null)
			{
				string tmpstr = "";
				try
				{
					MemoryStream memStream = stream;
					BinaryReader br = new BinaryReader(memStream);

					SendHeader(e.ConnectionId, sHttpVersion, GetMimeType(sRequestedFile), " 200 OK");

					// Send the data
					byte[] b = new byte[10240];
					int count;
					int segments = 0;
					// The stream goes out in reads of up to 10240 bytes; any exception in this
					// block ends the reply silently.
					while ((count = br.Read(b, 0, b.Length)) != 0)
					{
						tmpstr += Encoding.ASCII.GetString(b, 0, count);

						SendBytesToBrowser(e.ConnectionId, b, count, sPhysicalFilePath);
						++segments;
					}
					// The one-second sleep runs inside Tick, so no other connection is read
					// meanwhile.
					System.Threading.Thread.Sleep(1000);
					Worker.Disconnect(e.ConnectionId);

					br.Close();
					memStream.Close();
					WriteLine(string.Format("HTTP send file: {0} split into {1} segments.", sRequestedFile, segments));

				}
				catch
				{ }
			}

			else if (!sendFile(e, sHttpVersion, sPhysicalFilePath, sRequestedFile))
			{
				FileNotFoundError(e, sHttpVersion, sPhysicalFilePath);
			}
		}

		/// <summary>
		/// Send file content.
		/// </summary>
		/// <param name="e">RxTCPData event args.</param>
		/// <param name="sHttpVersion">The http version requested by client</param>
		/// <param name="sPhysicalFilePath">File path on the local server</param>
		/// <returns>False when file not found to Send</returns>
		private bool sendFile(HTTPDataReceivedEventArgs e, string sHttpVersion, string sPhysicalFilePath, string sRequestedFile)
		{
			if (System.IO.File.Exists(sPhysicalFilePath) == false)
			{
				return false;
			}

			string sMimeType = GetMimeType(sRequestedFile);
			// Without a RequestDynamicStringEvent subscriber every file goes out as binary. With
			// one, names ending exactly in .json, .htm or .html are read as text and substituted;
			// the test is case-sensitive, so "INDEX.HTM" goes out as binary.
			if (RequestDynamicStringEvent == null)
				return SendBinaryFile(e, sHttpVersion, sPhysicalFilePath, sMimeType);

			if (sRequestedFile.EndsWith(".json") || sRequestedFile.EndsWith(".htm") || sRequestedFile.EndsWith(".html"))
				return SendTextFile(e, sHttpVersion, sPhysicalFilePath, sMimeType);
			else
				return SendBinaryFile(e, sHttpVersion, sPhysicalFilePath, sMimeType);
		}

		/// <summary>
		/// The text is sent through SendLine, which writes one byte per char from its low 8 bits.
		/// On any failure a 200 header and four fixed bytes are sent and false is returned, so
		/// respond then also sends the 404 page.
		/// </summary>
		private bool SendTextFile(HTTPDataReceivedEventArgs e, string sHttpVersion, string sPhysicalFilePath, string sMimeType)
		{
			try
			{
				string fileContents = System.IO.File.ReadAllText(sPhysicalFilePath); ;
				fileContents = ProcessDynamicText(fileContents);
				SendHeader(e.ConnectionId, sHttpVersion, sMimeType, " 200 OK");
				WriteLine("Sending text file " + sPhysicalFilePath);

				Worker.SendLine(e.ConnectionId, fileContents);
				WriteLine("HTTP sent file: " + sPhysicalFilePath + " segments.");

				Worker.Disconnect(e.ConnectionId);

				return true;
			}
			catch
			{
				byte[] bbb = new byte[4];
				bbb[0] = 31;
				bbb[1] = 32;
				bbb[2] = 33;
				bbb[3] = 34;
				SendHeader(e.ConnectionId, sHttpVersion, sMimeType, " 200 OK");
				SendBytesToBrowser(e.ConnectionId, bbb, bbb.Length, sPhysicalFilePath);

				return false;
			}
		}

		/// <summary>
		/// This is the dynamic processor routine.  Any text fields encased in ~ will be sent to the event handler function
		/// declared in the manager class for processing.
		/// </summary>
		/// <param name="fileContents">File to process</param>
		/// <returns>Processed file (may be the same one passed in)</returns>
		private string ProcessDynamicText(string fileContents)
		{
			if (RequestDynamicStringEvent == null)
				return fileContents;

			// Matches "~name~" or "~name(digits)~": "~temp(3)~" gives RequestString "temp" and
			// Value 3, and "~mode~" gives "mode" and null. Digits too large for int make int.Parse
			// throw, which lands in SendTextFile's catch.
			string Expression = @"\~(.*?)(?:\((\d+)\))?\~";
			string Outcome = fileContents;
			foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(fileContents, Expression))
			{
				// Only set a value if this group is matched.
				int? value = null;
				if (match.Groups[2].Value != "")
					value = int.Parse(match.Groups[2].Value);

				RequestDynamicStringEventArgs evArgs = new RequestDynamicStringEventArgs(match.Groups[1].Value, value);

				string newData = RequestDynamicStringEvent.Invoke(this, evArgs);

				//  Replace the matched entry with the new data.
				Outcome = Outcome.Replace(match.Groups[0].Value, newData);

				WriteLine("Found: " + match.Groups[0].Value + " replaced with " + newData);
			}

			return Outcome;
		}

		private bool SendBinaryFile(HTTPDataReceivedEventArgs e, string sHttpVersion, string sPhysicalFilePath, string sMimeType)
		{
			try
			{
				// FileShare.Read lets other readers open the file while it is being sent.
				System.IO.Stream stmst = new System.IO.FileStream(sPhysicalFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				System.IO.BinaryReader reader = new System.IO.BinaryReader(stmst);
				long len = stmst.Length;
				SendHeader(e.ConnectionId, sHttpVersion, sMimeType, " 200 OK");

				// Send the data
				byte[] b = new byte[20 * 219000];
				WriteLine("Sending file " + sPhysicalFilePath);

				int count;
				int segments = 0;
				while ((count = reader.Read(b, 0, b.Length)) != 0)
				{
					SendBytesToBrowser(e.ConnectionId, b, count, sPhysicalFilePath);
					++segments;
				}
				WriteLine(string.Format("HTTP sent file: {0} split into {1} segments.", sPhysicalFilePath, segments));

				Worker.Disconnect(e.ConnectionId);
				reader.Close();
				stmst.Close();
				return true;
			}
			catch
			{
				byte[] bbb = new byte[4];
				bbb[0] = 31;
				bbb[1] = 32;
				bbb[2] = 33;
				bbb[3] = 34;
				SendHeader(e.ConnectionId, sHttpVersion, sMimeType, " 200 OK");
				SendBytesToBrowser(e.ConnectionId, bbb, bbb.Length, sPhysicalFilePath);
				return false;
			}
		}

		// Send Error message 
		private void FileNotFoundError(HTTPDataReceivedEventArgs e, string sHttpVersion, string sPhysicalFilePath)
		{
			string sErrorMessage;
			sErrorMessage = "<H2>404 Error! File Does Not Exist...</H2>";
			// An empty MIME type makes SendHeader use text/html.
			SendHeader(e.ConnectionId, sHttpVersion, "", " 404 Not Found");
			SendStringToBrowser(e.ConnectionId, sErrorMessage, sPhysicalFilePath);
			// Sleeps one second inside the calling tick before the slot is closed.
			System.Threading.Thread.Sleep(1000);
			Worker.Disconnect(e.ConnectionId);
		}


		/// <summary>
		/// Determine the MimeType of the requested file
		/// </summary>
		/// <param name="sRequestedFile">Requested File	</param>
		/// <returns>MimeType, or an empty string when none is found</returns>
		public string GetMimeType(string sRequestedFile)
		{
			int i;

			System.IO.StreamReader tr2 = null;              // StreamReader object
			string sLine = "";                              // Temp string to hold sLine
			string sMimeType = "";                          // Temp to hold Mime type
			string sExtension = "";                         // Extension of the requested file
			string sKey = "";                               // The mime key extracted from the file 
			//					   
			// Loads MIME types from Mime.Dat, one entry per line in the form key;type,
			// and stops at the first key that matches the requested extension.
			//   Example:
			//        .aiff;audio/x-aiff
			//        .asf;video/x-ms-asf

			//
			// Get Extension for the MIME type 
			//
			sRequestedFile = sRequestedFile.ToLower();
			// The extension runs from the last '.', lower-cased, so "Photo.JPG" gives ".jpg". A
			// name with no '.' makes Substring(-1) throw ArgumentOutOfRangeException, which is not
			// caught here.
			i = sRequestedFile.LastIndexOf(".");

			sExtension = sRequestedFile.Substring(i);

			// Load the MIME Information
			try
			{
				// Mime.Dat is read from the root folder on every call. A non-empty line without
				// ';' makes Substring throw, which ends the scan early. The type is returned only
				// if the last key parsed equals the extension; otherwise "" is returned and
				// SendHeader falls back to text/html.
				tr2 = new System.IO.StreamReader(rootWebServer + "Mime.Dat");
				while ((sLine = tr2.ReadLine()) != null)
				{
					sLine.Trim();
					if (sLine.Length > 0)
					{
						i = sLine.IndexOf(";");
						sLine = sLine.ToLower();
						sKey = sLine.Substring(0, i);
						sMimeType = sLine.Substring(i + 1);
						if (sKey == sExtension)
						{
							break;
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				tr2?.Close();
			}
			if (sKey == sExtension)
			{
				return sMimeType;
			}
			return "";                               // Could not find anything
		}

		/// <summary>
		/// Send errors, such as an empty slot or a closed connection, are swallowed so a reply in
		/// progress does not throw out of the tick.
		/// </summary>
		public void SendBytesToBrowser(int id, byte[] data, int len, string fileName)
		{
			try
			{
				Worker.Send(id, data, len);
			}
			catch
			{
			}
		}

		public void SendStringToBrowser(int id, string data, string fileName = "")
		{
			try
			{
				Worker.SendLine(id, data);
			}
			catch
			{ }
		}

		/// <summary>
		/// Answers with a 200 page whose meta refresh sends the browser to Location after 0
		/// seconds, then sleeps one second and closes the connection; Location is inserted into the
		/// HTML as given.
		/// </summary>
		public void sendRedirctHeader(int id, string sHttpVersion, string Location)
		{
			StringBuilder sbBuffer = new StringBuilder();

			sbBuffer.AppendLine("<!doctype html>");
			sbBuffer.AppendLine("<html>");
			sbBuffer.AppendLine("<head>");
			sbBuffer.AppendLine("<meta charset = \"utf -8\"> ");
			sbBuffer.AppendLine("<meta http-equiv=\"refresh\" content=\"0;URL=" + Location + "\" />");
			sbBuffer.AppendLine("</head>");
			sbBuffer.AppendLine("<body>");
			sbBuffer.AppendLine("</body>");
			sbBuffer.AppendLine("</html>");

			SendHeader(id, sHttpVersion, "", " 200 OK");
			SendStringToBrowser(id, sbBuffer.ToString(), "");
			System.Threading.Thread.Sleep(1000);
			Worker.Disconnect(id);
		}

		/// <summary>
		/// The status argument carries its own leading space. For version "HTTP/1.1", type
		/// "image/png" and " 200 OK", the header is "HTTP/1.1 200 OK" followed by Connection,
		/// Content-Type and Cache-Control lines, then a blank line. Types containing "image" may be
		/// cached 36000 s (10 hours); all others are sent with no-cache.
		/// </summary>
		public void SendHeader(int id, string sHttpVersion, string sMIMEHeader, string sStatusCode)
		{
			string sBuffer = "";

			if (sMIMEHeader.Length == 0)
			{
				sMIMEHeader = "text/html";
			}

			sBuffer = sBuffer + sHttpVersion + sStatusCode + "\r\n";
			sBuffer += "Connection: close\r\n";
			sBuffer = sBuffer + "Content-Type: " + sMIMEHeader + "\r\n";
			if (sMIMEHeader.IndexOf("image", 0) > -1)
			{
				sBuffer += "Cache-Control: max-age=36000\r\n\r\n";
			}
			else
			{
				sBuffer += "Cache-Control: no-cache\r\n\r\n";
			}

			SendStringToBrowser(id, sBuffer, sMIMEHeader);
		}

		public string GetLocalPath(string serverRoot, string dirName)
		{
			// Strips the first and last char of dirName, so "/a/b/" becomes "a/b" and the result
			// is root + "a/b/". Backslashes become '/', and one pass collapses each "//" pair
			// anywhere in the string.
			dirName = dirName.Substring(1, dirName.Length - 2);
			string s = null;
			s = serverRoot + dirName + "/";
			s = s.Replace(@"\", @"/");
			s = s.Replace(@"//", @"/");
			return s;
		}


		/// <summary>
		/// Returns the first line of Default.Dat naming a file that exists in sLocalDirectory. When
		/// no line matches or Default.Dat is missing, sLine ends null or "", so the check tests the
		/// directory itself, File.Exists fails, and "" is returned.
		/// </summary>
		public string GetTheDefaultFileName(string sLocalDirectory)
		{
			System.IO.StreamReader tr2 = null; // StreamReader object
			string sLine = "";  // Tem string

			try
			{
				tr2 = new System.IO.StreamReader(sLocalDirectory + "Default.Dat");
				while ((sLine = tr2.ReadLine()) != null)
				{
					if (System.IO.File.Exists(sLocalDirectory + sLine))
						break;
				}
			}
			catch
			{ }
			finally
			{
				tr2?.Close();
			}
			if (System.IO.File.Exists(sLocalDirectory + sLine))
			{
				return sLine;
			}
			return "";
		}

		MemoryStream FileNeeded_Event(object sender, FileNeededEventArgs e) => OnFileNeeded(e);


		public event RequestDynamicStringEventHandler RequestDynamicStringEvent;
		public event FileNeededEventHandler FileNeededEvent;

		/// <summary>
		/// Returns the handler's stream; with several subscribers it is the last one's result. Null
		/// without a subscriber makes respond use the disk file.
		/// </summary>
		protected virtual MemoryStream OnFileNeeded(FileNeededEventArgs e)
		{
			if (FileNeededEvent != null)
				return FileNeededEvent(this, e);

			return null;
		}

		public void Tick(long tick)
		{
			Worker?.Tick(tick);
		}
	}

	//
	//  FileNeededEventArgs
	//
	public class FileNeededEventArgs : EventArgs
	{
		/// <summary>
		/// Requested name, lower-cased, e.g. "b.htm".
		/// </summary>
		public string FileName;
		/// <summary>
		/// URL directory plus name, lower-cased, e.g. "/a/b.htm".
		/// </summary>
		public string FilePath;
		/// <summary>
		/// Local path under the root, in its original case.
		/// </summary>
		public string FullPath;
		/// <summary>
		/// Query arguments; empty when the URL has none.
		/// </summary>
		public Dictionary<string, string> Arguments = null;

		public FileNeededEventArgs(string fileName, string FilePath, string FullPath, Dictionary<string, string> Arguments = null)
		{
			this.FileName = fileName;
			this.Arguments = Arguments;
			this.FullPath = FullPath;
			this.FilePath = FilePath;
		}
	}

	//
	//  RequestDynamicStringEventArgs
	//
	public class RequestDynamicStringEventArgs : EventArgs
	{
		/// <summary>
		/// Text between the tildes, without any "(n)" suffix.
		/// </summary>
		public string RequestString { get; }
		/// <summary>
		/// The number in parentheses, or null when the token has none.
		/// </summary>
		public int? Value { get; }

		public RequestDynamicStringEventArgs(string requestString, int? value = null)
		{
			this.RequestString = requestString;
			this.Value = value;
		}
	}
}
